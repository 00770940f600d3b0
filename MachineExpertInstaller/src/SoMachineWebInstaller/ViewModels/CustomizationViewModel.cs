/*
 * Builds and drives the component customization page for the product in
 * `_productService.SelectedVersion`. On load, a background task turns that product's components
 * into an XML tree and then into `TreeNodes`. It then copies each component's install, uninstall
 * and dependency flags onto the matching `TreeModel` entries in `AvailableTreeNodes`. Checkbox
 * changes through `IsChecked` and `NotificationMessageAction` messages both go to
 * `ComponentService` selection calls, followed by `UpdateTreeNodeStatus`. That refresh updates the
 * node flags, the Next button, the selection count label and the required space. `NavigateNext`
 * checks the computer's architecture and a Vijeo update, then either opens the EULA page for
 * installs or runs the selected components directly, while `UnlockComponents` lets a local offer
 * code reveal hidden components.
 */
#region Usings

using JaldeMex.BrandIdentity.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Logging;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.LocalOfferCode;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Utilities;
using SoMachineWebInstaller.Helper;
using SoMachineWebInstaller.Models;
using SoMachineWebInstaller.Translations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using JaldeMex.Installer.Engine.DTOs;
using System.Xml;
using MessageBoxResult = JaldeMex.Installer.Engine.Component.MessageBoxResult;

#endregion

namespace SoMachineWebInstaller.ViewModels
{
    public class CustomizationViewModel : StateViewModel
    {
        #region Custom Declarations

        /// <summary>
        /// XML tree built by `CreateXmlTreeView` in `UserControlLoaded`; `UpdateLayout` turns it
        /// into `TreeNodes`.
        /// </summary>
        private XmlNode _rootNodes;

        private bool _isBusy;

        private bool _alwaysShowRequirements;

        private ObservableCollection<TreeModel> _selectedNode;

        private ObservableCollection<TreeModel> _treeNodes;

        private XmlTreeViewCreator _xmlTreeViewCreator;

        private readonly ILocalOfferCodeService _localOfferCodeService;

        private readonly IProductService _productService;

        private readonly IProductHandler _productHandler;

        private TreeModel _isChecked;

        private readonly ComponentService _componentService;

        private readonly DatabaseBaseService _databaseService;

        /// <summary>
        /// Backing field for `SelectedSecosRequiredSpace`; `UpdateRequiredSpace` only ever stores
        /// values of zero or more here.
        /// </summary>
        private double _selectedValviliaRequiredSpace;

        #endregion

        #region Properties

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        public bool AlwaysShowRequirements
        {
            get => _alwaysShowRequirements;
            set
            {
                _alwaysShowRequirements = value;
                RaisePropertyChanged("AlwaysShowRequirements");
            }
        }

        public ObservableCollection<TreeModel> TreeNodes
        {
            get => _treeNodes;
            set
            {
                _treeNodes = value;
                RaisePropertyChanged("TreeNodes");
            }
        }

        public double SelectedSecosRequiredSpace
        {
            get => _selectedValviliaRequiredSpace;
            set
            {
                _selectedValviliaRequiredSpace = value;
                RaisePropertyChanged("SelectedSecosRequiredSpace");
            }
        }

        private RelayCommand<object> _selectionChanged;

        public RelayCommand<object> SelectionChanged
        {
            get
            {
                // The command is created on first read. The `false` argument is MvvmLight's
                // `keepTargetAlive` flag, so the command holds `ComponentSelectionChanged` only
                // through a weak reference.
                return _selectionChanged ?? (_selectionChanged = new RelayCommand<object>(ComponentSelectionChanged, false));
            }
            set => _selectionChanged = value;
        }

        /// <summary>
        /// Keyed by component label. `UpdateTreeNodeStatus` and `UnlockLocalOfferCodes` reach nodes
        /// only through this dictionary, and `UpdateLayout` replaces it with an empty one each time
        /// the tree is rebuilt.
        /// </summary>
        public Dictionary<string, TreeModel> AvailableTreeNodes;

        #endregion

