/*
 * Builds the installer page where the user picks feature sets of the selected product to install
 * or uninstall. On construction it reads the product manifest, turns each manifest set into a
 * FeatureSetModel for the regular list or the license list, and gathers components that no set
 * claims into an unnamed extra set. It then preselects defaults and asks the component service for
 * the required disk space. Every toggle goes through SelectedSetList: the set flags are pushed
 * into the component service, install and uninstall actions are recomputed, and the space and the
 * Next button are refreshed. Next runs a chain of checks and then moves to the EULA page for web
 * installs or runs the components directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Logging;
using JaldeMex.Installer.Engine;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.DTOs;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Utilities;
using SoMachineWebInstaller.Helper;
using SoMachineWebInstaller.Models;
using SoMachineWebInstaller.Translations;
using MessageBoxResult = JaldeMex.Installer.Engine.Component.MessageBoxResult;

namespace SoMachineWebInstaller.ViewModels
{
    public class FeatureSelectionViewModel : StateViewModel
    {
        /// <summary>
        /// Index of the set that is checked by default for web installs and shown first in the
        /// details pane; AddSets keeps manifest order, so this is the first kept manifest set.
        /// </summary>
        private const int InitialSetIndex = 0;
        private readonly IProductHandler _productHanlder;
        private Visibility _installationStatusVisibility;
        /// <summary>
        /// Captured once at construction; later calls that read SelectedVersion.ProductLabel again
        /// assume the selected version does not change while this page is alive.
        /// </summary>
        private readonly string _selectedProductLabel;
        private ObservableCollection<FeatureSetModel> _licenseSets;
        /// <summary>
        /// Set name that is preselected automatically and that on its own does not count as a user
        /// selection in NavigateNext and RaiseSelectionRequiredPopUp.
        /// </summary>
        private const string Prerequisites = "Prerequisites";

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureSelectionViewModel" /> class.
        /// </summary>
        public FeatureSelectionViewModel(IProductService productService, IProductHandler productHandler, ComponentService componentService)
        {
            // Services are stored before UserControlLoaded runs because the loader reads them; the
            // loader is async void, so the constructor returns before the sets exist.
            _componentService = componentService;
            ShowNavigationView = true;
            _productService = productService;
            _productHanlder = productHandler;
            _selectedProductLabel = _productService.SelectedVersion.ProductLabel;
            NextBtnContent = SharedStrings.StartInstallationOrUninstallation;
            UserControlLoaded();
        }

        /// <summary>
        /// Gets or sets the installation status combined visibility.
        /// </summary>
        /// <value>
        /// The installation status visibility.
        /// </value>
        public Visibility InstallationStatusVisibility
        {
            get
            {
                return _installationStatusVisibility;
            }

            set
            {
                _installationStatusVisibility = value;
                RaisePropertyChanged(() => InstallationStatusVisibility);
            }
        }

        /// <remarks>
        /// Loads the sets and the default selection.
        /// </remarks>
        private async void UserControlLoaded()
        {
            // The task starts on a worker thread, but almost all of the work is marshalled back to
            // the UI thread through Dispatcher.Invoke, so the observable collections are created
            // and filled on the dispatcher.
            await Task.Factory.StartNew(
                delegate
                {
                    IsBusy = true;
                    EnableNextBtn = false;
                    SelectedSetList = new List<FeatureSetModel>();
                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {

                        _productComponentListManifest = _productService.ProductComponentList;
                        // A null manifest or one without sets is treated as lost state, and the
                        // product service is rebuilt once for the stored label before retrying.
                        if (_productComponentListManifest == null || !_productComponentListManifest.Sets.Any())
                        {
                            UpdateLog.Error("Information about sets was lost, restore it");
                            _productService.CreateService(_selectedProductLabel);
                            _productComponentListManifest = _productService.ProductComponentList;
                        }

                        if (_productComponentListManifest != null)
                        {
                            AddSets();

                            DefaultSeletedItem();
                        }

                        // Sets still at NotInstalled are counted and compared with all sets,
                        // including the unnamed extra set when one exists.
                        var notInstalledSets = AvailableSets.Where(x => x.InstallationStatus == InstallationStatus.NotInstalled);

                        // The status column is shown as soon as any set is partly or fully
                        // installed; for example, 3 sets with 1 installed give 2 not installed, 2
                        // differs from 3, so Visible.
                        InstallationStatusVisibility = notInstalledSets.Count() != AvailableSets.Count ? Visibility.Visible : Visibility.Collapsed;

                        // Next is enabled only if some downloaded component of the product is
                        // already marked for install or uninstall, which DefaultSeletedItem sets
                        // up through UpdateRequiredInstallSpace.
                        if (
                            _productHanlder.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel]
                                .Components.Any(c => (c.IsInstall || c.IsUninstall)))
                        {
                            EnableNextBtn = true;
                        }
                        else
                        {
                            EnableNextBtn = false;
                        }
                        IsBusy = false;
                    });
                });
        }

        /// <summary>
        /// Creates the sets and the license sets from the product manifest.
        /// </summary>
        private void AddSets()
        {
            // Collects every component name claimed by any manifest set, so
            // AddMiscellaneousComponents can later gather the rest.
            var uniqueComponents = new List<string>();
            AvailableSets = new ObservableCollection<FeatureSetModel>();
            LicenseSets = new ObservableCollection<FeatureSetModel>();
            // Components of the downloaded product, matched below by label to build the per-set
            // component status lists.
            var downloadedComponentList = _productHanlder.AvailableProducts.Products[_selectedProductLabel].Components;

            foreach (var componentSet in _productComponentListManifest.Sets)
            {
                // Name and Description must each have an entry with language "en", or First
                // throws; only ShortDescription may be an empty list.
                var setName = componentSet.Name.First(name => name.Language == "en").Text;
                var shortDescription = componentSet.ShortDescription.Count != 0
                    ? componentSet.ShortDescription.First(name => name.Language == "en").Text
                    : string.Empty;
                var description = componentSet.Description.First(name => name.Language == "en").Text;

                var backgroundColor = "#00FFFFFF";
                // License sets named exactly Professional or Standard get their own background
                // color; every other set keeps the default color.
                if (componentSet.IsLicenseSet && setName.Equals("Professional"))
                {
                    backgroundColor = "#FF00BFFF";
                }
                if (componentSet.IsLicenseSet && setName.Equals("Standard"))
                {
                    backgroundColor = "#FF32CD32";
                }

                // Names are recorded even for sets dropped later at the RequiredComponentList
                // check, so their components never reach the extra set.
                foreach (var componentName in componentSet.ComponentNameList)
                {
                    if (!uniqueComponents.Contains(componentName.Name))
                    {
                        uniqueComponents.Add(componentName.Name);
                    }
                }

                // Dependencies are the required components that the set does not already contain;
                // for example, required {A, B} with components {A} gives a dependency list of just
                // B.
                var dependencyList = componentSet.RequiredComponentList
                    .Where(requiredComponent => componentSet.ComponentNameList.All(x => x.Name != requiredComponent.Name))
                    .Select(requiredComponent => new ComponentStatus(requiredComponent.Name, requiredComponent.Label, requiredComponent.IsInstalled))
                    .ToList();

                var componentList = new List<ComponentStatus>();
                foreach (var component in componentSet.ComponentNameList)
                {
                    try
                    {
                        // The manifest entry's file name without its extension is the label of the
                        // downloaded component; for example, Setup.ext becomes Setup. Components
                        // with no downloaded match are skipped, and a lookup exception is logged
                        // so the remaining components are still processed.
                        var label = _productService.ProductComponentList.ComponentList.Find(c => c.Name == component.Name).ValviliaFile.File;
                        var valvilia = downloadedComponentList.FirstOrDefault(c => c.Label == Path.GetFileNameWithoutExtension(label));
                        if (valvilia != null)
                        {
                            componentList.Add(new ComponentStatus(valvilia.Name, valvilia.Label, valvilia.IsInstalled));
                        }
                    }
                    catch (Exception ex)
                    {
                        UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                    }
                }

                // Sets whose required component list is empty are not shown in either list.
                if (componentSet.RequiredComponentList.Count > 0)
                {
                    // The set is treated as visible only when the manifest gives no Visibility
                    // value.
                    var featureSet = AddNewComponentSet(setName, description, componentList, dependencyList, componentSet.InstallationStatus, shortDescription, componentSet.Visibility == null, backgroundColor);
                    if (!componentSet.IsLicenseSet)
                    {
                        AvailableSets.Add(featureSet);
                    }
                    else
                    {
                        LicenseSets.Add(featureSet);
                    }
                }
            }

            // The license area is bound to this flag; it is a plain auto-property, so it raises no
            // change notification of its own.
            LicenseSetsVisibility = LicenseSets.Count > 0;
            // Runs after every set has been read so uniqueComponents is complete and the extra set
            // lands at the end of AvailableSets.
            AddMiscellaneousComponents(uniqueComponents);
        }

        /// <summary>
        /// Databinding property License sets.
        /// </summary>
        public bool LicenseSetsVisibility { get; set; }

        public ObservableCollection<FeatureSetModel> LicenseSets
        {
            get
            {
                return _licenseSets;
            }

            set
            {
                _licenseSets = value;
                RaisePropertyChanged(() => LicenseSets);
            }
        }

        /// <summary>
        /// Add Compoonent in the miscellaneous set
        /// </summary>
        /// <param name="uniqueComponents">Unique list of components in sets</param>
        private void AddMiscellaneousComponents(ICollection<string> uniqueComponents)
        {
            // Manifest components that no set lists become one extra set; it has no Name and
            // SetVisibilty false, so UpdateComponentServiceSets skips it.
            var componentNames = _productComponentListManifest.ComponentList
                .Where(item => !uniqueComponents.Contains(item.Name))
                .Select(item => new ComponentNameDTO { Name = item.Name }).ToList();

            var componentList = new List<ComponentStatus>();
            var downloadedComponentList = _productHanlder.AvailableProducts.Products[_selectedProductLabel].Components;
            foreach (var component in componentNames)
            {
                var label = _productService.ProductComponentList.ComponentList.Find(c => c.Name == component.Name).ValviliaFile.File;
                // Unlike the loop in AddSets, there is no catch here, so a component without a
                // downloaded match throws out of First and out of AddSets.
                var valvilia = downloadedComponentList.First(c => c.Label == Path.GetFileNameWithoutExtension(label));
                componentList.Add(new ComponentStatus(valvilia.Name, valvilia.Label, valvilia.IsInstalled));
            }

            if (componentNames.Count > 0)
            {
                var part = new FeatureSetModel
                {
                    ComponentList = componentList,
                    SetVisibilty = false
                };

                AvailableSets.Add(part);
            }
        }

        /// <summary>
        /// Add new FeatureSetModel (set).
        /// </summary>
        /// <param name="componentSetName">Name of component set.</param>
        /// <param name="componentSetDescription">Description of component Set.</param>
        /// <param name="componentSetValviliaList">List of component in the set.</param>
        /// <param name="dependencyList">List of Required components</param>
        /// <param name="installationStatus">Installation Status of the component</param>
        /// <param name="shortDes">Short Description of the set</param>
        /// <param name="setVisibilty">Set Visibilty</param>
        /// <param name="backgroundColor">A hexadecimal string representing the designated background color</param>
        /// <returns>New FeatureSetModel (set).</returns>
        private FeatureSetModel AddNewComponentSet(string componentSetName, string componentSetDescription, IReadOnlyCollection<ComponentStatus> componentSetValviliaList, IReadOnlyCollection<ComponentStatus> dependencyList, InstallationStatus installationStatus, string shortDes, bool setVisibilty, string backgroundColor)
        {
            var productLabel = _productService.SelectedVersion.ProductLabel;
            var productName = ProductHandler.GetProductName(productLabel);
            // The short description is kept only if it holds at least one ASCII letter or digit;
            // text made only of whitespace or punctuation becomes empty.
            var hasShortDescription = Regex.IsMatch(shortDes, @"[a-zA-Z0-9]");

            // A license image is looked for under the local repository folder for web installs, or
            // under a fixed ProgramData folder with the product label otherwise; the file name
            // replaces whitespace in the set name, so a set named Logic Builder is looked up as
            // licenseLogic_Builder.PNG.
            var imageDestPath = Path.Combine((_productService.InstallationType == InstallationType.Web) ? Path.Combine(_productService.LocalRepositoryPathUri.LocalPath, productName) : Path.Combine(@"C:\ProgramData\Zallanex Electric\WebInstaller\", productLabel, productName), "license" + Regex.Replace(componentSetName, @"\s", "_") + ".PNG");
            var hasLicenseInfo = File.Exists(imageDestPath);
            // Installed is true for every status except NotInstalled, so partly installed sets
            // also count as installed when sent to the component service.
            var setRecord = new FeatureSetModel
            {
                Name = componentSetName,
                Description = componentSetDescription.Trim(),
                ShortDescription = hasShortDescription ? shortDes.Trim() : string.Empty,
                Ischecked = false,
                ComponentList = componentSetValviliaList,
                DependencyComponentList = dependencyList,
                InstallationStatus = installationStatus,
                Installed = installationStatus != InstallationStatus.NotInstalled,
                SetVisibilty = setVisibilty,
                BackgroundColor = (SolidColorBrush)new BrushConverter().ConvertFrom(backgroundColor),
            };
            // License info is flagged only when the image file exists; otherwise
            // IsLicenseInfoRequired and LicensePath keep their defaults.
            if (!hasLicenseInfo)
            {
                return setRecord;
            }
            setRecord.IsLicenseInfoRequired = true;
            setRecord.LicensePath = imageDestPath;
            return setRecord;
        }

        /// <summary>
        /// Defaults the seleted item.
        /// </summary>
        private void DefaultSeletedItem()
        {
            // Hidden, not fully installed sets named Prerequisites are checked and queued for
            // install without any user action.
            foreach (var availableSe in AvailableSets.Where(availableSe => !availableSe.SetVisibilty && availableSe.InstallationStatus != InstallationStatus.Installed && availableSe.Name == Prerequisites))
            {
                availableSe.Ischecked = true;
                availableSe.IsInstall = true;
                SelectedSetList.Add(availableSe);
            }

            // With no sets there is nothing to preselect, and indexing AvailableSets below would
            // fail, so the method stops after logging.
            if (AvailableSets.Count <= 0)
            {
                UpdateLog.Error("Sets count is 0 (not able to create Sets)");
                return;
            }

            // Only web installs check the first set by default; it is queued for install unless it
            // is already fully installed.
            if (_productService.InstallationType == InstallationType.Web)
            {
                AvailableSets[InitialSetIndex].Ischecked = true;
                var initialSet = AvailableSets[InitialSetIndex];
                if ((initialSet.InstallationStatus != InstallationStatus.Installed))
                {

                    initialSet.IsInstall = true;
                    SelectedSetList.Add(initialSet);
                }
            }
            // Space is computed after the defaults are chosen so the figure shown includes them.
            UpdateRequiredInstallSpace();
            SelectedSet = new ObservableCollection<FeatureSetModel>() { AvailableSets[InitialSetIndex] };
        }

        private void UpdateRequiredInstallSpace()
        {
            // Reset first so bindings do not show the old value while the component service
            // recalculates.
            RequiredSpaceToInstall = 0;
            IsBusy = true;
            // Order matters: the service gets the current set flags, its previous component
            // selection is cleared, and only then are component actions derived from the sets and
            // the space summed.
            UpdateComponentServiceSets();
            _componentService.CleanUpSelection(_selectedProductLabel);
            _componentService.UpdateSetComponentActions(_selectedProductLabel, false);
            var space = _componentService.GetRequiredSpace().Space;
            // A negative total, such as when only uninstalls are selected and space is freed, is
            // shown as 0.
            RequiredSpaceToInstall = space < 0 ? 0 : space;
            IsBusy = false;
        }

        /// <summary>
        /// Navigates the cancel.
        /// </summary>
        protected override void NavigateCancel()
        {
            // The selections pushed into the shared component service are dropped before leaving,
            // so a later visit does not inherit them.
            _componentService.ClearSelectedSets();
            base.NavigateCancel();
        }

        /// <summary>
        /// Navigates the next.
        /// </summary>
        protected override void NavigateNext()
        {
            IsBusy = true;
            // Despite the name, this is the number of sets not fully installed; 0 means everything
            // is already installed.
            int isAllComponentSetsAlreadyInstalled = AvailableSets.Count(x => x.InstallationStatus != InstallationStatus.Installed);
            EnableNextBtn = false;
            Task.Factory.StartNew(
                delegate
                {
                    // Pushed again so the service reflects the latest toggles before the checks
                    // below read component flags.
                    UpdateComponentServiceSets();

                    if (SelectedSetList.Count != 0)
                    {
                        // Prerequisites alone does not count as a choice, so the user is told to
                        // select a set instead of proceeding.
                        if (SelectedSetList.Count == 1 && SelectedSetList[0].Name == Prerequisites)
                        {
                            RaiseSelectionRequiredPopUp(isAllComponentSetsAlreadyInstalled);

                        }
                        else
                        {
                            // The selection may be non-empty yet mark no component for install or
                            // uninstall, for example a set whose components are all already in the
                            // wanted state.
                            if (!
                                _productHanlder.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel].Components.
                                    Any(c => (c.IsInstall || c.IsUninstall)))
                            {
                                PopUp.Error(FeatureSelectionStrings.SelectedSetDoesNotContainComponentsWhichCouldBeUninstalled, MessageBoxOption.Ok, PopUpType.MessageBox);
                                EnableNextBtn = false;
                                return;
                            }

                            // Names of selected components that cannot run on this CPU
                            // architecture; any hit blocks moving on and lists them in the
                            // message.
                            var unsupportedCpuArchitectureComponents = _componentService.CheckArchitectureOfSelectedComponents(_productService.SelectedVersion.ProductLabel);

                            if (unsupportedCpuArchitectureComponents.Any())
                            {
                                PopUp.Error(SharedStrings.ComputerArchtictureNotSuitableError + string.Join(", ", unsupportedCpuArchitectureComponents), MessageBoxOption.Ok, PopUpType.MessageBox);
                                EnableNextBtn = true;
                                return;
                            }

                            // A non-empty label means that component is affected; OK unselects it
                            // and continues, Cancel stays on the page, and any other result
                            // continues with it still selected.
                            string vijeoLabel = _componentService.IsVijeoUpdated(_productService.SelectedVersion.ProductLabel);
                            if (!string.IsNullOrEmpty(vijeoLabel))
                            {
                                var vijeoUpdateMessageResult = PopUp.Warning(SharedStrings.VijeoUpdateWarning, MessageBoxOption.OkAndCancel, PopUpType.MessageBox);
                                if (vijeoUpdateMessageResult == MessageBoxResult.Ok)
                                {
                                    _componentService.UnselectComponent(_productService.SelectedVersion.ProductLabel, vijeoLabel);
                                }
                                else if (vijeoUpdateMessageResult == MessageBoxResult.Cancel)
                                {
                                    EnableNextBtn = true;
                                    return;
                                }

                            }

                            // Web installs still need the license agreement page; other installs
                            // run the components right away and switch to the recovery page if
                            // execution throws.
                            if (_productService.InstallationType == InstallationType.Web)
                            {
                                StateService.State = SimpleIoc.Default.GetInstance<EulaViewModel>();
                            }
                            else
                            {
                                try
                                {
                                    _componentService.ExecuteComponents(_productService.SelectedVersion.ProductLabel, false);
                                }
                                catch (Exception ex)
                                {
                                    UpdateLog.Error(ex.ToString());
                                    PopUp.Error(SharedStrings.InstallationWasNotSuccessful + " " + ex.Message, MessageBoxOption.Ok, PopUpType.MessageBox);
                                    StateService.SwitchState<RecoveryComponentViewModel>();
                                }
                            }
                        }
                    }
                    else
                    {
                        RaiseSelectionRequiredPopUp(isAllComponentSetsAlreadyInstalled);
                    }
                    EnableNextBtn = true;
                    IsBusy = false;
                });
        }

        /// <summary>
        /// The argument is the count of sets not fully installed, taken before the background task
        /// started.
        /// </summary>
        private void RaiseSelectionRequiredPopUp(int isAllComponentSetsAlreadyInstalled)
        {
            // Every set is installed, so a product-complete message replaces the selection prompt.
            if (isAllComponentSetsAlreadyInstalled == 0)
            {
                PopUp.Info(FeatureSelectionStrings.ProductAlreadyCompletelyInstalled, MessageBoxOption.Ok, PopUpType.MessageBox);
                return;
            }

            // The prompt appears only for an empty selection or one holding just Prerequisites.
            if (SelectedSetList.Count == 0 || SelectedSetList.Count == 1 && SelectedSetList[0].Name == Prerequisites)
            {
                PopUp.Info(FeatureSelectionStrings.PleaseSelectSet, MessageBoxOption.Ok, PopUpType.MessageBox);
            }
        }

        public override void Cleanup()
        {
            // Removes the registration so a later request from SimpleIoc cannot return this
            // instance.
            SimpleIoc.Default.Unregister<FeatureSelectionViewModel>();
        }

        /// <summary>
        /// Navigate back
        /// </summary>
        protected override void NavigateBack()
        {
            // Replacing the registration makes the next resolve build a new instance, whose
            // constructor reloads the sets from the product service.
            SimpleIoc.Default.Unregister<FeatureSelectionViewModel>();
            SimpleIoc.Default.Register<FeatureSelectionViewModel>();
            base.NavigateBack();
        }

        /// <summary>
        /// Update ManualInstallation Object wih Selected/unselected Sets
        /// </summary>
        private void UpdateComponentServiceSets()
        {
            // Rebuilt from scratch on every call so sets that were unselected do not keep old
            // flags in the service.
            _componentService.ClearSelectedSets();
            foreach (var set in SelectedSetList)
            {
                // Sets already installed in whole or part are flagged so the service treats their
                // components as ones to modify.
                var markComponentAsOneToModify = set.InstallationStatus != InstallationStatus.NotInstalled;
                _componentService.AddSelectedSet(set.Name, set.IsInstall, set.IsUnInstall, markComponentAsOneToModify);
            }

            foreach (var availableSet in AvailableSets)
            {
                // Every named set not chosen is still sent with both actions off, together with
                // its Installed flag; for example, an unselected installed set A is sent as (A,
                // false, false, true).
                if (availableSet.Name != null /*The name here considered as the identifir for the FeatureSetModel, since label biniding is one-way, not considering name(identifier) concideraton.*/
                    && SelectedSetList.All(set => set.Name != availableSet.Name))
                {
                    _componentService.AddSelectedSet(availableSet.Name, false, false, availableSet.Installed);
                }
            }
        }

        /// <summary>
        /// Shared component service that holds the selected sets and computes component actions,
        /// space and architecture checks for the product.
        /// </summary>
        private readonly ComponentService _componentService;
        private ObservableCollection<FeatureSetModel> _availableSets;
        private ObservableCollection<FeatureSetModel> _selectedSet;
        private readonly IProductService _productService;
        /// <summary>
        /// Manifest read in UserControlLoaded; AddSets and AddMiscellaneousComponents read it
        /// afterwards.
        /// </summary>
        private ProductManifestDTO _productComponentListManifest;
        private RelayCommand<object> _switchToCustomize;
        /// <summary>
        /// Databinding property AvailableSets
        /// </summary>
        public ObservableCollection<FeatureSetModel> AvailableSets
        {
            get
            {
                return _availableSets;
            }

            set
            {
                _availableSets = value;
                RaisePropertyChanged(() => AvailableSets);
            }
        }

        /// <summary>
        /// Databinding Property RelayCommand - Set Selection Changed
        /// </summary>
        private RelayCommand<object> _componentSetSelectionChanged;
        /// <summary>
        /// Created lazily on first read; the bound view passes the set name as the parameter.
        /// </summary>
        public RelayCommand<object> SetSelectionChanged
        {
            get
            {
                return _componentSetSelectionChanged ?? (_componentSetSelectionChanged = new RelayCommand<object>(OnSetSelectionChanged));
            }

            set
            {
                _componentSetSelectionChanged = value;
            }
        }

        /// <summary>
        /// Databinding Property RelayCommand - SetInfo
        /// </summary>
        private RelayCommand<object> _selectedSetInfo;
        public RelayCommand<object> SelectedSetInfo
        {
            get
            {
                // Created lazily on first read so the same command instance is returned to every
                // binding.
                return _selectedSetInfo ?? (_selectedSetInfo = new RelayCommand<object>(SetInfo));
            }

            set
            {
                _selectedSetInfo = value;
            }
        }

        /// <summary>
        /// Fetch information regarding Set
        /// </summary>
        /// <param name="obj">Set name</param>
        private void SetInfo(object obj)
        {
            FeatureSetModel component;

            // The name is looked up in AvailableSets first, then in LicenseSets; if neither holds
            // it, First throws.
            if (AvailableSets.Count(x => x.Name == obj.ToString()) > 0)
            {
                component = AvailableSets.First(x => x.Name == obj.ToString());
            }
            else
            {
                component = LicenseSets.First(x => x.Name == obj.ToString());
            }

            // A new one-item collection is assigned so the details pane gets a property change and
            // shows just this set.
            SelectedSet = new ObservableCollection<FeatureSetModel>() { component };
        }

        /// <summary>
        /// Gets the SwitchToCustomizePage RelayCommand.
        /// </summary>
        public RelayCommand<object> SwitchToCustomizePage
        {
            get
            {
                // Created lazily on first read, like the other commands here.
                return _switchToCustomize
                    ?? (_switchToCustomize = new RelayCommand<object>(Customize));
            }

            set
            {
                _switchToCustomize = value;
            }
        }

        /// <summary>
        /// Databinding Property RelayCommand - Open License Information.
        /// </summary>
        private RelayCommand _openLicenseInformation;

        public RelayCommand OpenLicenseInformation
        {
            get
            {
                // Created lazily; the handler is static because it uses no instance state.
                return _openLicenseInformation ?? (_openLicenseInformation = new RelayCommand(LicenseInformation));
            }

            set
            {
                _openLicenseInformation = value;
            }
        }

        private static void LicenseInformation()
        {
            // Opens a fixed help page through the shell's default handler for web addresses.
            Process.Start(@"https://product-help.vendor.example/Machine%20Expert/V1.1/en/Installer/index.htm?rhmapid=D_SE_0075111_1");
        }

        /// <summary>
        /// Available Sets to Proceed.
        /// </summary>
        public List<FeatureSetModel> SelectedSetList { get; set; }

        /// <summary>
        /// Gets the available free space.
        /// </summary>
        /// <value>
        /// The available free space.
        /// </value>
        public string AvailableFreeSpace
        {
            // Always measured on the C: drive and recomputed on every read, whatever the install
            // target is.
            get { return Utility.GetTotalFreeSpace("C:\\"); }
        }

        private double _requiredSpace;

        /// <summary>
        /// Gets or sets the size of the required install space.
        /// </summary>
        /// <value>
        /// The size of the required install space.
        /// </value>
        public double RequiredSpaceToInstall
        {
            // Updated by UpdateRequiredInstallSpace; never negative.
            get
            {
                return _requiredSpace;
            }
            set
            {
                _requiredSpace = value;
                RaisePropertyChanged(() => RequiredSpaceToInstall);
            }
        }

        private bool _isBusy;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is busy.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is busy; otherwise, <c>false</c>.
        /// </value>
        public bool IsBusy
        {
            // Set from worker threads as well as the UI thread while long work runs.
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// Selected FeatureSetModel(Set).
        /// </summary>
        public ObservableCollection<FeatureSetModel> SelectedSet
        {
            get
            {
                // Holds at most one set, the one shown in the details pane.
                return _selectedSet;
            }

            set
            {
                _selectedSet = value;
                RaisePropertyChanged(() => SelectedSet);
            }
        }

        private bool _isUninstall;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is uninstall.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is uninstall; otherwise, <c>false</c>.
        /// </value>
        public bool IsUnInstall
        {
            get
            {
                return _isUninstall;
            }
            set
            {
                _isUninstall = value;
                RaisePropertyChanged(() => IsUnInstall);
            }
        }

        /// <summary>
        /// Executed on selection change of the sets (using mesage box)
        /// </summary>
        /// <param name="commandParameter">Selected set name</param>
        private void OnSetSelectionChanged(object commandParameter)
        {
            FeatureSetModel component;

            // Same lookup order as SetInfo: regular sets first, then license sets, and First
            // throws if the name is in neither.
            if (AvailableSets.Count(set => set.Name == commandParameter.ToString()) > 0)
            {
                component = AvailableSets.First(set => set.Name == commandParameter.ToString());
            }
            else
            {
                component = LicenseSets.First(set => set.Name == commandParameter.ToString());
            }

            UpdateSetSelectionList(component);
        }

        private void UpdateSetSelectionList(FeatureSetModel component)
        {
            // The selection acts as a toggle keyed by set name: a selected set is removed and
            // loses its uninstall flag, an unselected one is added.
            if (SelectedSetList.Count(x => x.Name == component.Name) != 0)
            {
                if (component.IsUnInstall)
                {
                    component.IsUnInstall = false;
                }
                SelectedSetList.Remove(component);
            }
            else
            {

                // Only a fully installed set is offered for uninstall; partly installed and not
                // installed sets are marked for install.
                if (component.InstallationStatus == InstallationStatus.Installed)
                {
                    component.IsUnInstall = true;
                }
                else
                {
                    component.IsInstall = true;
                }
                SelectedSetList.Add(component);
            }
            // Recomputing pushes the new selection into the component service, so the component
            // flags checked next are up to date.
            UpdateRequiredInstallSpace();
            // Next is enabled only when some component of the product ends up marked for install
            // or uninstall after the recompute.
            if (_productHanlder.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel].Components.Any(c => (c.IsInstall || c.IsUninstall)))
            {
                EnableNextBtn = true;
            }
            else
            {
                EnableNextBtn = false;
            }
        }

        /// <summary>
        /// Switches to Customize page without repeating cleanup and activation procedures.
        /// </summary>
        private void Customize(object commandParameter)
        {
            // Next stays enabled because the customization page takes over the selection.
            EnableNextBtn = true;
            Task.Factory.StartNew(
                delegate
                {
                    // The notification is sent with a callback that does nothing, and then the
                    // page switches to the customization view model.
                    MessengerInstance.Send(new NotificationMessageAction("Customization", () => { return; }));
                    StateService.State = SimpleIoc.Default.GetInstance<CustomizationViewModel>();
                });
        }
    }
}
