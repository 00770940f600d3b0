/*
 * Runs the feature-selection step of an installer wizard for the product version that the Facade
 * reports as selected. On view load it fills the install-path, drive and help-language fields,
 * builds the normal and license set lists and a component tree from the product's components, and
 * then mirrors the engine's selection state into them. Every user action (toggling a component,
 * checking a set, editing a path, choosing help languages, typing a filter) first calls the Facade
 * and then resyncs the view from engine state through UpdateTreeNodeStatus. That resync also
 * recomputes EnableNextBtn and the required disk space. NavigateNext runs ordered checks on a
 * background task and then either moves to the EULA state or executes the component changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using JaldeMex.BrandIdentity.Controls;
using JaldeMex.Installer.Engine;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Helper;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Models;
using JaldeMex.Installer.Translations;
using JaldeMex.Installer.Utilities;

namespace JaldeMex.Installer.ViewModels
{
    /// <summary>
    /// Wizard state view model; the base StateViewModel supplies EnableNextBtn, ShowNavigationView,
    /// StateService and the NavigateNext/Back/Cancel hooks overridden below.
    /// </summary>
    public class FeatureSelectionViewModel : StateViewModel
    {
        /// <summary>
        /// Single gateway to the install engine; every selection change, validation and space query
        /// here goes through it.
        /// </summary>
        private readonly Facade _facade;
        /// <summary>
        /// Position in AvailableSets of the set that DefaultSelectedItem checks and highlights on a
        /// fresh installation.
        /// </summary>
        private const int InitialSetIndex = 0;
        private string _selectedProductLabel;
        /// <summary>
        /// Latest set DTOs read from the Facade; AddSets builds the set models from them and
        /// UpdateSetStatus re-reads them to learn each set's IsInstall.
        /// </summary>
        private List<SetInfoDto> _sets;
        /// <summary>
        /// Created once on load; together with _rootNodes it lets UpdateLayout regenerate the whole
        /// tree whenever the filter changes.
        /// </summary>
        private XmlTreeViewCreator _xmlTreeViewCreator;
        private XmlNode _rootNodes;
        /// <summary>
        /// Name of the set that DefaultSelectedItem forces into the selection when it is hidden and
        /// not yet installed.
        /// </summary>
        private const string Prerequisites = "Prerequisites";
        private ObservableCollection<FeatureSetModel> _installedSetList;

        /// <summary>
        /// Tree nodes keyed by component label. UpdateLayout replaces it with a new dictionary
        /// before rebuilding the tree, and UpdateTreeNodeStatus and UnlockLocalOfferCodes look
        /// nodes up in it by label.
        /// </summary>
        public Dictionary<string, TreeModel> AvailableTreeNodes;

        private ObservableCollection<TreeModel> _individualComponents;
        private RelayCommand<object> _componentSelection;
        private ObservableCollection<TreeModel> _selectedNode;
        private bool _licenseSetsVisibility;
        private ObservableCollection<FeatureSetModel> _licenseSets;
        private ObservableCollection<FeatureSetModel> _availableSets;
        private string _installDirX64;
        private bool _showInstallDirX64;
        private bool _showErrorInstallDirX64;
        private string _errorInstallDirX64;
        private bool _enableInstallDir;
        private string _installDirX86;
        private bool _showInstallDirX86;
        private bool _showErrorInstallDirX86;
        private string _errorInstallDirX86;
        private string _installationDriveAdditionalComponents;
        private IReadOnlyCollection<string> _availableDrives;
        private bool _showInstallationDrivesAdditionalComponents;
        private string _olhDownloadPath;
        private bool _showOlhDownloadPath;
        private bool _enableOlhDownloadPath;
        private bool _showErrorOlhDownloadPath;
        private string _errorOlhDownloadPath;
        private bool _isBusy;
        private string _filterText;
        private RelayCommand _viewLoaded;
        private RelayCommand<object> _selectionChanged;
        private RelayCommand<object> _componentSetSelectionChanged;
        private RelayCommand _setInstallDirX64;
        private RelayCommand _setInstallDirX86;
        private RelayCommand _setOlhDir;
        private bool _helpTabVisibility;

        /// <summary>
        /// The Facade is the only dependency; everything else is filled in when the view raises
        /// ViewLoaded.
        /// </summary>
        public FeatureSelectionViewModel(Facade facade)
        {
            _facade = facade;
        }

        /// <summary>
        /// Plain list of the sets chosen for installation. DefaultSelectedItem skips its defaults
        /// while it is non-empty, and UpdateSetSelectionList replaces it before UpdateSetStatus
        /// refills it.
        /// </summary>
        public List<FeatureSetModel> SelectedSetList { get; set; }

        public ObservableCollection<FeatureSetModel> InstalledSetList
        {
            get { return _installedSetList; }
            set
            {
                _installedSetList = value;
                RaisePropertyChanged(nameof(InstalledSetList));
            }
        }

        public ObservableCollection<TreeModel> IndividualComponents
        {
            get { return _individualComponents; }
            set
            {
                _individualComponents = value;
                RaisePropertyChanged(nameof(IndividualComponents));
            }
        }

        public RelayCommand<object> ComponentSelection
        {
            get { return _componentSelection ?? (_componentSelection = new RelayCommand<object>(OnComponentSelection)); }
            set { _componentSelection = value; }
        }

        /// <summary>
        /// The parameter must be a TreeModel, or the cast throws. The node's current IsSelected
        /// decides whether the component is selected or unselected in the engine for the selected
        /// version. UpdateTreeNodeStatus then reloads every node from the engine, so dependencies
        /// that the engine added or dropped show up as well.
        /// </summary>
        private void OnComponentSelection(object commandParameter)
        {
            var selectedComponent = (TreeModel) commandParameter;
            if (selectedComponent.IsSelected)
            {
                _facade.SelectComponent(_facade.GetSelectedVersion().Label, selectedComponent.ComponentLabel, false);
            }
            else
            {
                _facade.UnselectComponent(_facade.GetSelectedVersion().Label, selectedComponent.ComponentLabel);
            }

            UpdateTreeNodeStatus();
        }

        public ObservableCollection<TreeModel> SelectedNode
        {
            get { return _selectedNode; }
            set
            {
                _selectedNode = value;
                RaisePropertyChanged(nameof(SelectedNode));
            }
        }

        public bool LicenseSetsVisibility
        {
            get { return _licenseSetsVisibility; }
            set
            {
                _licenseSetsVisibility = value;
                RaisePropertyChanged(nameof(LicenseSetsVisibility));
            }
        }

        public ObservableCollection<FeatureSetModel> LicenseSets
        {
            get { return _licenseSets; }
            set
            {
                _licenseSets = value;
                RaisePropertyChanged(nameof(LicenseSets));
            }
        }

        public ObservableCollection<FeatureSetModel> AvailableSets
        {
            get { return _availableSets; }
            set
            {
                _availableSets = value;
                RaisePropertyChanged(nameof(AvailableSets));
            }
        }

        /// <summary>
        /// The Facade validates the path by throwing. On success the error is hidden; on failure
        /// the message is kept and the error is shown only when the selected product is not
        /// installed yet. First throws if no installed-version entry carries the selected label.
        /// </summary>
        public string InstallDirX64
        {
            get { return _installDirX64; }
            set
            {
                try
                {
                    _facade.UpdateInstallDirX64(value);
                    ShowErrorInstallDirX64 = false;
                }
                catch (Exception validationException)
                {
                    ShowErrorInstallDirX64 = !_facade.GetInstalledVersions().First(x =>
                        x.Label.Equals(_facade.GetSelectedVersion().Label)).IsInstalled;
                    ErrorInstallDirX64 = validationException.Message;
                }

                // Stored even when invalid, so the field keeps what the user entered; NavigateNext
                // refuses to go on while ShowErrorInstallDirX64 is set.
                _installDirX64 = value;
                // A new directory can change which drive the space is counted on, so the per-drive
                // totals are recalculated.
                UpdateRequiredInstallSpace();
                RaisePropertyChanged();
            }
        }

        public bool ShowInstallDirX64
        {
            get { return _showInstallDirX64; }
            set
            {
                _showInstallDirX64 = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowErrorInstallDirX64
        {
            get { return _showErrorInstallDirX64; }
            set
            {
                _showErrorInstallDirX64 = value;
                RaisePropertyChanged();
            }
        }

        public string ErrorInstallDirX64
        {
            get { return _errorInstallDirX64; }
            set
            {
                _errorInstallDirX64 = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// One flag enables both the x64 and the x86 directory fields; UserControlLoaded sets it
        /// only for a product that is not installed and whose install directory is selectable.
        /// </summary>
        public bool EnableInstallDir
        {
            get { return _enableInstallDir; }
            set
            {
                _enableInstallDir = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Same validate-then-store pattern as InstallDirX64, using the Facade's x86 update and the
        /// x86 error fields.
        /// </summary>
        public string InstallDirX86
        {
            get { return _installDirX86; }
            set
            {
                try
                {
                    _facade.UpdateInstallDirX86(value);
                    ShowErrorInstallDirX86 = false;
                }
                catch (Exception validationException)
                {
                    ShowErrorInstallDirX86 = !_facade.GetInstalledVersions().First(x =>
                        x.Label.Equals(_facade.GetSelectedVersion().Label)).IsInstalled;
                    ErrorInstallDirX86 = validationException.Message;
                }

                _installDirX86 = value;
                UpdateRequiredInstallSpace();
                RaisePropertyChanged();
            }
        }

        public bool ShowInstallDirX86
        {
            get { return _showInstallDirX86; }
            set
            {
                _showInstallDirX86 = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowErrorInstallDirX86
        {
            get { return _showErrorInstallDirX86; }
            set
            {
                _showErrorInstallDirX86 = value;
                RaisePropertyChanged();
            }
        }

        public string ErrorInstallDirX86
        {
            get { return _errorInstallDirX86; }
            set
            {
                _errorInstallDirX86 = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Unlike the path properties, a drive the Facade rejects is dropped: the setter returns
        /// before storing it, recalculating space or raising a change, so the getter keeps the
        /// previous drive.
        /// </summary>
        public string InstallationDriveAdditionalComponents
        {
            get { return _installationDriveAdditionalComponents; }
            set
            {
                try
                {
                    _facade.UpdateInstallationDriveAdditionalComponents(value);
                }
                catch (Exception)
                {
                    return;
                }

                _installationDriveAdditionalComponents = value;
                UpdateRequiredInstallSpace();
                RaisePropertyChanged();
            }
        }

        public IReadOnlyCollection<string> AvailableDrives
        {
            get { return _availableDrives; }
            set
            {
                _availableDrives = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowInstallationDrivesAdditionalComponents
        {
            get { return _showInstallationDrivesAdditionalComponents; }
            set
            {
                _showInstallationDrivesAdditionalComponents = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Same validate-then-store pattern as InstallDirX64, applied to the help download path;
        /// the stored value always wins, and ShowErrorOlhDownloadPath blocks NavigateNext.
        /// </summary>
        public string OlhDownloadPath
        {
            get { return _olhDownloadPath; }
            set
            {
                try
                {
                    _facade.UpdateHelpDownloadPath(value);
                    ShowErrorOlhDownloadPath = false;
                }
                catch (Exception validationException)
                {
                    ShowErrorOlhDownloadPath = !_facade.GetInstalledVersions().First(x =>
                        x.Label.Equals(_facade.GetSelectedVersion().Label)).IsInstalled;
                    ErrorOlhDownloadPath = validationException.Message;
                }

                _olhDownloadPath = value;
                UpdateRequiredInstallSpace();
                RaisePropertyChanged();
            }
        }

        public bool ShowOlhDownloadPath
        {
            get { return _showOlhDownloadPath; }
            set
            {
                _showOlhDownloadPath = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// UserControlLoaded enables this only when the product is not installed and its help
        /// download path is selectable.
        /// </summary>
        public bool EnableOlhDownloadPath
        {
            get { return _enableOlhDownloadPath; }
            set
            {
                _enableOlhDownloadPath = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowErrorOlhDownloadPath
        {
            get { return _showErrorOlhDownloadPath; }
            set
            {
                _showErrorOlhDownloadPath = value;
                RaisePropertyChanged();
            }
        }

        public string ErrorOlhDownloadPath
        {
            get { return _errorOlhDownloadPath; }
            set
            {
                _errorOlhDownloadPath = value;
                RaisePropertyChanged();
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// Only a real change triggers filtering. Each change rebuilds the full tree before
        /// pruning, so clearing the text brings back every node.
        /// </summary>
        public string FilterText
        {
            get { return _filterText; }
            set
            {
                if (_filterText != value)
                {
                    _filterText = value;
                    RaisePropertyChanged(nameof(FilterText));
                    FilterComponentsHandler();
                }
            }
        }

        /// <summary>
        /// The command is created on first read and reused after that; the setter lets a caller
        /// replace it.
        /// </summary>
        public RelayCommand ViewLoaded
        {
            get { return _viewLoaded ?? (_viewLoaded = new RelayCommand(UserControlLoaded)); }
            set { _viewLoaded = value; }
        }

        public RelayCommand<object> SelectionChanged
        {
            get
            {
                return _selectionChanged ??
                       (_selectionChanged = new RelayCommand<object>(ComponentSelectionChanged));
            }
            set { _selectionChanged = value; }
        }

        /// <summary>
        /// Raised with a set name as its parameter; OnSetSelectionChanged looks the name up in both
        /// set lists.
        /// </summary>
        public RelayCommand<object> SetSelectionChanged
        {
            get
            {
                return _componentSetSelectionChanged ??
                       (_componentSetSelectionChanged = new RelayCommand<object>(OnSetSelectionChanged));
            }
            set { _componentSetSelectionChanged = value; }
        }

        public RelayCommand SetInstallDirX64
        {
            get { return _setInstallDirX64 ?? (_setInstallDirX64 = new RelayCommand(UpdateInstallDirX64)); }
            set { _setInstallDirX64 = value; }
        }

        public RelayCommand SetInstallDirX86
        {
            get { return _setInstallDirX86 ?? (_setInstallDirX86 = new RelayCommand(UpdateInstallDirX86)); }
            set { _setInstallDirX86 = value; }
        }

        public RelayCommand SetOlhDir
        {
            get { return _setOlhDir ?? (_setOlhDir = new RelayCommand(UpdateOlhDir)); }
            set { _setOlhDir = value; }
        }

        /// <summary>
        /// Regenerating from _rootNodes discards any pruning that an earlier filter made to node
        /// Children. Local-offer nodes that are already unlocked are revealed again afterwards.
        /// </summary>
        private void UpdateLayout()
        {
            AvailableTreeNodes = new Dictionary<string, TreeModel>();
            IndividualComponents = _xmlTreeViewCreator.GetTreeNodes(_rootNodes);
            UnlockLocalOfferCodes();
        }

        /// <summary>
        /// Only makes nodes visible, never hides them. A node qualifies when it has a local offer
        /// code that the Facade reports as unlocked.
        /// </summary>
        private void UnlockLocalOfferCodes()
        {
            foreach (var node in AvailableTreeNodes)
            {
                if (node.Value.LocalOfferCode != null && _facade.IsLocalOfferIdUnlocked(node.Value.LocalOfferCode))
                {
                    node.Value.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Ignores parameters that are not a ListNode, and dummy nodes. The backing field is
        /// written directly, so SelectedNode always holds exactly the one clicked node; a single
        /// change notification follows.
        /// </summary>
        private void ComponentSelectionChanged(object obj)
        {
            if (!(obj is ListNode selectedNode)) return;
            var selectedTreeNode = (TreeModel) selectedNode.AssociatedNode;
            if (selectedTreeNode.IsDummyNode) return;

            _selectedNode = new ObservableCollection<TreeModel>
            {
                selectedTreeNode
            };

            RaisePropertyChanged(nameof(SelectedNode));
        }

        /// <summary>
        /// For every visible set in both lists, the engine's IsInstall is copied into IsInstall and
        /// IsChecked, and the set is added to or removed from InstalledSetList and SelectedSetList
        /// to match. For example, a visible set the engine marks for install but missing from both
        /// lists gets checked and is added to each. Hidden sets are left as they are. Any
        /// exception, such as First finding no DTO with that name, is logged and stops the sync for
        /// the remaining sets.
        /// </summary>
        private void UpdateSetStatus()
        {
            try
            {
                _sets = _facade.GetAvailableSets();

                foreach (var licenseSet in LicenseSets)
                {
                    if (licenseSet.Visibility)
                    {
                        // Sets are matched to DTOs by Name, so set names are expected to be unique
                        // within _sets.
                        var isInstall = _sets.First(x => x.Name.Equals(licenseSet.Name)).IsInstall;
                        if (licenseSet.IsInstall != isInstall)
                        {
                            licenseSet.IsInstall = isInstall;
                        }

                        if (licenseSet.IsChecked != isInstall)
                        {
                            licenseSet.IsChecked = isInstall;
                        }

                        if (isInstall && !InstalledSetList.Contains(licenseSet))
                        {
                            InstalledSetList.Add(licenseSet);
                        }
                        else if (!isInstall && InstalledSetList.Contains(licenseSet))
                        {
                            InstalledSetList.Remove(licenseSet);
                        }

                        if (isInstall && !SelectedSetList.Contains(licenseSet))
                        {
                            SelectedSetList.Add(licenseSet);
                        }
                        else if (!isInstall && SelectedSetList.Contains(licenseSet))
                        {
                            SelectedSetList.Remove(licenseSet);
                        }
                    }
                }

                foreach (var availableSet in AvailableSets)
                {
                    if (availableSet.Visibility)
                    {
                        var isInstall = _sets.First(x => x.Name.Equals(availableSet.Name)).IsInstall;
                        if (availableSet.IsInstall != isInstall)
                        {
                            availableSet.IsInstall = isInstall;
                        }

                        if (availableSet.IsChecked != isInstall)
                        {
                            availableSet.IsChecked = isInstall;
                        }

                        if (isInstall && !InstalledSetList.Contains(availableSet))
                        {
                            InstalledSetList.Add(availableSet);
                        }
                        else if (!isInstall && InstalledSetList.Contains(availableSet))
                        {
                            InstalledSetList.Remove(availableSet);
                        }

                        if (isInstall && !SelectedSetList.Contains(availableSet))
                        {
                            SelectedSetList.Add(availableSet);
                        }
                        else if (!isInstall && SelectedSetList.Contains(availableSet))
                        {
                            SelectedSetList.Remove(availableSet);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.ToString());
            }
        }

        /// <summary>
        /// Next stays disabled during the resync and is re-enabled only if the engine says
        /// execution is possible. Set status is updated first, then every node is cleared, then
        /// each component of the selected version is copied onto its node by label.
        /// </summary>
        private void UpdateTreeNodeStatus()
        {
            EnableNextBtn = false;
            try
            {
                UpdateSetStatus();
                // Clearing first matters because the loop below touches only nodes that have a
                // matching component; any other node would otherwise keep flags from an earlier
                // pass.
                ResetAvailableTreeNodeActions();

                foreach (var component in _facade.GetInstalledVersions().Where(x => x.Label.Equals(_facade.GetSelectedVersion().Label)).ToList().First().Components)
                {
                    // Components flagged IsContainerValvilia never drive a node's state.
                    if (component.IsContainerValvilia)
                    {
                        continue;
                    }

                    // Add-ons that are not installed were left out when the tree was built, so
                    // they have no node to update.
                    if (component.IsAddOn && !component.IsInstalled)
                    {
                        continue;
                    }

                    // Also skips components whose label has no node, which keeps the dictionary
                    // indexers below from throwing.
                    if (AvailableTreeNodes.Where(x => x.Key == component.Label).Count() < 1)
                    {
                        continue;
                    }

                    // The three checks map engine state to the checkbox. A component that is not
                    // installed follows IsInstall. An installed component stays checked unless
                    // marked for uninstall, which unchecks it. A component that is neither
                    // installed nor marked for uninstall keeps the false set by the reset.
                    if (!component.IsInstalled && !component.IsUninstall)
                    {
                        AvailableTreeNodes[component.Label].ChangeSelection = component.IsInstall;
                    }

                    if (component.IsInstalled && !component.IsUninstall)
                    {
                        AvailableTreeNodes[component.Label].ChangeSelection = true;
                    }

                    if (component.IsInstalled && component.IsUninstall)
                    {
                        AvailableTreeNodes[component.Label].ChangeSelection = false;
                    }

                    if (!component.IsPrerequisite)
                    {
                        AvailableTreeNodes[component.Label].IsDependency = component.IsDependency;
                    }

                    // Prerequisites are always shown as dependencies, whatever the engine's
                    // IsDependency says.
                    if (component.IsPrerequisite)
                    {
                        AvailableTreeNodes[component.Label].IsDependency = true;
                    }

                    AvailableTreeNodes[component.Label].IsInstall = component.IsInstall;
                    AvailableTreeNodes[component.Label].IsUninstall = component.IsUninstall;
                }

                EnableNextBtn = _facade.IsExecutionPossible();
            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.ToString());
                // Rethrown after logging, so the space refresh below is skipped and Next stays
                // disabled.
                throw;
            }

            UpdateRequiredInstallSpace();
        }

        private void ResetAvailableTreeNodeActions()
        {
            foreach (var availableTreeNode in AvailableTreeNodes.Values)
            {
                availableTreeNode.IsInstall = false;
                availableTreeNode.IsUninstall = false;
                availableTreeNode.IsDependency = false;
                availableTreeNode.ChangeSelection = false;
            }
        }

        /// <summary>
        /// A code that the Facade rejects as invalid returns with no message. A code already in the
        /// Facade's list gets an "already available" popup. Otherwise the code is added for the
        /// selected version. If it unlocks components, their nodes are revealed, each one is
        /// selected in the engine, the view is resynced and their names are listed. If it unlocks
        /// nothing, a "not correct" popup is shown. Every exception is only logged.
        /// </summary>
        public void UnlockComponents(string enteredLocCode)
        {
            try
            {
                if (!_facade.ValidateLocalOfferCode(enteredLocCode))
                {
                    return;
                }

                if (_facade.GetLocalOfferCodes().Count(existedCode => existedCode == enteredLocCode) == 0)
                {
                    var unlockedComponents =
                        _facade.AddLocalOfferCode(_facade.GetSelectedVersion().Label, enteredLocCode);

                    if (unlockedComponents.Count > 0)
                    {
                        UnlockLocalOfferCodes();

                        // Builds one line per component; components A (a1) and B (b1) give "\n A
                        // (a1)\n B (b1)", appended to the success message.
                        var unlockedComponentNames = unlockedComponents.Aggregate("",
                            (current, component) => current + "\n " + component.Name + " (" + component.Label + ")");

                        foreach (var unlockedComponent in unlockedComponents)
                        {
                            _facade.SelectComponent(_facade.GetSelectedVersion().Label, unlockedComponent.Label,
                                false);
                        }

                        UpdateTreeNodeStatus();

                        PopUp.Info(CustomizeStrings.LocalOfferCodeCorrectMessage + unlockedComponentNames);
                    }
                    else
                    {
                        PopUp.Info(CustomizeStrings.LocalOfferCodeNotCorrect);
                    }
                }
                else
                {
                    PopUp.Info(CustomizeStrings.TheComponentThatYouTryToActivateIsAlreadyAvailable);
                }
            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.ToString());
            }
        }

        public bool HelpTabVisibility
        {
            get { return _helpTabVisibility; }
            set
            {
                _helpTabVisibility = value;
                RaisePropertyChanged(nameof(HelpTabVisibility));
            }
        }

        private RelayCommand _downloadHelpCommand;

        public RelayCommand DownloadOnlineHelp
        {
            get
            {
                return _downloadHelpCommand ?? (_downloadHelpCommand = new RelayCommand(OpenHelpManagement));
            }
            set { _downloadHelpCommand = value; }
        }

        /// <summary>
        /// Failures opening the help management window are logged at Info level with message and
        /// stack trace; nothing is shown to the user.
        /// </summary>
        public void OpenHelpManagement()
        {
            try
            {
                _facade.GetHelpStandardizationInstance().ShowHelpStandardizationManagementWindow();
            }
            catch (Exception e)
            {
                UpdateLog.Info("HelpBrick error: ");
                UpdateLog.Info(e.Message + System.Environment.NewLine + e.StackTrace);
            }
        }

        private ObservableCollection<Language> _availableLanguages;

        public ObservableCollection<Language> AvailableLanguages
        {
            get { return _availableLanguages; }
            set
            {
                _availableLanguages = value;
                RaisePropertyChanged(nameof(AvailableLanguages));
            }
        }

        private RelayCommand<string> _languageSelectionChanged;

        public RelayCommand<string> LanguageSelectionChanged
        {
            get
            {
                return _languageSelectionChanged ??
                       (_languageSelectionChanged = new RelayCommand<string>(OnLanguageSelectionChanged));
            }
            set { _languageSelectionChanged = value; }
        }

        private List<string> _installedHelpLanguages;

        /// <summary>
        /// Every selected language is sent for installation, including ones already installed.
        /// Unselected languages are sent for uninstallation only if they are currently installed.
        /// For example, installed {en, de} with {en, fr} selected gives install [en, fr] and
        /// uninstall [de]. Space and Next availability are then recomputed. This relies on
        /// _installedHelpLanguages, which UserControlLoaded fills when it first builds
        /// AvailableLanguages.
        /// </summary>
        private void OnLanguageSelectionChanged(string obj)
        {
            _facade.SetSelectedHelpLanguagesForInstallation(AvailableLanguages.Where(x => x.IsSelected).Select(x => x.LanguageKey).ToList());
            List<string> installedLanguages = new List<string>();
            foreach (var language in AvailableLanguages.Where(x => !x.IsSelected).ToList())
            {
                if (_installedHelpLanguages.Contains(language.LanguageKey))
                {
                    installedLanguages.Add(language.LanguageKey);
                }
            }
            _facade.SetSelectedHelpLanguagesForUninstallation(installedLanguages);
            UpdateRequiredInstallSpace();
            EnableNextBtn = _facade.IsExecutionPossible();
        }

        /// <summary>
        /// Runs each time the view loads. The set lists and languages are created only when
        /// missing, so choices survive leaving and re-entering the step on the same instance.
        /// </summary>
        private void UserControlLoaded()
        {
            ShowNavigationView = true;
            IsBusy = true;
            EnableNextBtn = false;

            _selectedProductLabel = _facade.GetSelectedVersion().Label;

            if (SelectedSetList == null)
            {
                SelectedSetList = new List<FeatureSetModel>();
            }

            if (InstalledSetList == null)
            {
                InstalledSetList = new ObservableCollection<FeatureSetModel>();
            }

            var selectedProduct = _facade.GetInstalledVersions().First(x =>
                x.Label.Equals(_facade.GetSelectedVersion().Label));

            if (selectedProduct.OnlineHelpAvailable)
            {
                // The help path is read only for products with online help, and its field is shown
                // only if that produced a non-empty path.
                OlhDownloadPath = _facade.GetHelpDownloadPath();
            }

            ShowOlhDownloadPath = !string.IsNullOrEmpty(OlhDownloadPath);
            EnableOlhDownloadPath = !selectedProduct.IsInstalled && selectedProduct.IsHelpDownloadPathSelectable;

            // Assigning through the properties runs the Facade validation on the product's stored
            // directories, so a stored path the engine rejects shows its error right away.
            InstallDirX64 = selectedProduct.InstallDirX64;
            ShowInstallDirX64 = selectedProduct.Components.Count(x =>
                x.Architecture != null && x.Architecture.Equals("x64")) > 0;
            EnableInstallDir = !selectedProduct.IsInstalled && selectedProduct.IsInstallDirSelectable;

            InstallDirX86 = selectedProduct.InstallDirX86;
            // The x86 field appears only when no component is x64 and at least one component has
            // no architecture; when x64 components exist, only the x64 field is shown.
            ShowInstallDirX86 = selectedProduct.Components.Count(x => string.IsNullOrEmpty(x.Architecture)) > 0
                                && !ShowInstallDirX64;


            AvailableDrives = _facade.GetAvailableDrives();
            // Defaults to the first reported drive; First throws if the Facade returns no drives.
            InstallationDriveAdditionalComponents = AvailableDrives.First();
            ShowInstallationDrivesAdditionalComponents = selectedProduct.IsOptionalComponentsDriveSelectable;

            if (AvailableLanguages == null)
            {
                AvailableLanguages = new ObservableCollection<Language>();
                _installedHelpLanguages = _facade.GetInstalledHelpLanguages();
                // Each available language starts unselected and is then marked selected if it is
                // already installed, so the list initially mirrors what is installed.
                foreach (var language in _facade.GetAvailableHelpLanguages())
                {
                    AvailableLanguages.Add(new Language(CultureInfo.GetCultureInfo(language), false, true, language));
                    if (_installedHelpLanguages.Contains(language))
                    {
                        AvailableLanguages.Last().IsSelected = true;
                    }
                }
            }

            HelpTabVisibility = selectedProduct.OnlineHelpAvailable;

            // The set and tree setup runs through the WPF dispatcher; Invoke waits for it to
            // finish, so IsBusy is cleared only when the view is fully built.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                _sets = _facade.GetAvailableSets();

                // If the engine has no sets or no components, its service is recreated for the
                // selected product and version, and the sets are read again before use.
                if (_sets == null || !_sets.Any() ||
                    _facade.GetAvailableComponents() == null || !_facade.GetAvailableComponents().Any())
                {
                    UpdateLog.Error("Information about sets was lost, restore it");
                    _facade.CreateService(_selectedProductLabel, _facade.GetSelectedVersion().Id);
                    _sets = _facade.GetAvailableSets();
                }

                // Order matters: AddSets creates the set models, DefaultSelectedItem needs them to
                // apply defaults, and the space total reflects those defaults.
                AddSets();
                DefaultSelectedItem();
                UpdateRequiredInstallSpace();

                foreach (var availableSet in AvailableSets)
                {
                    if (availableSet.Installed && availableSet.Visibility)
                    {
                        InstalledSetList.Add(availableSet);
                    }
                }

                foreach (var licenseSet in LicenseSets)
                {
                    if (licenseSet.Installed && licenseSet.Visibility)
                    {
                        InstalledSetList.Add(licenseSet);
                    }
                }

                IndividualComponents = new ObservableCollection<TreeModel>();
                var installedVersion = _facade.GetInstalledVersions().First(x => x.Label.Equals(_facade.GetSelectedVersion().Label));
                _xmlTreeViewCreator = new XmlTreeViewCreator(installedVersion);
                // The tree holds every component except add-ons that are not installed, matching
                // the add-on skip in UpdateTreeNodeStatus.
                _rootNodes = _xmlTreeViewCreator.CreateXmlTreeView(installedVersion.Components
                    .Where(c => (!c.IsAddOn || (c.IsAddOn && c.IsInstalled))).Select(component => component).ToList(),
                    false, false);
                UpdateLayout();
                // Dependencies of installed components are selected in the engine before the
                // resync, so the tree shows them from the start.
                _facade.AutoSelectInstalledComponentsDependencies(_facade.GetSelectedVersion().Label);
                UpdateTreeNodeStatus();

                EnableNextBtn = _facade.IsExecutionPossible();
                IsBusy = false;
            });
        }

        private Dictionary<string, double> _requiredDiskSpacePerDrive;

        public Dictionary<string, double> RequiredDiskSpacePerDrive
        {
            get { return _requiredDiskSpacePerDrive; }
            set
            {
                _requiredDiskSpacePerDrive = value;
                RaisePropertyChanged(nameof(RequiredDiskSpacePerDrive));
            }
        }

        /// <summary>
        /// Asks the Facade for per-drive totals and divides each by 1024 three times; 5368709120
        /// becomes 5. A new dictionary is assigned each time, so the binding always gets a new
        /// reference and a change notification.
        /// </summary>
        private void UpdateRequiredInstallSpace()
        {
            var requiredSpaceResult = _facade.GetRequiredSpace();
            Dictionary<string, double> diskSpace = new Dictionary<string, double>();
            foreach (var spacePerDrive in requiredSpaceResult.RequiredDiskSpacePerDrive)
            {
                diskSpace.Add(spacePerDrive.Key, spacePerDrive.Value / 1024f / 1024f / 1024f);
            }
            RequiredDiskSpacePerDrive = diskSpace;
        }

        /// <summary>
        /// A cancelled dialog returns an empty string and leaves the directory unchanged.
        /// Validation errors are handled by the InstallDirX64 setter; any other exception is
        /// discarded here.
        /// </summary>
        private void UpdateInstallDirX64()
        {
            try
            {
                var fullPath = GetPath();
                if (string.IsNullOrEmpty(fullPath))
                {
                    return;
                }

                InstallDirX64 = fullPath;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same flow as UpdateInstallDirX64, applied to the x86 directory.
        /// </summary>
        private void UpdateInstallDirX86()
        {
            try
            {
                var fullPath = GetPath();
                if (string.IsNullOrEmpty(fullPath))
                {
                    return;
                }

                InstallDirX86 = fullPath;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same cancel handling as the directory commands, but without a surrounding catch, so an
        /// exception from the dialog reaches the command.
        /// </summary>
        private void UpdateOlhDir()
        {
            var fullPath = GetPath();
            if (!string.IsNullOrEmpty(fullPath))
            {
                OlhDownloadPath = fullPath;
            }
        }

        /// <summary>
        /// Returns the chosen folder only when the dialog ends with OK, otherwise an empty string;
        /// the directory commands treat empty as "no change".
        /// </summary>
        private string GetPath()
        {
            var selectedPath = string.Empty;

            var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

            if (folderBrowserDialog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
            {
                selectedPath = folderBrowserDialog.SelectedPath;
            }

            return selectedPath;
        }

        /// <summary>
        /// Builds the set models only once; later loads find AvailableSets filled and return. Each
        /// DTO gets trimmed descriptions and a default background brush, which license sets named
        /// Professional or Standard replace with their own brush. The DTOs are then split into the
        /// normal and the license list.
        /// </summary>
        private void AddSets()
        {
            if (AvailableSets != null && AvailableSets.Count > 0)
            {
                return;
            }

            var uniqueComponentNameList = new List<string>();

            foreach (var set in _sets)
            {
                set.Description = set.Description?.Trim();
                set.ShortDescription = set.ShortDescription?.Trim();
                set.BackgroundColor =
                    (System.Windows.Media.SolidColorBrush) new System.Windows.Media.BrushConverter().ConvertFrom(
                        "#00FFFFFF");

                if (set.IsLicenseSet && set.Name.Equals("Professional"))
                {
                    set.BackgroundColor =
                        (System.Windows.Media.SolidColorBrush) new System.Windows.Media.BrushConverter().ConvertFrom(
                            "#FF00BFFF");
                }

                if (set.IsLicenseSet && set.Name.Equals("Standard"))
                {
                    set.BackgroundColor =
                        (System.Windows.Media.SolidColorBrush) new System.Windows.Media.BrushConverter().ConvertFrom(
                            "#FF32CD32");
                }

                // Remove dependant components which are actually also contained in set
                set.RequiredComponentList = set.RequiredComponentList.Where(n => !set.ComponentNameList.Contains(n.Name))
                    .ToList();
                // Remove possible duplicates from previous Sets
                uniqueComponentNameList.AddRange(set.ComponentNameList.Where(n => !uniqueComponentNameList.Contains(n))
                    .ToList());
            }

            AvailableSets = new ObservableCollection<FeatureSetModel>();
            foreach (var set in _sets)
            {
                if (!set.IsLicenseSet)
                {
                    AvailableSets.Add(new FeatureSetModel(set));
                }
            }

            LicenseSets = new ObservableCollection<FeatureSetModel>();
            foreach (var set in _sets)
            {
                if (set.IsLicenseSet)
                {
                    LicenseSets.Add(new FeatureSetModel(set));
                }
            }

            // The license section is shown only when at least one license set exists.
            LicenseSetsVisibility = LicenseSets.Count > 0;
        }

        /// <summary>
        /// Looks the name up among the normal sets first and then among the license sets; First
        /// throws if neither list has it. WasSelected marks the set as touched by the user, which
        /// UpdateSetSelectionList needs before it selects or uninstalls anything.
        /// </summary>
        private void OnSetSelectionChanged(object commandParameter)
        {
            FeatureSetModel componentSet;
            if (AvailableSets.Count(set => set.Name == commandParameter.ToString()) > 0)
            {
                componentSet = AvailableSets.First(set => set.Name == commandParameter.ToString());
            }
            else
            {
                componentSet = LicenseSets.First(set => set.Name == commandParameter.ToString());
            }

            componentSet.WasSelected = true;
            UpdateSetSelectionList(componentSet);
        }

        /// <summary>
        /// Both lists are replaced first; UpdateTreeNodeStatus refills them through UpdateSetStatus
        /// from the engine's new state. IsChecked is taken as the user's new choice: an installed
        /// set marked IsInstall that is now unchecked goes to uninstallation, a set not marked
        /// IsInstall that is now checked goes to installation, and any other combination unselects
        /// the set in the engine.
        /// </summary>
        private void UpdateSetSelectionList(FeatureSetModel featureSet)
        {
            InstalledSetList = new ObservableCollection<FeatureSetModel>();
            SelectedSetList = new List<FeatureSetModel>();
            if (featureSet.InstallationStatus == InstallationStatus.Installed && featureSet.IsInstall &&
                !featureSet.IsChecked && featureSet.WasSelected)
            {
                _facade.SelectSetForUninstallation(featureSet.Name);
            }
            else if (!featureSet.IsInstall && featureSet.IsChecked && featureSet.WasSelected)
            {
                _facade.SelectSetForInstallation(featureSet.Name);
            }
            else
            {
                _facade.UnselectSet(featureSet.Name);
            }

            UpdateTreeNodeStatus();
            EnableNextBtn = _facade.IsExecutionPossible();
        }

        /// <summary>
        /// Does nothing if a selection already exists, which protects choices when the view loads
        /// again. Otherwise a hidden, not-installed Prerequisites set is forced on. On a fresh
        /// installation the first normal set is also checked and highlighted, and queued for
        /// install if it is not installed. The engine's selection is then cleared and every set in
        /// SelectedSetList is selected for installation, so engine and view start out in agreement.
        /// </summary>
        private void DefaultSelectedItem()
        {
            if (SelectedSetList.Count > 0)
            {
                return;
            }

            foreach (var availableSet in AvailableSets)
            {
                if (!availableSet.Visibility && availableSet.InstallationStatus != InstallationStatus.Installed &&
                    availableSet.Name == Prerequisites)
                {
                    availableSet.IsChecked = true;
                    availableSet.IsInstall = true;
                    SelectedSetList.Add(availableSet);
                }
            }

            if (AvailableSets.Count > 0)
            {
                if (_facade.GetInstallationType() == InstallationType.FreshInstallation)
                {
                    AvailableSets[InitialSetIndex].IsChecked = true;
                    AvailableSets[InitialSetIndex].BackgroundColor =
                        (System.Windows.Media.SolidColorBrush) new System.Windows.Media.BrushConverter().ConvertFrom(
                            "#FFD3D3D3");

                    var initialSet = AvailableSets[InitialSetIndex];
                    if (initialSet.InstallationStatus != InstallationStatus.Installed)
                    {
                        initialSet.IsInstall = true;
                        SelectedSetList.Add(initialSet);
                        InstalledSetList.Add(initialSet);
                    }
                }
            }
            else
            {
                UpdateLog.Error("Sets count is 0 (not able to create Sets)");
                return;
            }

            // Not reached when there are no sets, because that branch returns after logging. The
            // sets marked above are then selected in the engine too.
            _facade.CleanUpSelection();
            SelectedSetList.ForEach(set => _facade.SelectSetForInstallation(set.Name));
        }

        /// <summary>
        /// Rebuilds the full tree and reapplies engine state before filtering, so each pass starts
        /// from an unpruned tree. A top-level node whose name contains the text, ignoring case, is
        /// kept with all its children. Otherwise it is kept only if some descendant matches, and
        /// its Children are pruned in place to the matching branches. An empty filter matches every
        /// name. For example, "net" keeps a root "Tools" that has children "Network" and "Disk",
        /// with only "Network" left under it.
        /// </summary>
        private void FilterComponentsHandler()
        {
            var filteredComponents = new ObservableCollection<TreeModel>();
            UpdateLayout();
            _facade.AutoSelectInstalledComponentsDependencies(_facade.GetSelectedVersion().Label);
            UpdateTreeNodeStatus();
            foreach (var component in IndividualComponents)
            {
                if (component.Name.ToLower().Contains(FilterText.ToLower()))
                {
                    filteredComponents.Add(component);
                }
                else
                {
                    var filteredChildren = GetChildrenThatContainFilteredText(component);
                    if (filteredChildren.Count() > 0)
                    {
                        // Pruning assumes Children is an ObservableCollection of TreeModel; any
                        // other collection type makes the cast throw.
                        var filteredComponent = (ObservableCollection<TreeModel>) component.Children;
                        filteredComponent.Clear();
                        foreach (TreeModel filteredChild in filteredChildren)
                        {
                            filteredComponent.Add(filteredChild);
                        }

                        filteredComponents.Add(component);
                    }
                }
            }

            IndividualComponents = filteredComponents;
        }

        /// <summary>
        /// Applies the same rule one level down and recurses. A matching child is returned whole; a
        /// non-matching child is returned only when some descendant matches, after its own Children
        /// are cut down to those matches. The returned list can be empty.
        /// </summary>
        private List<ITreeListViewModel> GetChildrenThatContainFilteredText(TreeModel treeModel)
        {
            List<ITreeListViewModel> filteredChildren = new List<ITreeListViewModel>();
            foreach (TreeModel child in treeModel.Children)
            {
                if (child.Name.ToLower().Contains(FilterText.ToLower()))
                {
                    filteredChildren.Add(child);
                }
                else
                {
                    List<ITreeListViewModel> filteredChildrenOfChild = GetChildrenThatContainFilteredText(child);
                    if (filteredChildrenOfChild.Count() > 0)
                    {
                        var filteredChild = (ObservableCollection<TreeModel>) child.Children;
                        filteredChild.Clear();
                        foreach (TreeModel filteredChildOfChild in filteredChildrenOfChild)
                        {
                            filteredChild.Add(filteredChildOfChild);
                        }

                        filteredChildren.Add(child);
                    }
                }
            }

            return filteredChildren;
        }

        /// <summary>
        /// Next is disabled and the view marked busy while checks run on a background task.
        /// StartNew with an async lambda returns a nested task; Unwrap lets the fault-only
        /// continuation see exceptions from the async body itself. Each failed check shows an error
        /// and returns. Every stop except "execution not possible" re-enables Next.
        /// </summary>
        protected override void NavigateNext()
        {
            IsBusy = true;
            EnableNextBtn = false;

            System.Threading.Tasks.Task.Factory.StartNew(async () =>
            {
                // Order of checks: path errors, whether the engine can execute anything, component
                // architecture, .NET 3.5 need, then the update warning for the component label the
                // Facade returns.
                if (ShowErrorInstallDirX64 || ShowErrorInstallDirX86 || ShowErrorOlhDownloadPath)
                {
                    PopUp.Error(FeatureSelectionStrings.SelectedInstallationPathIsNotValid);
                    EnableNextBtn = true;
                    IsBusy = false;
                    return;
                }

                if (!_facade.IsExecutionPossible())
                {
                    PopUp.Error(
                        FeatureSelectionStrings.SelectedSetDoesNotContainComponentsWhichCouldBeUninstalled);
                    // Next stays disabled here, since nothing is selected that could run.
                    EnableNextBtn = false;
                    IsBusy = false;
                    return;
                }

                var invalidComputerArchComponents =
                    _facade.CheckArchitectureOfSelectedComponents(_facade.GetSelectedVersion().Label);
                if (invalidComputerArchComponents.Any())
                {
                    PopUp.Error(SharedStrings.ComputerArchtictureNotSuitableError +
                                string.Join(", ", invalidComputerArchComponents));
                    EnableNextBtn = true;
                    IsBusy = false;
                    return;
                }

                var referenceFiles = _facade.GetSelectedComponentsWhichNeedDotNet35(_facade.GetSelectedVersion().Label);
                if (referenceFiles.Any())
                {
                    PopUp.Error(SharedStrings.DotNetRequiredError +
                                string.Join(", ", referenceFiles));
                    EnableNextBtn = true;
                    IsBusy = false;
                    return;
                }

                var vijeoComponentLabel = _facade.IsVijeoUpdated(_facade.GetSelectedVersion().Label);
                if (!string.IsNullOrEmpty(vijeoComponentLabel))
                {
                    // Yes unselects the flagged component and goes on, No returns to the page, and
                    // any other result goes on without changes.
                    var result = PopUp.Warning(SharedStrings.VijeoUpdateWarning, MessageBoxOption.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        _facade.UnselectComponent(_facade.GetSelectedVersion().Label, vijeoComponentLabel);
                    }

                    if (result == MessageBoxResult.No)
                    {
                        EnableNextBtn = true;
                        IsBusy = false;
                        return;
                    }
                }

                // Fresh installations continue to the EULA step; any other installation type
                // applies the changes right here.
                if (_facade.GetInstallationType() == InstallationType.FreshInstallation)
                {
                    StateService.State = SimpleIoc.Default.GetInstance<EulaViewModel>();
                }
                else
                {
                    try
                    {
                        var productVersion =
                            _facade.GetInstalledVersions().First(x =>
                                x.Label.Equals(_facade.GetSelectedVersion().Label));

                        // The installation source is checked only when something is to be
                        // installed, so uninstall-only changes go ahead without it. In
                        // web-deployment mode the server is queried for the product specification
                        // path; otherwise the local repository must contain all components.
                        if (productVersion.Components.Count(c => c.IsInstall) > 0)
                        {
                            bool isInstallationSourceAvailable;
                            if (_facade.GetProductSourceMode(_facade.GetLocalRepositoryPath().OriginalString) == SourceMode.WebDeploymentServer)
                            {
                                isInstallationSourceAvailable = _facade.GetServerResponse(Path.Combine(productVersion.Id, productVersion.ProductSpecification));
                            }
                            else
                            {
                                isInstallationSourceAvailable = Utility.IsDestinationPathContainsAllComponents(
                                                     productVersion.ProductSpecification,
                                                     _facade.GetLocalRepositoryPath().LocalPath,
                                                     productVersion.Id);
                            }

                            if (!isInstallationSourceAvailable)
                            {
                                PopUp.Error(
                                    FeatureSelectionStrings.InstallationSourceSelectedVersionNoLongerAvailableOnlyUninstallationOfComponentsPossible);
                                IsBusy = false;
                                EnableNextBtn = true;
                                return;
                            }
                        }

                        // The advertisement step is awaited before components are executed; a
                        // failure in either is logged and shown, and the state switches to
                        // recovery.
                        await _facade.DownloadOrCopyAdvertisement();
                        _facade.ExecuteComponents();
                    }
                    catch (Exception ex)
                    {
                        UpdateLog.Error(ex.ToString());
                        PopUp.Error(SharedStrings.InstallationWasNotSuccessful + " " + ex.Message);
                        StateService.SwitchState<RecoveryComponentViewModel>();
                    }
                }

                EnableNextBtn = true;
                IsBusy = false;
            }).Unwrap().ContinueWith(task =>
            {
                UpdateLog.Error(task.Exception.ToString());
                PopUp.Error(SharedStrings.InstallationWasNotSuccessful + " " + task.Exception.GetBaseException().Message);
                EnableNextBtn = true;
                IsBusy = false;
            }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        protected override void NavigateCancel()
        {
            // Drops the engine selection made on this page before the base cancel handling.
            _facade.CleanUpSelection();
            base.NavigateCancel();
        }

        public override void Cleanup()
        {
            // Removes this view model from the SimpleIoc container.
            SimpleIoc.Default.Unregister<FeatureSelectionViewModel>();
        }

        protected override void NavigateBack()
        {
            // Unregistering and registering again discards the cached instance, so the next
            // resolve builds a fresh view model with empty lists and UserControlLoaded sets
            // everything up from scratch.
            SimpleIoc.Default.Unregister<FeatureSelectionViewModel>();
            SimpleIoc.Default.Register<FeatureSelectionViewModel>();
            base.NavigateBack();
        }
    }
}