        #region commands
        /// <summary>
        /// This is `async void` and is called from the constructor, so the view model is returned
        /// before the tree exists. The whole body runs on a thread-pool task.
        /// </summary>
        private async void UserControlLoaded()
        {
            await Task.Factory.StartNew(() =>
            {
                IsBusy = true;
                TreeNodes = new ObservableCollection<TreeModel>();
                SelectedSecosRequiredSpace = 0;
                _selectedNode = new ObservableCollection<TreeModel>();

                InstallerProductConfigurationDTO productConfig = _productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel];

                _xmlTreeViewCreator = new XmlTreeViewCreator(productConfig);

                // Keeps every non-add-on plus only those add-ons already installed. For example,
                // an uninstalled add-on never reaches the tree, and `UpdateTreeNodeStatus` skips
                // it by the same rule. The `Select` call returns each component unchanged.
                _rootNodes = _xmlTreeViewCreator.CreateXmlTreeView(productConfig.Components.Where(c => !c.IsAddOn || (c.IsAddOn && c.IsInstalled)).Select((ComponentDTO component) => component).ToList(), false);
                
                // Must run before `UpdateTreeNodeStatus`, which indexes `AvailableTreeNodes` and
                // would otherwise read the dictionary from a previous layout or none at all.
                UpdateLayout();

                IsBusy = false;

                // Same three-step sequence as `UpdateSelection`: auto-select the dependencies of
                // installed components, reflect them in the tree, then clear the service's
                // selected sets.
                _componentService.AutoSelectInstalledComponentsDependencies(_productService.SelectedVersion.ProductLabel);

                UpdateTreeNodeStatus();
                _componentService.ClearSelectedSets();
            });
        }
        /// <summary>
        /// Ignores arguments that are not a `ListNode` and nodes marked as dummy. Otherwise
        /// `SelectedNode` becomes a one-element collection holding the clicked node.
        /// </summary>
        private void ComponentSelectionChanged(object obj)
        {
            if (!(obj is ListNode node))
            {
                return;
            }

            var selectedTNode = (TreeModel)node.AssociatedNode;
            if (selectedTNode.IsDummyNode)
            {
                return;
            }

            _selectedNode = new ObservableCollection<TreeModel> { selectedTNode };
            // Raised by hand because the field is written directly instead of through the
            // `SelectedNode` setter.
            RaisePropertyChanged("SelectedNode");
        }
        #endregion

        #region Constructor

        public CustomizationViewModel(IProductService productProductService, ILocalOfferCodeService localOfferCodeService,
            IProductHandler productHandler, ComponentService componentService, DatabaseBaseService databaseService)
        {
            _databaseService = databaseService;
            _componentService = componentService;
            _productHandler = productHandler;
            _localOfferCodeService = localOfferCodeService;
            _productService = productProductService;


            NextBtnContent = SharedStrings.StartInstallationOrUninstallation;

            // Any `NotificationMessageAction` sent on this messenger triggers a selection refresh
            // until `Cleanup` unregisters it.
            MessengerInstance.Register<NotificationMessageAction>(this, UpdateSelection);
            UserControlLoaded();
        }

        private void UpdateSelection(NotificationMessageAction obj)
        {
            _componentService.AutoSelectInstalledComponentsDependencies(_productService.SelectedVersion.ProductLabel);
            UpdateTreeNodeStatus();
            _componentService.ClearSelectedSets();
        }

        public override void Cleanup()
        {
            // Removes this instance from `SimpleIoc`, so the next `GetInstance` call builds a
            // fresh page and reloads the tree.
            SimpleIoc.Default.Unregister<CustomizationViewModel>();
            MessengerInstance.Unregister<NotificationMessageAction>(this);
        }

        #endregion

        #region Custom Methods
        /// <summary>
        /// Counts all components of the selected product, not only those shown in the tree. For
        /// example, three marked for install and one for uninstall gives "3 / 1" after the label
        /// text.
        /// </summary>
        private void UpdateLabelStatus()
        {

            ICollection<ComponentDTO> checkedcomponentsDTO = _productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel].Components;

