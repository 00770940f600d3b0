/*
 * Drives the page that builds an offline installation medium: on load it switches the facade to
 * offline-medium mode, prepares a default destination under the user's Downloads folder and
 * refreshes the product list in the background. The view model listens to its own PropertyChanged
 * events, so choosing a source reloads the products and selects the first one, which reloads the
 * versions and selects the first one, which in turn creates the facade service, computes the
 * required space and passes the destination to the facade. Next starts the facade's medium
 * creation unless the version is marked installed, and a facade event asks the user to confirm
 * before continuing in a folder that holds earlier downloads. OnlineRefresh and OfflineRefresh
 * switch the lists and the busy state as the server connection changes, and Cleanup detaches the
 * handlers attached on load.
 */
using JaldeMex.Installer.Engine;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Engine.SourceHandler;
using JaldeMex.Installer.Helper;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Translations;
using JaldeMex.Installer.Utilities;
using JaldeMex.Installer.WindowPopUp;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using JaldeMex.Installer.Engine.Component;

namespace JaldeMex.Installer.ViewModels
{
    using Environment = System.Environment;

    public class CreateOfflineMediumViewModel : StateViewModel
    {
        private Source _selectedSource;
        private RelayCommand _selectPath;
        private string _selectedDestinationPath;
        private string _url;
        private bool _isPathSelected;
        private bool _isBusy;
        private ProductInfoDto _selectedProduct;
        private VersionInfoDto _selectedVersion;
        private bool _isProductListEnabled;
        private bool _isVersionListEnabled;
        private bool _isDestinationFolderSelectionEnabled;
        /// <summary>
        /// Backs SelectedSecosRequiredSpace and holds gigabytes, as produced by
        /// Utility.ConvertBytesToGigabytes.
        /// </summary>
        private double _selectedValviliaRequiredSpace;
        private ObservableCollection<ProductInfoDto> _productList;
        private ObservableCollection<VersionInfoDto> _versionList;
        private bool _helpVisibility;
        private RelayCommand _viewLoaded;
        /// <summary>
        /// Injected engine facade; every product, version, space and creation call on this page
        /// goes through it.
        /// </summary>
        private readonly Facade _facade;
        private bool _isHelpInstallationSelected;

        public RelayCommand SelectLocalStoragePath
        {
            // Created on first read. The async lambda runs without being awaited, so the command
            // returns once the folder dialog closes, before the facade has taken the new
            // destination.
            get { return _selectPath ?? (_selectPath = new RelayCommand(async () => await SelectPath()));}
            set { _selectPath = value; }
        }

