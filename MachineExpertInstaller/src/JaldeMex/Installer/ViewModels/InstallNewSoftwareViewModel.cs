/*
 * Runs the page where the user picks an install source, a product and a version. UserControlLoaded
 * fills SourceList, selects its first entry and loads products through UpdateSelectedSource, and
 * then subscribes InstallNewSoftwareViewModel_PropertyChanged so that later selections cascade. A
 * new source clears and reloads both lists, a new product reloads the versions, and a new version
 * is checked against installed products before its service is created. NavigateNext runs a chain
 * of checks on a background task, then asks about an up- or downgrade or moves on to language
 * selection. The code paths here that switch state detach the handler first.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using JaldeMex.Installer.Engine;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Engine.SourceHandler;
using JaldeMex.Installer.Helper;
using JaldeMex.Installer.ViewModels;
using JaldeMex.Installer.Translations;
using JaldeMex.Installer.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JaldeMex.Installer.Logging;

namespace JaldeMex.Installer.ViewModels
{
    public class InstallNewSoftwareViewModel : StateViewModel
    {
        /// <summary>
        /// The engine facade used for this page's server checks, product and version lookups,
        /// service creation and product-list refreshes.
        /// </summary>
        private readonly Engine.Facade.Facade _facade;

        private ObservableCollection<Source> _sourceList;
        private ObservableCollection<ProductInfoDto> _productList;
        private ObservableCollection<VersionInfoDto> _versionList;

        private Source _selectedSource;
        private ProductInfoDto _selectedProduct;
        private VersionInfoDto _selectedVersion;

        private bool _isBusy;
        private bool _isDifferentBuildInstalled;
        private bool _isReleaseNotesVisible;
        private bool _isInstalledVersionSelected;
        /// <summary>
        /// The installed product whose Version matched the selected version.
        /// SelectedVersionPropertyChanged sets it, and SwitchToCustomizePage reads it.
        /// </summary>
        private VersionInfoDto _installedProductInfo;

        private RelayCommand _openReleaseNotes;
        private bool _showOfflineMediumSelectedPath;
        private string _offlineMediumSourcePath;

        public InstallNewSoftwareViewModel(Engine.Facade.Facade facade)
        {
            _facade = facade;
        }

        public ObservableCollection<Source> SourceList
        {
            get => _sourceList;
            set
            {
                _sourceList = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<ProductInfoDto> ProductList
        {
            get => _productList;
            set
            {
                _productList = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<VersionInfoDto> VersionList
        {
            get => _versionList;
            set
            {
                _versionList = value;
                RaisePropertyChanged();
            }
        }

        public Source SelectedSource
        {
            get => _selectedSource;
            set
            {
                // A null value, a source with a null Name or the same instance is ignored, so no
                // PropertyChanged is raised and the source-change cascade does not start.
                if (value?.Name == null || _selectedSource == value)
                {
                    return;
                }
                _selectedSource = value;
                RaisePropertyChanged();
            }
        }

        public ProductInfoDto SelectedProduct
        {
            get => _selectedProduct;
            set
            {
                // Null, a null Id or the same instance is ignored. ClearProductList's assignment
                // of null therefore leaves the field unchanged and raises nothing.
                if (value?.Id == null || _selectedProduct == value)
                {
                    return;
                }
                _selectedProduct = value;
                RaisePropertyChanged();
            }
        }

        public VersionInfoDto SelectedVersion
        {
            get => _selectedVersion;
            set
            {
                // As with SelectedProduct, null, a null Id or the same instance changes nothing,
                // so the installed-version check does not run.
                if (value?.Id == null || _selectedVersion == value)
                {
                    return;
                }

                _selectedVersion = value;
                RaisePropertyChanged();
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value)
                {
                    return;
                }
                _isBusy = value;
                RaisePropertyChanged();
            }
        }

        public bool IsDifferentBuildInstalled
        {
            get => _isDifferentBuildInstalled;
            set
            {
                if (_isDifferentBuildInstalled == value)
                {
                    return;
                }

                _isDifferentBuildInstalled = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Set true on load only when the server answered at that moment.
        /// </summary>
        public bool IsReleaseNotesVisible
        {
            get => _isReleaseNotesVisible;
            set
            {
                _isReleaseNotesVisible = value;
                RaisePropertyChanged();
            }
        }

        public bool IsInstalledVersionSelected
        {
            get => _isInstalledVersionSelected;
            set
            {
                _isInstalledVersionSelected = value;
                RaisePropertyChanged();
            }
        }

        public VersionInfoDto InstalledProductInfo
        {
            get => _installedProductInfo;
            set
            {
                // Null is ignored, so the last matched product stays here until another installed
                // product matches.
                if (value == null || _installedProductInfo == value)
                {
                    return;
                }

                _installedProductInfo = value;
                RaisePropertyChanged();
            }
        }

        public RelayCommand OpenReleaseNotes
        {
            // The command is created on first read, and a set replaces it.
            get => _openReleaseNotes ?? (_openReleaseNotes = new RelayCommand(ReleaseNotes));
            set => _openReleaseNotes = value;
        }
        public bool ShowOfflineMediumSelectedPath
        {
            get => _showOfflineMediumSelectedPath;
            set
            {
                _showOfflineMediumSelectedPath = value;
                RaisePropertyChanged();
            }
        }
        public string OfflineMediumSourcePath
        {
            get => _offlineMediumSourcePath;
            set
            {
                if (_offlineMediumSourcePath == value)
                {
                    return;
                }

                _offlineMediumSourcePath = value;
                RaisePropertyChanged();
            }
        }

        private RelayCommand _selectPath;

        /// <summary>
        /// Bound to the browse action, which selects an offline source and so reaches the file
        /// dialog through the source-change cascade.
        /// </summary>
        public RelayCommand SelectLocalSourcePath
        {
            get => _selectPath ?? (_selectPath = new RelayCommand(ChangeInstallationPath));
            set => _selectPath = value;
        }

        private RelayCommand _customization;

        public RelayCommand CustomizePage
        {
            get => _customization ?? (_customization = new RelayCommand(SwitchToCustomizePage));
            set => _customization = value;
        }

        private RelayCommand _viewLoaded;

        public RelayCommand ViewLoaded
        {
            get => _viewLoaded ?? (_viewLoaded = new RelayCommand(UserControlLoaded));
            set => _viewLoaded = value;
        }

        public void UserControlLoaded()
        {
            // The install page shows the shared navigation view that the landing page hides.
            ShowNavigationView = true;
            IsReleaseNotesVisible = false;

            if (_facade.GetServerResponse())
            {
                IsReleaseNotesVisible = true;
            }

            // If the facade returns no sources, First throws, and this method has no try around
            // it.
            SourceList = new ObservableCollection<Source>(_facade.GetSourceListTypeSource());
            SelectedSource = SourceList.First();
            UpdateSelectedSource();

            // The handler is subscribed only after the first source is set, so that setter's
            // notification does not reach it; UpdateSelectedSource was already called directly for
            // that source.
            PropertyChanged += InstallNewSoftwareViewModel_PropertyChanged;
        }

        /// <summary>
        /// Dispatches on the property name. The parameterless RaisePropertyChanged calls use the
        /// caller's member name, so the names match these literals.
        /// </summary>
        private void InstallNewSoftwareViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("SelectedSource"))
            {
                SelectedSourcePropertyChanged();
            }

            if (e.PropertyName.Equals("SelectedProduct"))
            {
                SelectedProductPropertyChanged();
            }

            if (e.PropertyName.Equals("SelectedVersion"))
            {
                SelectedVersionPropertyChanged();
            }
        }

        private void SelectedSourcePropertyChanged()
        {
            // Both lists are emptied before the reload so that products and versions of the old
            // source do not stay visible while the new source loads.
            ClearProductList();
            ClearVersionList();
            UpdateSelectedSource();
        }

        private void SelectedProductPropertyChanged()
        {
            // Builds a fresh version list for the product and selects its first entry, which
            // raises SelectedVersion and runs the installed-version check. First throws if the
            // product has no versions.
            VersionList = new ObservableCollection<VersionInfoDto>(_facade.GetAvailableVersions(SelectedProduct.Id));
            SelectedVersion = VersionList.First();
        }

        /// <summary>
        /// Resets both flags and enables Next, then looks for an installed product with the same Id
        /// and the same Version. Equal builds mean this exact version is installed, so Next is
        /// disabled. Different builds set IsDifferentBuildInstalled. For example, installed 2.1
        /// build 3.4 against selected 2.1 build 3.5 sets IsDifferentBuildInstalled, and build 3.4
        /// against 3.4 sets IsInstalledVersionSelected. A string that System.Version cannot parse
        /// throws here.
        /// </summary>
        private async void SelectedVersionPropertyChanged()
        {
            IsDifferentBuildInstalled = false;
            IsInstalledVersionSelected = false;

            EnableNextBtn = true;
            foreach (var product in _facade.GetInstalledVersions())
            {
                if (product.IsInstalled)
                {
                    if (product.Id == SelectedProduct.Id && SelectedVersion != null && new Version(product.Version) == new Version(SelectedVersion.Version))
                    {
                        // The comparison uses System.Version, so parts compare numerically: build
                        // "1.10" differs from "1.9" and is greater.
                        if (new Version(product.Build) != new Version(SelectedVersion.Build))
                        {
                            IsDifferentBuildInstalled = true;
                            IsInstalledVersionSelected = false;
                            InstalledProductInfo = product;
                            break;
                        }
                        else if (new Version(product.Build) == new Version(SelectedVersion.Build))
                        {
                            IsDifferentBuildInstalled = false;
                            IsInstalledVersionSelected = true;
                            InstalledProductInfo = product;
                            EnableNextBtn = false;
                            break;
                        }
                    }
                }
            }
            // IsBusy covers creating the service for the version's Label and Id on a background
            // task.
            IsBusy = true;
            var processFinished = false;
            await Task.Factory.StartNew(() =>
            {
                // No service is created unless a source, a product and a version are all selected.
                if (SelectedSource == null || SelectedProduct == null || SelectedVersion == null)
                {
                    return;
                }

                try
                {
                    _facade.CreateService(SelectedVersion.Label, SelectedVersion.Id);
                }
                catch (SignatureOrChecksumException dataException)
                {
                    // A signature or checksum failure leaves Next disabled and shows the
                    // exception's own message.
                    EnableNextBtn = false;
                    PopUp.Error(dataException.Message, MessageBoxOption.Ok);
                }
                finally
                {
                    processFinished = true;
                }
            });

            // Waits in 100 ms steps, at most 1000 steps or about 100 seconds, for the flag that
            // the finally block sets, and then clears IsBusy.
            for (var i = 0; i < 1000; i++)
            {
                Thread.Sleep(100);
                if (processFinished)
                    break;
            }

            IsBusy = false;
        }

        public void ClearProductList()
        {
            // The null-conditional operator is needed because ProductList stays null until
            // UpdateSelectedSource first loads products.
            ProductList?.Clear();
            SelectedProduct = null;
        }

        private void ClearVersionList()
        {
            VersionList?.Clear();
            SelectedVersion = null;
        }

        /// <summary>
        /// Resolves the folder to read products from according to the source mode and lets the
        /// facade refresh its product list there on a background task. It then rebuilds ProductList
        /// and VersionList and selects the first entry of each. The three locals are written inside
        /// the task and read after the await to pass results back. Any exception, including First
        /// on an empty list, is logged and only resets the busy state and the wait label.
        /// </summary>
        public async void UpdateSelectedSource()
        {
            try
            {
                IsBusy = true;
                // The label depends on whether the server answered right now. Each exit path below
                // clears it again.
                WaitLabelStatus = _facade.GetServerResponse() ? SharedStrings.UpdatingProductList : SharedStrings.TryToConnectCloudServer;
                EnableNextBtn = false;
                var sourcePath = string.Empty;
                var updateProductAndVersion = true;
                var showSelectedPath = false;

                await Task.Factory.StartNew(() =>
                {
                    string localRepositoryPath;
                    if (SelectedSource.SourceModeType.Equals(SourceMode.Online))
                    {
                        try
                        {
                            // Online mode polls the server up to 80 times about a second apart. On
                            // failure, Retry polls up to 600 more times, while Cancel or a second
                            // failure stops without loading products.
                            if (!IsDownloadServerAvailable(80))
                            {
                                var response = PopUp.Warning(InstallProductStrings.DownloadServerNotReachableMessage,
                                    MessageBoxOption.RetryCancel);
                                if (response == MessageBoxResult.Retry)
                                {
                                    if (!IsDownloadServerAvailable(600))
                                    {
                                        updateProductAndVersion = false;
                                        return;
                                    }
                                }
                                else
                                {
                                    updateProductAndVersion = false;
                                    return;
                                }
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            updateProductAndVersion = false;
                            return;
                        }


                        // Online products are read from the facade's default local path, not from
                        // the server address.
                        localRepositoryPath = _facade.GetDefaultPath().LocalPath;
                    }
                    else if (SelectedSource.SourceModeType.Equals(SourceMode.Cloud))
                    {
                        // For a cloud source, the source's Name itself is passed as the repository
                        // path.
                        localRepositoryPath = SelectedSource.Name;
                    }
                    else
                    {
                        // Every other mode is handled as offline. The folder holding the chosen
                        // ProductList.sepl becomes both the repository path and the displayed
                        // path, and an empty result means the dialog was cancelled.
                        localRepositoryPath = GetAndVerifyOfflineSourcePath();
                        showSelectedPath = true;
                        sourcePath = localRepositoryPath;

                        if (string.IsNullOrEmpty(localRepositoryPath))
                        {
                            updateProductAndVersion = false;
                            return;
                        }
                    }

                    _facade.UpdateProductList(localRepositoryPath);
                });

                // These are set even when loading stopped, so a cancelled dialog shows the path
                // area with an empty path.
                ShowOfflineMediumSelectedPath = showSelectedPath;
                OfflineMediumSourcePath = sourcePath;

                // The lists are left as they are, which after a source change means empty, and
                // Next stays disabled.
                if (!updateProductAndVersion)
                {
                    WaitLabelStatus = string.Empty;
                    IsBusy = false;
                    return;
                }

                ProductList = new ObservableCollection<ProductInfoDto>(_facade.GetAvailableProducts());
                SelectedProduct = ProductList.First();
                VersionList = new ObservableCollection<VersionInfoDto>(_facade.GetAvailableVersions(SelectedProduct.Id));

                // Next is enabled before SelectedVersion is assigned, so when that assignment
                // raises the handler, the installed-version check has the last word on Next.
                EnableNextBtn = true;
                SelectedVersion = VersionList.First();
                WaitLabelStatus = string.Empty;
                IsBusy = false;
            }
            catch (Exception e)
            {
                // The message and stack trace go to the update log, and the page is left idle with
                // whatever lists it holds.
                JaldeMex.Installer.Logging.UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                WaitLabelStatus = string.Empty;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Used for a version that is already installed. It reloads the product list from the
        /// installer's ProgramData folder combined with the installed product's Label, switches to
        /// custom installation, creates that product's service and opens the modify page. It relies
        /// on InstalledProductInfo having been set by a version match. A signature failure shows an
        /// error, but the page switch still happens.
        /// </summary>
        private void SwitchToCustomizePage()
        {
            _facade.UpdateProductList(Path.Combine("C:\\ProgramData\\JaldeMex\\WebInstaller\\",
                InstalledProductInfo.Label));
            _facade.SetCustomInstallationType();
            try
            {
                _facade.CreateService(InstalledProductInfo.Label, InstalledProductInfo.Id);
            }
            catch (SignatureOrChecksumException)
            {
                EnableNextBtn = false;
                PopUp.Error("Signature of product specification files not correct. Please contact support", MessageBoxOption.Ok);
            }

            // Detached before the state switch so that selection changes made while this page is
            // inactive do not run its cascade.
            PropertyChanged -= InstallNewSoftwareViewModel_PropertyChanged;

            StateService.State = SimpleIoc.Default.GetInstance<ModifyInstalledSoftwareViewModel>();
        }

        private void ChangeInstallationPath()
        {
            // The new offline Source goes through the source-change cascade, whose offline branch
            // asks the user for a ProductList.sepl file.
            SelectedSource = new Source(InstallProductStrings.BrowseFromLocalOrNetworkFolder, SourceMode.Offline);
        }

        private void ReleaseNotes()
        {
            // The path is opened through the shell only when it is an existing directory;
            // otherwise nothing happens.
            var path = _facade.GetReleaseNotesPath();
            if (Directory.Exists(path))
            {
                var process = new Process { StartInfo = { FileName = path, UseShellExecute = true } };
                process.Start();
            }
        }

        private string GetAndVerifyOfflineSourcePath()
        {
            var localRepositoryPath = string.Empty;
            // The dialog runs on the UI dispatcher because this is called from
            // UpdateSelectedSource's background task, and Invoke blocks until the dialog closes.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var openFileDialog = new System.Windows.Forms.OpenFileDialog { DefaultExt = ".sepl", Filter = "Sepl files|ProductList.sepl" };
                var result = openFileDialog.ShowDialog();
                // Only a confirmed file that exists yields a path. Cancel leaves the empty string.
                if (result.Equals(System.Windows.Forms.DialogResult.OK) && File.Exists(openFileDialog.FileName))
                {
                    localRepositoryPath = Directory.GetParent(openFileDialog.FileName).ToString();
                }
            });

            return localRepositoryPath;
        }

        /// <summary>
        /// Polls GetServerResponse up to numberOfSeconds times and sleeps one second after each
        /// miss, so 80 means about 80 seconds plus response time. It returns true on the first
        /// answer. If the selected source is no longer Online, it throws InvalidOperationException,
        /// both in the loop and after it. With 0 it polls nothing and returns false while the
        /// source is still Online.
        /// </summary>
        public bool IsDownloadServerAvailable(int numberOfSeconds = 120)
        {
            var isServerAvailable = false;
            for (var i = 0; i < numberOfSeconds; i++)
            {
                if (_facade.GetServerResponse())
                {
                    isServerAvailable = true;
                    break;
                }
                if (SelectedSource.SourceModeType.Equals(SourceMode.Online))
                {
                    Thread.Sleep(1000);
                    continue;
                }
                throw new InvalidOperationException("SourceMode is not Online anymore. It is changed in the meantime so ping to the download server is aborted");
            }

            if (SelectedSource.SourceModeType.Equals(SourceMode.Online))
            {
                return isServerAvailable;
            }
            throw new InvalidOperationException("SourceMode is not Online anymore. It is changed in the meantime so ping to the download server is aborted");

        }

        /// <summary>
        /// Each check on the background task stops the step with its own message and clears IsBusy.
        /// The order is service creation, minimum requirement, architecture, offline completeness,
        /// server reachability and up/downgrade, and only when all pass is the product info stored
        /// and the language page shown.
        /// </summary>
        protected override void NavigateNext()
        {

            if (SelectedSource == null || SelectedProduct == null || SelectedVersion == null)
            {
                return;
            }

            IsBusy = true;
            EnableNextBtn = false;
            Task.Factory.StartNew(() =>
                                      {
                                          try
                                          {
                                              _facade.CreateService(SelectedVersion.Label, SelectedVersion.Id);
                                          }
                                          catch (SignatureOrChecksumException)
                                          {
                                              // Unlike the other failures, a signature failure
                                              // leaves Next disabled.
                                              EnableNextBtn = false;
                                              PopUp.Error("Signature of product specification files not correct. Please contact support", MessageBoxOption.Ok);
                                              IsBusy = false;
                                              return;
                                          }

                                          // Each check shows its own message. The ||
                                          // short-circuits, so the architecture is not checked
                                          // when the minimum requirement fails.
                                          if (!IsMinRequirementFullFilled() || !IsComputerArchitectureSuitable())
                                          {
                                              IsBusy = false;
                                              EnableNextBtn = true;
                                              return;
                                          }

                                          // For offline media, the folder the user selected must
                                          // contain every component of the version's product
                                          // specification.
                                          if (SelectedSource.SourceModeType == SourceMode.Offline && !Engine.Utility.IsDestinationPathContainsAllComponents(SelectedVersion.ProductSpecification, _facade.GetLocalRepositoryPath().LocalPath, SelectedProduct.Id))
                                          {
                                              PopUp.Error(InstallProductStrings.WarningMessageForOfflineMedium, Engine.Component.MessageBoxOption.Ok);
                                              IsBusy = false;
                                              EnableNextBtn = true;
                                              return;
                                          }

                                          if (SelectedSource.SourceModeType == SourceMode.Online && !_facade.GetServerResponse())
                                          {
                                              PopUp.Error("Download server is not reachable. Please check your internet connection or select another source." , MessageBoxOption.Ok);
                                              IsBusy = false;
                                              EnableNextBtn = true;
                                              return;
                                          }

                                          // True means an installed product matched by version;
                                          // the user has either answered the up/downgrade prompt
                                          // or hit the same-build case, and a Yes has already
                                          // moved on to the next page.
                                          if (ExecuteUpOrDowngrade())
                                          {
                                              IsBusy = false;
                                              EnableNextBtn = true;
                                              return;
                                          }

                                          // Stores the chosen version's Label before switching to
                                          // language selection.
                                          _facade.InsertProductInfoIntoDb(SelectedVersion.Label);
                                          PropertyChanged -= InstallNewSoftwareViewModel_PropertyChanged;
                                          StateService.State = SimpleIoc.Default.GetInstance<SelectLanguageViewModel>();
                                      });
        }

        /// <summary>
        /// Looks for the first installed product with the same Id and Version. An equal build
        /// returns true without asking, which keeps the user on this page. Otherwise, installed
        /// build 4.2 against selected 4.3 asks about an upgrade and 4.5 against 4.3 about a
        /// downgrade, and both answers return true. False means no installed product matched, so
        /// NavigateNext goes on with a fresh install.
        /// </summary>
        private bool ExecuteUpOrDowngrade()
        {
            foreach (var product in _facade.GetInstalledVersions())
            {
                if (!product.IsInstalled || product.Id != SelectedProduct.Id ||
                    new Version(product.Version) != new Version(SelectedVersion.Version))
                {
                    continue;
                }

                if (new Version(product.Build) == new Version(SelectedVersion.Build))
                {

                    return true;
                }

                string message;
                // Equal builds already returned above, so <= acts as < here.
                if (new Version(product.Build) <= new Version(SelectedVersion.Build))
                {
                    message = $"{InstallProductStrings.WouldYouLikeToUpgradeTheInstalledProduct} ({product.Name + " " + product.VersionBuild}) ?";
                }
                else
                {
                    message = $"{InstallProductStrings.WouldYouLikeToDowngradeTheInstalledProduct} ({product.Name + " " + product.VersionBuild}) ?";
                }

                if (PopUp.Warning(message, MessageBoxOption.YesNo) == MessageBoxResult.Yes)
                {
                    // A Yes records the choice, detaches the handler and moves on to language
                    // selection.
                    PropertyChanged -= InstallNewSoftwareViewModel_PropertyChanged;
                    _facade.InsertProductInfoIntoDb(SelectedVersion.Label);
                    StateService.State = SimpleIoc.Default.GetInstance<SelectLanguageViewModel>();
                }
                return true;
            }

            return false;
        }

        public bool IsMinRequirementFullFilled()
        {
            // The facade checks the version's minimum required installed version. On failure an
            // error is shown and Next is re-enabled.
            if (_facade.IsProductMinRequirementFullFilled(SelectedVersion.MeiMinimumInstalledVersion))
            {
                return true;
            }

            PopUp.Error(InstallProductStrings.MEINotSupportedError, MessageBoxOption.Ok);
            EnableNextBtn = true;
            return false;
        }

        private bool IsComputerArchitectureSuitable()
        {
            // An already installed version skips the architecture check. Unsuitable hardware asks
            // the user, and Yes continues anyway.
            if (SelectedVersion.IsInstalled)
            {
                return true;
            }

            if (_facade.IsComputerArchitectureSuitable())
            {
                return true;
            }

            bool result;
            var response = PopUp.Warning(InstallProductStrings.ComputerArchitectureNotSuitableWarning,
                MessageBoxOption.YesNo);

            if (response == MessageBoxResult.Yes)
            {
                result = true;
            }
            else
            {
                result = false;
            }

            EnableNextBtn = true;
            return result;
        }

        /// <summary>
        /// Drops the SimpleIoc registration and detaches the handler in case no page switch did so.
        /// </summary>
        public override void Cleanup()
        {
            SimpleIoc.Default.Unregister<InstallNewSoftwareViewModel>();
            PropertyChanged -= InstallNewSoftwareViewModel_PropertyChanged;
        }
    }
}