            WaitLabelStatus = $"{CustomizeStrings.NumberOfItemsSelectedForInstallationUninstallation} " +
                              $"{checkedcomponentsDTO.Count(x => x.IsInstall)} / {checkedcomponentsDTO.Count(c => c.IsUninstall)}";
        }

        public ObservableCollection<TreeModel> SelectedNode
        {
            get => _selectedNode;
            set
            {
                _selectedNode = value;
                RaisePropertyChanged("SelectedNode");
            }
        }

        /// <summary>
        /// Setter used when a checkbox toggles. The node's `IsSelected` decides between selecting
        /// and unselecting its component, and the tree, label and space are then refreshed.
        /// </summary>
        public TreeModel IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                if (value.IsSelected)
                {
                    _componentService.SelectComponent(_productService.SelectedVersion.ProductLabel, value.ComponentLabel, false);
                }
                else
                {
                    _componentService.UnselectComponent(_productService.SelectedVersion.ProductLabel, value.ComponentLabel);
                }

                UpdateTreeNodeStatus();
            }
        }

        /// <summary>
        /// Disables Next first and re-enables it only when some change is pending. All node flags
        /// are cleared before being re-applied from the product's components.
        /// </summary>
        private void UpdateTreeNodeStatus()
        {
            EnableNextBtn = false;

            try
            {
                ResetAvailableTreeNodeActions();
                foreach (ComponentDTO component in _productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel].Components)
                {
                    // Containers and uninstalled add-ons are skipped here, matching the filter
                    // used to build the tree.
                    if (component.IsContainerValvilia || (component.IsAddOn && !component.IsInstalled))
                    {
                        continue;
                    }

                    // Membership test on the key; components without a tree node are skipped.
                    if (AvailableTreeNodes.Where(x => x.Key == component.Label).ToList().Count < 1)
                    {
                        continue;
                    }

                    // `ChangeSelection` mapping: a component that is not installed follows
                    // `IsInstall`; an installed one that is kept stays `true`; an installed one
                    // marked for uninstall becomes `false`. A component that is not installed but
                    // has `IsUninstall` set keeps the `false` from the reset.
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


                    // Prerequisites are always shown as dependencies; other nodes take
                    // `IsDependency` from the component.
                    if (!_productHandler.IsPrerequisite(AvailableTreeNodes[component.Label].Manifest.UpgradeCode))
                    {
                        AvailableTreeNodes[component.Label].IsDependency = component.IsDependency;
                    }

                    if (_productHandler.IsPrerequisite(AvailableTreeNodes[component.Label].Manifest.UpgradeCode))
                    {
                        AvailableTreeNodes[component.Label].IsDependency = true;
                    }

                    AvailableTreeNodes[component.Label].IsInstall = component.IsInstall;
                    AvailableTreeNodes[component.Label].IsUninstall = component.IsUninstall;
                }

                // Checks every component of the product, including those skipped above, so a
                // pending change on a hidden component still enables Next.
                if (_productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel].Components.Any(c => c.IsInstall || c.IsUninstall))
                {
                    EnableNextBtn = true;
                }
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.ToString());
                Console.WriteLine(ex);
                // Rethrown after logging, so in that case the label and required space are not
                // refreshed.
                throw;
            }

            UpdateLabelStatus();
            UpdateRequiredSpace();
        }

        /// <summary>
        /// Clears the four flags on every node. Nodes whose component is skipped in
        /// `UpdateTreeNodeStatus` keep all four as `false`.
        /// </summary>
        private void ResetAvailableTreeNodeActions()
        {
            foreach (KeyValuePair<string, TreeModel> availableNode in AvailableTreeNodes)
            {
                availableNode.Value.IsInstall = false;
                availableNode.Value.IsUninstall = false;
                availableNode.Value.IsDependency = false;
                availableNode.Value.ChangeSelection = false;
            }
        }

        private void UpdateRequiredSpace()
        {
            var requiredSpace = _componentService.GetRequiredSpace();
            double space = requiredSpace.Space;
            // Negative totals are clamped, so -120 is shown as 0.
            SelectedSecosRequiredSpace = space < 0 ? 0 : space;
        }

        protected override void NavigateNext()
        {
            // Disabled so Next cannot start a second run while the checks below are in progress.
            // Each early exit re-enables it.
            EnableNextBtn = false;

            Task.Factory.StartNew(() =>
            {
                var components = _componentService.CheckArchitectureOfSelectedComponents(_productService.SelectedVersion.ProductLabel);
                // A non-empty result lists the unsuitable components, joined with ", " into the
                // error message, and stops navigation.
                if (components.Any())
                {
                    PopUp.Error(SharedStrings.ComputerArchtictureNotSuitableError + string.Join(", ", components),
                        MessageBoxOption.OK, PopUpType.MessageBox);
                    EnableNextBtn = true;
                    return;
                }

                var vijeoUpdateString = _componentService.IsVijeoUpdated(_productService.SelectedVersion.ProductLabel);
                // Yes unselects the returned component and continues, No stays on the page, and
                // any other result continues with the selection unchanged.
                if (!string.IsNullOrEmpty(vijeoUpdateString))
                {
                    var messageboxResult = PopUp.Warning(SharedStrings.VijeoUpdateWarning, MessageBoxOption.YesNo, PopUpType.MessageBox);
                    if (messageboxResult == MessageBoxResult.Yes)
                    {
                        _componentService.UnselectComponent(_productService.SelectedVersion.ProductLabel, vijeoUpdateString);
                    }

                    if (messageboxResult == MessageBoxResult.No)
                    {
                        EnableNextBtn = true;
                        return;
                    }
                }

                // Installs go to the EULA page without running anything here; every other
                // installation type runs the selected components directly.
                if (_productService.InstallationType == InstallationType.Install)
                {
                    StateService.State = SimpleIoc.Default.GetInstance<EulaViewModel>();
                    return;
                }

                try
                {
                    _componentService.ExecuteComponents(_productService.SelectedVersion.ProductLabel, false);
                }
                catch (Exception exception)
                {
                    // On failure the error is logged, shown with its message, and the state
                    // switches to the recovery page.
                    UpdateLog.Error(exception.ToString());
                    PopUp.Error(SharedStrings.InstallationWasNotSuccessful + " " + exception.Message, MessageBoxOption.OK, PopUpType.MessageBox);
                    StateService.SwitchState<RecoveryComponentViewModel>();
                }

            });
        }

        private void UpdateLayout()
        {
            ShowNavigationView = true;
            // The dictionary is replaced before `GetTreeNodes` runs, so nodes from a previous
            // layout are dropped.
            AvailableTreeNodes = new Dictionary<string, TreeModel>();

            TreeNodes = _xmlTreeViewCreator.GetTreeNodes(_rootNodes);
            // Prerequisite nodes are flagged only on this layout pass; later unlocks pass `false`.
            UnlockLocalOfferCodes(updatePrerequistiesVisibility: true);
        }

        private void UnlockLocalOfferCodes(bool updatePrerequistiesVisibility = false)
        {
            foreach (KeyValuePair<string, TreeModel> availableNode in AvailableTreeNodes)
            {
                // Only ever makes nodes visible: a node whose offer code is not unlocked keeps its
                // current visibility.
                if (availableNode.Value.LocalOfferCode != null && _localOfferCodeService.IsLocalOfferIdUnlocked(availableNode.Value.LocalOfferCode))
                {
                    availableNode.Value.Visibilty = Visibility.Visible;
                }

                if (updatePrerequistiesVisibility && _productHandler.IsPrerequisite(availableNode.Value.Manifest.UpgradeCode))
                {
                    availableNode.Value.IsDependency = true;
                }
            }
        }

        /// <summary>
        /// Reads the free space on C:\ each time the property is read.
        /// </summary>
        public string AvailableFreeSpace => JaldeMex.Installer.Engine.Utility.GetTotalFreeSpace(@"C:\");

        /// <summary>
        /// Checks run in order: code format, then presence among codes already stored in the
        /// database, then `AddLocalOfferCode`, which returns the components the code unlocks. An
        /// invalid code returns without any message, and exceptions are only logged.
        /// </summary>
        public void UnlockComponents(string enteredLocCode)
        {
            try
            {
                bool locOfferIsValid = _localOfferCodeService.ValidateLocalOfferCode(enteredLocCode);
                if (!locOfferIsValid)
                {
                    return;
                }

                bool locCodeExists = _databaseService.GetLocalOfferCodes().Count(existedCode => existedCode == enteredLocCode) != 0;
                if (locCodeExists)
                {
                    LocUnlockStatus(CustomizeStrings.TheComponentThatYouTryToActivateIsAlreadyAvailable);
                    return;
                }

                IReadOnlyCollection<ComponentDTO> services = _componentService.AddLocalOfferCode(_productService.SelectedVersion.ProductLabel, enteredLocCode);
                // An empty result means the code matched no component, so nothing is unlocked.
                if (services.Count <= 0)
                {
                    LocUnlockStatus(CustomizeStrings.LocalOfferCodeNotCorrect);
                    return;
                }

                UnlockLocalOfferCodes();
                // Appends one line per component, for example "\n Viewer (VW1)" for a component
                // named Viewer with label VW1.
                string unlockedComponents = services.Aggregate("", (current, component) => current + "\n " + component.Name + " (" + component.Label + ")");
                LocUnlockStatus(CustomizeStrings.LocalOfferCodeCorrectMessage + unlockedComponents);
            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.ToString());
            }
        }

        private void LocUnlockStatus(string message)
        {
            PopUp.Info(message, MessageBoxOption.OK, PopUpType.MessageBox);
        }

        protected override void NavigateCancel()
        {
            // Clears the product's pending selection before leaving, so canceled choices are not
            // carried into later pages.
            _componentService.CleanUpSelection(_productService.SelectedVersion.ProductLabel);
            base.NavigateCancel();
        }

        #endregion
    }
}