        public Source SelectedSource
        {
            get { return _selectedSource; }
            set
            {
                // Assigning the current value raises nothing, so the PropertyChanged handler does
                // not reload products for it.
                if (_selectedSource == value) return;
                _selectedSource = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Plain auto-property: replacing the collection raises no change notification.
        /// </summary>
        public ObservableCollection<Source> SourceList { get; set; }
        public ObservableCollection<ProductInfoDto> ProductList
        {
            get { return _productList; }
            set
            {
                // No equality check, so every assignment notifies and the view rebinds to each
                // replacement collection.
                _productList = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<VersionInfoDto> VersionList
        {
            get { return _versionList;}
            set
            {
                _versionList = value;
                RaisePropertyChanged();
            }
        }

        public ProductInfoDto SelectedProduct
        {
            get { return _selectedProduct; }

            set
            {
                // Null or Id-less products are ignored; the previous selection stays and no
                // version reload is triggered.
                if (value?.Id == null || _selectedProduct == value) return;
                _selectedProduct = value;
                RaisePropertyChanged();
            }
        }

        public VersionInfoDto SelectedVersion
        {
            get { return _selectedVersion; }

            set
            {
                // Null or Id-less versions are ignored, so VersionPropertyChanged does not run for
                // them.
                if (value?.Id == null || _selectedVersion == value) return;
                _selectedVersion = value;
                RaisePropertyChanged();
            }
        }

        public string SelectedDestinationPath
        {
            get { return _selectedDestinationPath; }
            set
            {
                _selectedDestinationPath = value;
                RaisePropertyChanged();
            }
        }

        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;
                RaisePropertyChanged();
            }
        }

        public bool IsPathSelected
        {
            get { return _isPathSelected; }
            set
            {
                _isPathSelected = value;
                RaisePropertyChanged();
            }
        }

        public bool IsProductListEnabled
        {
            get { return _isProductListEnabled; }
            set
            {
                _isProductListEnabled = value;
                RaisePropertyChanged();
            }
        }

        public bool IsVersionListEnabled
        {
            get { return _isVersionListEnabled; }
            set
            {
                _isVersionListEnabled = value;
                RaisePropertyChanged();
            }
        }

        public bool IsBusy
        {
            get { return _isBusy;}
            set
            {
                _isBusy = value;
                RaisePropertyChanged();
            }
        }

        public bool IsDestinationFolderSelectionEnabled
        {
            get { return _isDestinationFolderSelectionEnabled; }
            set
            {
                _isDestinationFolderSelectionEnabled = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Recomputed whenever a version is chosen and whenever the help option changes.
        /// </summary>
        public double SelectedSecosRequiredSpace
        {
            get { return _selectedValviliaRequiredSpace; }
            set
            {
                _selectedValviliaRequiredSpace = value;
                RaisePropertyChanged();
            }
        }

        public bool HelpVisibility
        {
            get { return _helpVisibility; }

            set
            {
                _helpVisibility = value;
                RaisePropertyChanged(); ;
            }
        }

        public RelayCommand ViewLoaded
        {
            // The false argument is MvvmLight's keepTargetAlive flag, so the command holds its
            // handler weakly.
            get => _viewLoaded ?? (_viewLoaded = new RelayCommand(UserControlLoaded, false));
            set => _viewLoaded = value;
        }

        private void UserControlLoaded()
        {
            //data initialization
            _facade.SetCreateOfflineMediumType();
            ShowNavigationView = true;
            // Stays true until SourcePropertyChanged enables the product data after the first
            // product list arrives.
            IsBusy = true;
            NextBtnContent = CreateOfflineMediumStrings.DownloadFullInstallation;
            EnableNextBtn = false;
            IsPathSelected = true;
            IsProductListEnabled = false;
            IsVersionListEnabled = false;
            // Fresh collections replace any left from an earlier load. SourcePropertyChanged and
            // UpdateVersionList call Clear on them, so they must exist before the first source is
            // selected.
            SourceList = new ObservableCollection<Source>();
            ProductList = new ObservableCollection<ProductInfoDto>();
            VersionList = new ObservableCollection<VersionInfoDto>();
            // Removing before adding keeps a single subscription however often the view loads.
            _facade.PendingComponentStartDownloadConfirmationEvent -= Facade_PendingComponentStartDownloadConfirmationEvent;
            _facade.PendingComponentStartDownloadConfirmationEvent += Facade_PendingComponentStartDownloadConfirmationEvent;
            // The same remove-then-add pattern for the self-subscription that chains the source,
            // product and version reloads.
            this.PropertyChanged -= CreateOfflineMediumViewModel_PropertyChanged;
            this.PropertyChanged += CreateOfflineMediumViewModel_PropertyChanged;

            var downloadsFolderName = "Downloads";
            // Personal is the Documents folder and its parent is taken as the profile folder:
            // C:\Users\me\Documents gives C:\Users\me, then C:\Users\me\Downloads\OfflineMedium
            // below.
            SelectedDestinationPath = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            // GetDirectoryName returns null for a root path; the destination then stays null and
            // VersionPropertyChanged keeps Next disabled.
            if (SelectedDestinationPath != null)
            {
                SelectedDestinationPath = Path.Combine(SelectedDestinationPath, downloadsFolderName, "OfflineMedium");
                if (!Directory.Exists(SelectedDestinationPath))
                {
                    // CreateDirectory also creates any missing parent folders.
                    Directory.CreateDirectory(SelectedDestinationPath);
                }
            }
            // Url holds the link caption shown for changing the folder, not an address.
            Url = CreateOfflineMediumStrings.ChangeDestinationFolder;

            //initialize the product list and initialize the version list with the first element
            Task.Factory.StartNew(async () =>
            {
                await UpdateService(_facade.GetLocalRepositoryPath().LocalPath);
            });
        }

        /// <summary>
        /// Refreshes the facade's product list from the local repository first, then assigns a new
        /// Online source. Raising SelectedSource makes the PropertyChanged handler call
        /// SourcePropertyChanged, which reads the refreshed products, so this order is required.
        /// </summary>
        private async Task UpdateService(string localRepositoryPath)
        {
            await Task.Factory.StartNew(() =>
            {
                _facade.UpdateProductList(localRepositoryPath);
                SelectedSource = new Source("Online", SourceMode.SOURCE_MODE_ONLINE);
            });
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="facade"></param>
        public CreateOfflineMediumViewModel(Facade facade)
        {
            _facade = facade;
        }

        /// <summary>
        /// Shows an OK/Cancel warning about earlier downloads in the chosen folder and starts
        /// medium creation only when the user answers OK.
        /// </summary>
        private void Facade_PendingComponentStartDownloadConfirmationEvent(object sender, EventArgs e)
        {
            bool executeCreation = false;
            // The dialog is built and shown on the UI thread through the dispatcher; the choice is
            // carried out through executeCreation.
            System.Windows.Application.Current.Dispatcher.Invoke( async () =>
            {
                string message = CreateOfflineMediumStrings.SelectedFolderContainsFilesDownloadedEarlier;
                var popUp = SimpleIoc.Default.GetInstance<PopupWindowViewModel>();
                var messageViewModel = SimpleIoc.Default.GetInstance<MessageViewModel>();
                messageViewModel.Message = message;
                popUp.UpdateState(messageViewModel);
                popUp.UpdateView(MessageBoxOption.OkCancel);
                popUp.OkBtnName = SharedStrings.Continue;
                popUp.CancelBtnName = SharedStrings.CancelButtonText;
                popUp.DialogTitle = SharedStrings.Warning;

                var response = WindowPoPUpService.Service.OpenDialog(popUp);
                if (response == MessageBoxResult.Ok)
                {
                    executeCreation = true;
                }
            } );
            if (executeCreation)
            {
                // Handled like NavigateNext: service exceptions are logged and shown, other
                // exceptions are only logged, and the finally restores IsBusy and the Back button.
                Task.Factory.StartNew(async () =>
                {
                    try
                    {
                        await _facade.CreateOfflineMedium(SelectedDestinationPath);
                    }
                    catch (Engine.OfflineMedium.OfflineMediumServiceException exception)
                    {
                        UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
                        PopUp.Info(exception.Message, MessageBoxOption.Ok);
                    }
                    catch (Exception exception)
                    {
                        UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
                    }
                    finally
                    {
                        IsBusy = false;
                        EnableBackBtn = true;
                    }
                }).Wait();
            }
        }

        private void CreateOfflineMediumViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Property names are compared as strings, so renaming SelectedSource, SelectedProduct
            // or SelectedVersion requires changing these literals.
            if (e.PropertyName.Equals("SelectedSource")) SourcePropertyChanged();
            if (e.PropertyName.Equals("SelectedProduct")) ProductPropertyChanged();
            if (e.PropertyName.Equals("SelectedVersion"))
            {
                // A version without a name, or a product without an Id, stops here before any
                // service is created.
                if (SelectedVersion == null || SelectedProduct?.Id == null || SelectedVersion?.Name == null) return;
                VersionPropertyChanged();
            }
        }

        /// <summary>
        /// Disables Next and shows busy, prepares the service and destination for the chosen
        /// version on a pool thread, then polls processFinished up to 1000 times at 100 ms, so at
        /// most about 100 seconds, before clearing IsBusy. The sleeps block the calling thread.
        /// </summary>
        private async void VersionPropertyChanged()
        {
            EnableNextBtn = false;
            IsBusy = true;
            var processFinished = false;
            await Task.Factory.StartNew( async () =>
            {
                // Returning here skips the finally, so processFinished stays false and the wait
                // loop below runs its full 100 seconds.
                if (SelectedSource == null || SelectedProduct == null || SelectedVersion == null) return;
                try
                {
                    // Runs first, before the space and destination queries for the chosen version.
                    _facade.CreateService(SelectedVersion.Label, SelectedVersion.Id);
                    // Next is allowed only when a destination exists.
                    EnableNextBtn = SelectedDestinationPath != null;
                    if (SelectedDestinationPath != null)
                    {
                        // The facade reports bytes for the destination, converted here to
                        // gigabytes for display.
                        SelectedSecosRequiredSpace =
                            Utility.ConvertBytesToGigabytes(_facade.GetComponentsRequiredSpace(SelectedDestinationPath));
                        HelpVisibility = SelectedVersion.OnlineHelpAvailable;
                        await _facade.UpdateDestinationPath(SelectedDestinationPath);
                    }
                }
                catch (Engine.Facade.SignatureOrChecksumException signatureOrChecksumException)
                {
                    EnableNextBtn = false;
                    PopUp.Error(signatureOrChecksumException.Message, MessageBoxOption.Ok);
                    UpdateLog.Error(signatureOrChecksumException.Message + "\n" + signatureOrChecksumException.StackTrace);
                }
                catch (Exception e)
                {
                    UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                }
                finally
                {
                    processFinished = true;
                }
            });
            for (int i = 0; i < 1000; i++)
            {
                System.Threading.Thread.Sleep(100);
                if (processFinished)
                    break;
            }
            IsBusy = false;
        }

        private void SourcePropertyChanged()
        {
            // Nothing changes unless the facade reports a server response.
            if (_facade.GetServerResponse())
            {
                // The bound product collection is replaced on the UI thread through the
                // dispatcher.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    ProductList.Clear();
                    ProductList = new ObservableCollection<ProductInfoDto>(_facade.GetAvailableProducts());
                    if (ProductList.Count > 0)
                    {
                        // The server response is checked again after fetching; if it is lost, the
                        // lists stay disabled and busy, but the first product is still selected.
                        if (_facade.GetServerResponse())
                        {
                            EnableProductData(true);
                        }
                        // Setting the product raises SelectedProduct, which loads that product's
                        // versions and selects the first one.
                        SelectedProduct = ProductList.First();
                        return;
                    }
                    // Fallback for an empty product list. The setter ignores it unless it carries
                    // an Id.
                    SelectedProduct = new ProductInfoDto();
                });
            }
        }

        private void ProductPropertyChanged()
        {
            UpdateVersionList();
        }

        /// <summary>
        /// A WinForms folder dialog; cancelling leaves the destination and all buttons as they
        /// were.
        /// </summary>
        private async Task SelectPath()
        {
             System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
             if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
             {
                 return;
             
             }
            EnableNextBtn = true;
            Url = CreateOfflineMediumStrings.ChangeDestinationFolder;
            IsPathSelected = true;
            SelectedDestinationPath = folderBrowserDialog.SelectedPath;
            
            // The facade receives the new destination, with Next disabled while it works.
            await CheckIfSelectedVersionIsAlreadyDownloaded();
        }

        /// <summary>
        /// Disables Next and shows busy while the facade takes the destination, then re-enables
        /// both regardless of what the facade found.
        /// </summary>
        private async Task CheckIfSelectedVersionIsAlreadyDownloaded()
        {
            EnableNextBtn = false;
            IsBusy = true;
            await _facade.UpdateDestinationPath(SelectedDestinationPath);
            EnableNextBtn = true;
            IsBusy = false;
        }

        /// <summary>
        /// Runs only after SelectedProduct changed, and its setter rejects null products and null
        /// Ids, so SelectedProduct.Id is set here.
        /// </summary>
        private void UpdateVersionList()
        {
            VersionList.Clear();
            VersionList = new ObservableCollection<VersionInfoDto>(_facade.GetAvailableVersions(SelectedProduct.Id));
            if (VersionList.Count > 0)
            {
                // Selecting the first version triggers VersionPropertyChanged. An empty list
                // leaves the previous SelectedVersion in place.
                SelectedVersion = VersionList.First();
            }
        }

        /// <summary>
        /// Runs on a pool thread. A version marked installed only shows a notice and restores the
        /// buttons. Otherwise medium creation runs with the same error handling as the confirmation
        /// handler.
        /// </summary>
        protected override void NavigateNext()
        {
            IsBusy = true;
            EnableNextBtn = false;
            Task.Factory.StartNew(async () =>
            {
                if (SelectedVersion == null) return;
                if (SelectedVersion.IsInstalled)
                {
                    PopUp.Info(CreateOfflineMediumStrings.SelectedProductAlreadyDownloaded, MessageBoxOption.Ok);
                    IsBusy = false;
                    EnableNextBtn = true;
                }
                else
                {
                    try
                    {
                        await _facade.CreateOfflineMedium(SelectedDestinationPath);
                    }
                    catch (Engine.OfflineMedium.OfflineMediumServiceException exception)
                    {
                        UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
                        PopUp.Info(exception.Message, MessageBoxOption.Ok);
                    }
                    catch (Exception exception)
                    {
                        UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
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
        /// From ViewModelStateBase, override to implement own dispose.
        /// </summary>
        public override void Cleanup()
        {
            // Unregister ViewModel
            SimpleIoc.Default.Unregister<CreateOfflineMediumViewModel>();
            // Detaching both handlers stops a cleaned-up instance from reacting to facade events
            // or to its own property changes.
            _facade.PendingComponentStartDownloadConfirmationEvent -= Facade_PendingComponentStartDownloadConfirmationEvent;
            this.PropertyChanged -= CreateOfflineMediumViewModel_PropertyChanged;
        }

        /// <summary>
        /// Called when the connection returns. With no product selected it reloads everything as on
        /// first load. Otherwise it recomputes Next and re-enables the lists.
        /// </summary>
        public void OnlineRefresh()
        {
            Task.Factory.StartNew(async () =>
            {
                if (_facade.GetSelectedProduct() == null || SelectedProduct == null)
                {
                    await UpdateService(_facade.GetLocalRepositoryPath().LocalPath);
                }
                else
                {
                    // Next needs a destination, at least one version, and a selected version that
                    // is not installed.
                    if (SelectedDestinationPath != null && VersionList.Count != 0 && !SelectedVersion.IsInstalled) 
                        EnableNextBtn = true;
                    else
                        EnableNextBtn = false;
                    EnableProductData(true);
                }
            });
        }

        /// <summary>
        /// true clears the wait label and busy flag and enables both lists; false keeps the label,
        /// sets busy and disables both lists.
        /// </summary>
        private void EnableProductData(bool status)
        {
            WaitLabelStatus = status? string.Empty: WaitLabelStatus;
            IsBusy = !status;
            IsVersionListEnabled = status;
            IsProductListEnabled = status;
        }

        /// <summary>
        /// Acts only while the facade reports a server response, putting the page into a waiting
        /// state with the reconnect message.
        /// </summary>
        public void OfflineRefresh()
        {
            if (_facade.GetServerResponse())
            {
                EnableNextBtn = false;
                EnableProductData(false);
                IsBusy = true;
                WaitLabelStatus = SharedStrings.TryToConnectCloudServer;
            }
        }

        public void UpdateLabel()
        {
            WaitLabelStatus = SharedStrings.UpdatingProductList;
        }

        public bool IsHelpInstallationSelected
        {
            get { return _isHelpInstallationSelected; }
            set
            {
                _isHelpInstallationSelected = value;
                // The flag goes to the facade before the space is recomputed, so the new total
                // reflects the changed option.
                _facade.SetIncludeHelpFilesOfflineMediumCreation(_isHelpInstallationSelected);
                SelectedSecosRequiredSpace = Utility.ConvertBytesToGigabytes(_facade.GetComponentsRequiredSpace(SelectedDestinationPath));
                RaisePropertyChanged();
            }
        }
    }
}
