/*
 * Drives the page that downloads a chosen product version into a local folder for later offline
 * installation. The constructor sets a default destination, subscribes to the offline service's
 * confirmation event and to its own PropertyChanged, then loads the product list on a background
 * task that ends by assigning SelectedSource. From there, each property change cascades through
 * one handler. A new source fills ProductList and picks the first product, a new product rebuilds
 * VersionList and picks the first version, and a new version asks the offline service for the
 * required space and rescans the destination. NavigateNext starts the download unless the chosen
 * version is already present in that folder.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Threading;
using Logging;
using JaldeMex.Installer.Engine;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.OfflineMedium;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Engine.SourceHandler;
using JaldeMex.Utilities;
using SoMachineWebInstaller.Helper;
using Source = JaldeMex.Installer.Engine.SourceHandler.Source;
using MessageBoxResult = JaldeMex.Installer.Engine.Component.MessageBoxResult;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using WindowsPopup = SoMachineWebInstaller.WindowPopUp.WindowPoPUpService;

namespace SoMachineWebInstaller.ViewModels
{
    public class CreateOfflineMediumViewModel : StateViewModel
    {
        private Source _selectedSource;
        private RelayCommand _selectPath;
        private string _selectedDestinationPath;
        private string _url;
        private bool _isPathSelected;
        private bool _isBusy;
        private readonly IProductService _productService;
        private IProduct _selectedProduct;
        private IVersion _selectedVersion;
        private bool _isProductListEnabled;
        private bool _isVersionListEnabled;
        private bool _isDestinationFolderSelectionEnabled;
        /// <summary>
        /// Backing field for SelectedSecosRequiredSpace, filled from GetComponentsRequiredSpace
        /// each time VersionPropertyChanged runs.
        /// </summary>
        private double _selectedValviliaRequiredSpace;

        public RelayCommand SelectLocalStoragePath
        {
            // Built on first read. The async lambda becomes an async void action, so Execute
            // returns at the first await inside SelectPath.
            get { return _selectPath ?? (_selectPath = new RelayCommand(async () => { await SelectPath(); })); }
            set { _selectPath = value; }
        }

        public Source SelectedSource
        {
            get => _selectedSource;
            set
            {
                // Assigning the instance already held raises nothing, so SourcePropertyChanged
                // does not rerun for it. UpdateService assigns a freshly built Source each time it
                // runs.
                if (_selectedSource == value)
                    return;
                _selectedSource = value;
                RaisePropertyChanged("SelectedSource");
            }
        }

        public ObservableCollection<Source> SourceList { get; set; }

        private ObservableCollection<IProduct> _productList;

        public ObservableCollection<IProduct> ProductList
        {
            get => _productList;
            set
            {
                _productList = value;
                RaisePropertyChanged("ProductList");
            }
        }

        private ObservableCollection<IVersion> _versionList;

        public ObservableCollection<IVersion> VersionList
        {
            get => _versionList;
            set
            {
                _versionList = value;
                RaisePropertyChanged("VersionList");
            }
        }

        private readonly IDownloadService _downloadManagerService;
        private readonly OfflineMediumService _offlineMediumService;

        public IProduct SelectedProduct
        {
            get { return _selectedProduct; }
            set
            {
                // Null values, or values whose Id is null, are dropped without notice and the
                // previous product stays selected. Only a real change raises the event that
                // rebuilds VersionList.
                if (value == null || value.Id == null || _selectedProduct == value) return;
                _selectedProduct = value;
                RaisePropertyChanged("SelectedProduct");
            }
        }

        public IVersion SelectedVersion
        {
            get { return _selectedVersion; }
            set
            {
                // The same filter as SelectedProduct applies here. A real change reaches
                // VersionPropertyChanged through the PropertyChanged handler.
                if (value == null || value.Id == null || _selectedVersion == value) return;
                _selectedVersion = value;
                RaisePropertyChanged("SelectedVersion");
            }
        }

        public string SelectedDestinationPath
        {
            get => _selectedDestinationPath;
            set
            {
                _selectedDestinationPath = value;
                RaisePropertyChanged("SelectedDestinationPath");
            }
        }

        public string Url
        {
            get => _url;
            set
            {
                _url = value;
                RaisePropertyChanged("Url");
            }
        }

        public bool IsPathSelected
        {
            get => _isPathSelected;
            set
            {
                _isPathSelected = value;
                RaisePropertyChanged("IsPathSelected");
            }
        }

        public bool IsProductListEnabled
        {
            get => _isProductListEnabled;
            set
            {
                _isProductListEnabled = value;
                RaisePropertyChanged("IsProductListEnabled");
            }
        }

        public bool IsVersionListEnabled
        {
            get => _isVersionListEnabled;
            set
            {
                _isVersionListEnabled = value;
                RaisePropertyChanged("IsVersionListEnabled");
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        public bool IsDestinationFolderSelectionEnabled
        {
            get => _isDestinationFolderSelectionEnabled;
            set
            {
                _isDestinationFolderSelectionEnabled = value;
                RaisePropertyChanged("IsDestinationFolderSelectionEnabled");
            }
        }

        public double SelectedSecosRequiredSpace
        {
            get { return _selectedValviliaRequiredSpace; }
            set
            {
                _selectedValviliaRequiredSpace = value;
                RaisePropertyChanged("SelectedSecosRequiredSpace");
            }
        }

        /// <summary>
        /// Runs on a thread-pool task so the constructor returns at once. It first creates and uses
        /// the OfflineMedium folder under the PUBLIC documents path. A DirectoryNotFoundException
        /// from either that step or UpdateService itself sends it to the ALLUSERSPROFILE path
        /// instead. Any other exception is only logged.
        /// </summary>
        private void UserControlLoaded()
        {
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    var destinationPath = Path.Combine(Environment.ExpandEnvironmentVariables("%PUBLIC%"),
                        @"Documents\Zallanex Electric\SoMachine\OfflineMedium");
                    Directory.CreateDirectory(destinationPath);
                    await UpdateService(destinationPath);
                }
                catch (DirectoryNotFoundException nfe)
                {
                    UpdateLog.Error(nfe.ToString());
                    // The fallback folder is not created here; it is handed straight to
                    // UpdateService.
                    var destinationPath = Path.Combine(Environment.ExpandEnvironmentVariables("%ALLUSERSPROFILE%"),
                        @"Documents\Zallanex Electric\SoMachine\OfflineMedium");
                    await UpdateService(destinationPath);
                }
                catch (Exception exception)
                {
                    UpdateLog.Error(exception.ToString());
                }
            });
        }

        /// <summary>
        /// Refreshes the product service's list from the given repository path, then assigns an
        /// Online source. The change event for that source is what fills ProductList.
        /// </summary>
        private async Task UpdateService(string localRepositoryPath)
        {
            await Task.Factory.StartNew(() =>
            {
                _productService.UpdateProductList(localRepositoryPath);
                SelectedSource = new Source("Online", SourceMode.Online);
            });
        }

        /// <summary>
        /// The PropertyChanged subscription comes before UserControlLoaded, so the handler is
        /// already attached when the background load assigns SelectedSource. The properties set
        /// earlier in the constructor are not among the three names the handler acts on.
        /// </summary>
        public CreateOfflineMediumViewModel(IProductService productService, IProductHandler productHandler, IDownloadService downloadManagerService, OfflineMediumService offlineMediumService)
        {
            productHandler.InstallationType = InstallationType.AllWithoutUserData;
            _downloadManagerService = downloadManagerService;
            ShowNavigationView = true;
            IsBusy = true;
            NextBtnContent = Translations.CreateOfflineMediumStrings.DownloadFullInstallation;
            EnableNextBtn = false;
            IsPathSelected = true;
            IsProductListEnabled = false;
            IsVersionListEnabled = false;
            _productService = productService;
            SourceList = new ObservableCollection<Source>();
            ProductList = new ObservableCollection<IProduct>();
            VersionList = new ObservableCollection<IVersion>();
            _offlineMediumService = offlineMediumService;
            _offlineMediumService.PendingComponentStartDownloadConfirmationEvent += OfflineMediumService_PendingComponentStartDownloadConfirmationEvent;
            // Takes the parent of the Documents folder and appends Downloads\OfflineMedium. For
            // example, C:\Users\a\Documents gives C:\Users\a\Downloads\OfflineMedium, which is
            // created if missing.
            SelectedDestinationPath = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            SelectedDestinationPath = Path.Combine(SelectedDestinationPath, "Downloads", "OfflineMedium");
            if (!Directory.Exists(SelectedDestinationPath))
            {
                Directory.CreateDirectory(SelectedDestinationPath);
            }
            // Url holds the translated change-folder caption, not an address; SelectPath sets the
            // same text again.
            Url = Translations.CreateOfflineMediumStrings.ChangeDestinationFolder;
            PropertyChanged += InstallProductsViewModel_PropertyChanged;
            UserControlLoaded();
        }

        /// <summary>
        /// Raised by the offline service when the destination already holds earlier downloads.
        /// Dispatcher.Invoke blocks the raising thread until the modal dialog closes, so
        /// PendingActionResponse is set before this handler returns; only a Yes result gives true.
        /// </summary>
        private void OfflineMediumService_PendingComponentStartDownloadConfirmationEvent(object sender, PendingComponentsConfirmationEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var restMessage = Translations.CreateOfflineMediumStrings.SelectedFolderContainsFilesDownloadedEarlier;
                var popupWindowViewModel = SimpleIoc.Default.GetInstance<PopupWindowViewModel>();
                var messageViewModel = SimpleIoc.Default.GetInstance<MessageViewModel>();
                messageViewModel.Message = restMessage;
                popupWindowViewModel.UpdateState(messageViewModel);
                popupWindowViewModel.UpdateView(MessageBoxOption.YesNo);
                popupWindowViewModel.OkBtnName = Translations.SharedStrings.Continue;
                popupWindowViewModel.CancelBtnName = Translations.SharedStrings.CancelButtonText;
                popupWindowViewModel.DialogTitle = Translations.SharedStrings.Warning;
                var result = WindowsPopup.Service.OpenDialog(popupWindowViewModel);
                e.PendingActionResponse = result == MessageBoxResult.Yes ? true : false;
            });
        }

        /// <summary>
        /// Each notification is handled on a new task, so the setter that raised it returns at once
        /// and the cascades run off the UI thread. Only SelectedSource, SelectedProduct and
        /// SelectedVersion are acted on. A version change is ignored when the version has no Name
        /// or the product has no Id.
        /// </summary>
        private void InstallProductsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Task.Factory.StartNew(async () =>
            {
                if (e.PropertyName.Equals("SelectedSource"))
                {
                    SourcePropertyChanged();
                }

                if (e.PropertyName.Equals("SelectedProduct"))
                {
                    ProductPropertyChanged();
                }

                if (e.PropertyName.Equals("SelectedVersion"))
                {
                    if (SelectedVersion == null || SelectedProduct?.Id == null || SelectedVersion?.Name == null) return;
                    await VersionPropertyChanged();
                }
            });
        }

        /// <summary>
        /// Rebuilds the product service for the chosen product and version, then reads the space
        /// the components need at the destination and lets the offline service rescan that folder.
        /// Next is held off and IsBusy set while this runs, and both are released at the end.
        /// </summary>
        private async Task VersionPropertyChanged()
        {
            EnableNextBtn = false;
            IsBusy = true;
            StateService.MainWindowTitle = Translations.SharedStrings.SoMachineTitle;
            _productService.CreateService(SelectedProduct, SelectedVersion);
            SelectedSecosRequiredSpace = _offlineMediumService.GetComponentsRequiredSpace(SelectedDestinationPath);
            EnableNextBtn = SelectedDestinationPath != null;

            if (SelectedDestinationPath != null)
            {
                await _offlineMediumService.UpdateDestinationPath(SelectedDestinationPath);
            }

            EnableNextBtn = true;
            IsBusy = false;
        }

        private void SourcePropertyChanged()
        {
            // With no server response, the product list and selection are left as they are.
            if (!_downloadManagerService.GetServerResponse())
            {
                return;
            }

            // ProductList is bound in the UI, so it is cleared and replaced on the dispatcher
            // thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ProductList.Clear();
                ProductList = new ObservableCollection<IProduct>(_productService.AvailableProducts);
                if (ProductList.Count > 0)
                {
                    if (_downloadManagerService.GetServerResponse())
                    {
                        // DisableProductData(true) enables both lists and clears IsBusy.
                        DisableProductData(true);
                    }

                    // Picking the first product raises SelectedProduct, which rebuilds
                    // VersionList. With no products, a bare SapProduct is assigned instead, and
                    // the setter ignores it if its Id is null.
                    SelectedProduct = ProductList.First();
                }
                else
                {
                    SelectedProduct = new SapProduct();
                }
            });
        }

        private void ProductPropertyChanged()
        {
            UpdateVersionList();
        }

        /// <summary>
        /// Any dialog result other than OK keeps the previous folder. Otherwise the new folder is
        /// stored, and VersionList is rebuilt so IsInstalled is tested against it. The offline
        /// service then rescans the folder. UpdateVersionList is not awaited, so the rescan can
        /// overlap the rebuild.
        /// </summary>
        private async Task SelectPath()
        {
            var folderBrowserDialog = new FolderBrowserDialog();
            var result = folderBrowserDialog.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK) return;
            EnableNextBtn = true;
            Url = Translations.CreateOfflineMediumStrings.ChangeDestinationFolder;
            IsPathSelected = true;
            SelectedDestinationPath = folderBrowserDialog.SelectedPath;
            UpdateVersionList();
            await CheckIfSelectedVersionIsAlreadyDownloaded();
        }

        /// <summary>
        /// Blocks Next and shows busy while the offline service re-reads the destination, then
        /// releases both.
        /// </summary>
        private async Task CheckIfSelectedVersionIsAlreadyDownloaded()
        {
            EnableNextBtn = false;
            IsBusy = true;
            await _offlineMediumService.UpdateDestinationPath(SelectedDestinationPath);
            EnableNextBtn = true;
            IsBusy = false;
        }

        /// <summary>
        /// Runs on a background task but does all its work through Dispatcher.Invoke, because
        /// VersionList is bound in the UI. Each version becomes a SapVersion whose Id is the
        /// trimmed product Name, not the product Id.
        /// </summary>
        private void UpdateVersionList()
        {
            Task.Factory.StartNew(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    VersionList.Clear();

                    if (SelectedProduct == null)
                        return;

                    foreach (var productVersion in _productService.GetVersionList(SelectedProduct))
                    {
                        // IsInstalled needs two things. The specification file must exist at
                        // destination\productId\specification, and
                        // Utility.IsDestinationPathContainsAllComponents must confirm the
                        // components. For example, destination D:\Media, Id X and specification
                        // S.xml checks D:\Media\X\S.xml.
                        VersionList.Add(new SapVersion
                        {
                            Id = SelectedProduct.Name.Trim(),
                            Build = productVersion.Build,
                            Name = productVersion.Name.Trim(),
                            ProductLabel = productVersion.ProductLabel,
                            Description = productVersion.Description,
                            ProductSpecification = productVersion.ProductSpecification.Trim(),
                            AddOnList = productVersion.AddOnList,
                            IsInstalled =
                                File.Exists(SelectedDestinationPath + @"\" + SelectedProduct.Id + @"\" +
                                            productVersion.ProductSpecification) && Utility.IsDestinationPathContainsAllComponents(productVersion.ProductSpecification, SelectedDestinationPath, SelectedProduct.Id),
                            ReleaseInformation = productVersion.ReleaseInformation,
                            Version = productVersion.Version
                        });
                    }

                    if (VersionList.Count > 0)
                    {
                        // Selecting the first version raises SelectedVersion only when it differs
                        // from the held one, which starts VersionPropertyChanged.
                        SelectedVersion = VersionList.First();
                    }

                    // SelectedVersion is tested even when the list came back empty, so a
                    // previously held selection, if any, is tested in that case.
                    if (SelectedVersion != null && SelectedVersion.IsInstalled)
                    {
                        // A version already present in the destination keeps Next disabled.
                        EnableNextBtn = false;
                    }
                });
            });
        }

        /// <summary>
        /// IsBusy and the disabled Next are set before the task starts, so a second click cannot
        /// start another download. An already present version only shows an info popup and
        /// re-enables Next. Otherwise the download runs and VersionList is rebuilt so the new files
        /// mark the version as installed; failures are logged and shown. The finally block
        /// re-enables Back but not Next.
        /// </summary>
        protected override void NavigateNext()
        {
            IsBusy = true;
            EnableNextBtn = false;

            Task.Factory.StartNew(async () =>
            {
                if (SelectedVersion == null)
                    return;

                if (SelectedVersion.IsInstalled)
                {
                    PopUp.Info(Translations.CreateOfflineMediumStrings.SelectedProductAlreadyDownloaded, MessageBoxOption.Ok, PopUpType.MessageBox);
                    IsBusy = false;
                    EnableNextBtn = true;
                }
                else
                {
                    try
                    {
                        await _offlineMediumService.CreateOfflineMedium(SelectedDestinationPath);
                        UpdateVersionList();
                    }
                    catch (Exception exception)
                    {
                        UpdateLog.Error(exception.ToString());
                        PopUp.Info(exception.Message, MessageBoxOption.Ok, PopUpType.MessageBox);
                    }
                    finally
                    {
                        IsBusy = false;
                        EnableBackBtn = true;
                    }
                }
            });
        }

        /// <summary>
        /// Removes this view model's SimpleIoc registration and detaches both handlers, so this
        /// instance no longer reacts to the offline service or to its own property changes.
        /// </summary>
        public override void Cleanup()
        {
            SimpleIoc.Default.Unregister<CreateOfflineMediumViewModel>();
            _offlineMediumService.PendingComponentStartDownloadConfirmationEvent -= OfflineMediumService_PendingComponentStartDownloadConfirmationEvent;
            PropertyChanged -= InstallProductsViewModel_PropertyChanged;
        }

        /// <summary>
        /// When either the product service or this page has no selected product, the whole list is
        /// reloaded from the service's local repository path. Otherwise Next is enabled only with a
        /// destination, a non-empty VersionList and a version not already downloaded, and the lists
        /// are re-enabled.
        /// </summary>
        public void OnlineRefresh()
        {
            Task.Factory.StartNew(async () =>
            {
                if (_productService.SelectedProduct == null || SelectedProduct == null)
                {
                    await UpdateService(_productService.LocalRepositoryPathUri.LocalPath);
                }
                else
                {
                    if (SelectedDestinationPath != null && VersionList.Count != 0 && !SelectedVersion.IsInstalled)
                    {
                        EnableNextBtn = true;
                    }
                    else
                    {
                        EnableNextBtn = false;
                    }

                    DisableProductData(true);
                }
            });
        }

        /// <summary>
        /// True enables both lists, clears IsBusy and blanks WaitLabelStatus. False disables the
        /// lists, sets IsBusy and keeps the current label.
        /// </summary>
        private void DisableProductData(bool status)
        {
            WaitLabelStatus = status ? string.Empty : WaitLabelStatus;
            IsBusy = !status;
            IsVersionListEnabled = status;
            IsProductListEnabled = status;
        }

        /// <summary>
        /// Acts only when GetServerResponse returns true. It locks the lists and Next and shows the
        /// connecting message.
        /// </summary>
        public void OfflineRefresh()
        {
            if (_downloadManagerService.GetServerResponse())
            {
                EnableNextBtn = false;
                DisableProductData(false);
                IsBusy = true;
                WaitLabelStatus = Translations.SharedStrings.TryToConnectCloudServer;
            }
        }

        public void UpdateLabel()
        {
            WaitLabelStatus = Translations.SharedStrings.UpdatingProductList;
        }
    }
}
