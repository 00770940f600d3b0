/*
 * Drives the page for changing an already installed product, offering its installed products and
 * versions, the source a version was installed from and an action the user picks.
 * UserControlLoaded fills every list from the facade and sets the first selections before it
 * subscribes to its own PropertyChanged, so those assignments run no handlers. After that, a
 * product change rebuilds the versions, a version change rebuilds the sources and reloads the
 * product list and service on a worker task, and a Custom source opens a file dialog. NavigateNext
 * then moves to the add-on page or feature selection, or uninstalls, according to SelectedAction;
 * EnableNextBtn and IsBusy are written from both the UI thread and these worker tasks.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Engine.SourceHandler;
using JaldeMex.Installer.Helper;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Translations;
using JaldeMex.Installer.Utilities;
using JaldeMex.Installer.WindowPopUp;
using MessageBox = System.Windows.MessageBox;

namespace JaldeMex.Installer.ViewModels
{
    using Environment = System.Environment;

    /// <summary>
    /// EnableNextBtn, ShowNavigationView, StateService and the NavigateNext, NavigateBack and
    /// NavigateCancel hooks are used here without being declared, so they come from the base class.
    /// </summary>
    public class ModifyInstalledSoftwareViewModel : StateViewModel
    {
        private readonly Engine.Facade.Facade _facade;
        private ObservableCollection<Source> _sourceList;
        private ObservableCollection<ProductInfoDto> _productList;
        private ObservableCollection<VersionInfoDto> _versionList;

        private Source _selectedSource;
        private ProductInfoDto _selectedProduct;
        private VersionInfoDto _selectedVersion;
        private bool _isBusy;

        private RelayCommand _openReleaseNotes;
        private bool _showOfflineMediumSelectedPath;
        private string _offlineMediumSourcePath;

        /// <summary>
        /// Holds the text of the last action command parameter; NavigateNext matches "AddOn" and
        /// "Uninstall Product" exactly, sends any other non-null value to feature selection and
        /// does nothing while it is null.
        /// </summary>
        public string SelectedAction;
        private RelayCommand<object> _action;
        private bool _showInstalledProductSourceList;
        /// <summary>
        /// Set when the user answers anything but Yes to the signature warning for the current
        /// version; ActionChanged keeps Next disabled while it is true.
        /// </summary>
        private bool _specificationFileRejected;
        private RelayCommand _viewLoaded;
        private RelayCommand _selectPath;
  
        public ModifyInstalledSoftwareViewModel(Engine.Facade.Facade facade)
        {
            _facade = facade;
        }

        public ObservableCollection<Source> SourceList
        {
            get { return _sourceList; }
            set
            {
                _sourceList = value;
                RaisePropertyChanged("SourceList");
            }
        }
        public ObservableCollection<ProductInfoDto> ProductList
        {
            get { return _productList; }
            set
            {
                _productList = value;
                RaisePropertyChanged("ProductList");
            }
        }

        public ObservableCollection<VersionInfoDto> VersionList
        {
            get { return _versionList; }
            set
            {
                _versionList = value;
                RaisePropertyChanged("VersionList");
            }
        }

        public Source SelectedSource
        {
            get { return _selectedSource; }
            set
            {
                // A source without a Name is ignored and raises no event, so the current selection
                // is kept.
                if (value?.Name == null)
                {
                    return;
                }

                // Reassigning the current value raises nothing, so the PropertyChanged handler
                // does not rerun the source logic or the file dialog.
                if (_selectedSource == value)
                {
                    return; 
                }

                 _selectedSource = value;
                RaisePropertyChanged("SelectedSource");
            }
        }

        public ProductInfoDto SelectedProduct
        {
            get { return _selectedProduct; }
            set
            {
                // Products without an Id are dropped, because the version list is filtered by this
                // Id.
                if (value?.Id == null)
                {
                    return;
                }
                if (_selectedProduct == value)
                {
                    return; 
                }
              
                _selectedProduct = value;
                RaisePropertyChanged("SelectedProduct");
               
            }
        }

        public VersionInfoDto SelectedVersion
        {
            get { return _selectedVersion; }
            set
            {
                // Skipping unchanged or Id-less values matters here: every raised SelectedVersion
                // starts the async reload and another CreateService call.
                if (value?.Id == null)
                {
                    return;
                }

                if (_selectedVersion == value)
                {
                    return; 
                }

                 _selectedVersion = value;
                RaisePropertyChanged("SelectedVersion");
                
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                {
                    return;
                }
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        public RelayCommand OpenReleaseNotes
        {
            get { return _openReleaseNotes ?? (_openReleaseNotes = new RelayCommand(ReleaseNotes)); }
            set { _openReleaseNotes = value; }
        }

        public bool ShowOfflineMediumSelectedPath
        {
            get { return _showOfflineMediumSelectedPath; }
            set
            {
                // Raises even when the value is unchanged.
                _showOfflineMediumSelectedPath = value;
                RaisePropertyChanged("ShowOfflineMediumSelectedPath");
            }
        }

        public string OfflineMediumSourcePath
        {
            get { return _offlineMediumSourcePath; }
            set
            {
                if (_offlineMediumSourcePath == value)
                {
                    return;
                }
                _offlineMediumSourcePath = value;
                RaisePropertyChanged("OfflineMediumSourcePath");
            }
        }

        public RelayCommand<object> CustomActionChanged
        {
            get { return _action ?? (_action = new RelayCommand<object>(ActionChanged)); }
            set { _action = value; }
        }

        public bool ShowInstalledProductSourceList
        {
            get { return _showInstalledProductSourceList; }
            set
            {
                _showInstalledProductSourceList = value;
                RaisePropertyChanged("ShowInstalledProductSourceList");
            }
        }

        
        public RelayCommand ViewLoaded
        {
            get { return _viewLoaded ?? (_viewLoaded = new RelayCommand(UserControlLoaded)); }
            set { _viewLoaded = value; }
        }

        public RelayCommand SelectLocalSourcePath
        {
            get { return _selectPath ?? (_selectPath = new RelayCommand(ChangeOfflineSourcePath)); }
            set { _selectPath = value; }
        }

        private void UserControlLoaded()
        {
            ShowNavigationView = true;
            SelectedAction = null;
            ShowInstalledProductSourceList = false;
            _facade.SetCustomInstallationType();

            // First throws when no entry is flagged IsInstalled, so the page needs at least one
            // installed version.
            var firstInstalled = _facade.GetInstalledVersions().First(x => x.IsInstalled);
            // Prefers the version already selected in the facade, but only when an installed,
            // IsInstalled entry has the same label; e.g. selected label "2.1" with an installed
            // "2.1" picks that entry, otherwise the first installed one is kept.
            if (_facade.GetSelectedVersion() != null && _facade.GetSelectedVersion().IsInstalled && _facade.GetInstalledVersions().Count(x => x.Label.Equals(_facade.GetSelectedVersion()?.Label) && x.IsInstalled) > 0)
            {
                firstInstalled = _facade.GetInstalledVersions().First(x => x.Label.Equals(_facade.GetSelectedVersion()?.Label));
            }

            // Loads the product list from a folder named after the version label under the fixed
            // ProgramData installer directory.
            _facade.UpdateProductList(Path.Combine("C:\\ProgramData\\JaldeMex\\WebInstaller\\", firstInstalled.Label));
            ProductList = new ObservableCollection<ProductInfoDto>(_facade.GetAvailableProducts());
            // Keeps the product of the chosen version selected; if its name is not available,
            // falls back to the first product, and First throws when the list is empty.
            if (ProductList?.Count(x => x.Name.Equals(firstInstalled.Name)) > 0)
            {
                SelectedProduct = ProductList.First(x => x.Name.Equals(firstInstalled.Name));
            }
            else
            {
                SelectedProduct = ProductList.First();
            }
            // Only installed entries with the selected product's Id; the First calls below throw
            // when none match.
            VersionList = new ObservableCollection<VersionInfoDto>(_facade.GetInstalledVersions().Where(x => x.Id.Equals(SelectedProduct.Id)));
            if (VersionList.Count(x => x.Label.Equals(_facade.GetSelectedVersion()?.Label)) > 0)
            {
                SelectedVersion = VersionList.First(x => x.Label.Equals(_facade.GetSelectedVersion()?.Label));
            }
            else
            {
                SelectedVersion = VersionList.First();
            }
            // The first entry describes where firstInstalled came from; Online and Custom entries
            // are added only when that mode is not already present, so the list holds two or three
            // entries with no repeated mode.
            SourceList = new ObservableCollection<Source>
            {
                new Source(SourceTypeConverter(firstInstalled.InstallationPath), _facade.GetProductSourceMode(firstInstalled.InstallationPath))
            };
            if (SourceList.Count(x => x.SourceModeType == SourceMode.Online) == 0)
                SourceList.Add(new Source("Online", SourceMode.Online));
            if (SourceList.Count(x => x.SourceModeType == SourceMode.Custom) == 0)
                SourceList.Add(new Source(InstallProductStrings.BrowseFromLocalOrNetworkFolder, SourceMode.Custom));

            // The installed source comes first, so it is the default selection.
            SelectedSource = SourceList.First();
            // Reloads from the folder of SelectedVersion, which can differ from firstInstalled, so
            // that CreateService below works on that version's data.
            _facade.UpdateProductList(Path.Combine("C:\\ProgramData\\JaldeMex\\WebInstaller\\", SelectedVersion.Label));

            // A signature or checksum failure lets the user decide whether to continue; only a Yes
            // is logged, and a No keeps Next disabled.
            _specificationFileRejected = false;
            try
            {
                // Success enables Next only for now; the reset after the subscription overrides
                // it.
                _facade.CreateService(SelectedVersion.Label, SelectedVersion.Id);
                EnableNextBtn = true;
            }
            catch (SignatureOrChecksumException ex)
            {
                var result = PopUp.Warning(HelpMenuStrings.SpecificationFile + SharedStrings.ComponentDoesNotContainValidSignatureAskUserToContinue);
                EnableNextBtn = result == MessageBoxResult.Yes;
                _specificationFileRejected = result != MessageBoxResult.Yes;
                if (result == MessageBoxResult.Yes)
                {
                    UpdateLog.Info("User accepted wrong signature of specification file :" + SelectedVersion.Label);
                }
            }

            // Starts the path at the version's installation folder, so an add-on with a Custom
            // source has a path before any browsing.
            OfflineMediumSourcePath = SelectedVersion.InstallationPath;
          
            // Subscribed after the initial selections so they do not trigger the reload handlers;
            // Cleanup removes it.
            PropertyChanged += ModifyInstalledSoftwareViewModel_PropertyChanged;
            // This runs after the CreateService result has set EnableNextBtn, so the page always
            // starts with Next disabled until an action is picked in ActionChanged, and stays so
            // while the specification file is rejected.
            EnableNextBtn = false;
            IsBusy = false;
        }


        private void ChangeOfflineSourcePath()
        {
            // Assigning a Custom source raises SelectedSource when it differs from the current
            // value, and the handler then opens the file dialog through
            // SelectedSourcePropertyChanged.
            SelectedSource = new Source(InstallProductStrings.BrowseFromLocalOrNetworkFolder, SourceMode.Custom);
        }

        private void ActionChanged(object commandParameter)
        {
            // A null parameter keeps the previous action, so the visibility logic below reruns for
            // it.
            if(commandParameter!=null)
            {
                SelectedAction = commandParameter.ToString();
            }
           
            // Only these two actions use a source; the path row shows only if the Custom source is
            // already selected.
            if (SelectedAction == "AddOn" || SelectedAction == "Customize Product")
            {
                ShowInstalledProductSourceList = true; 
                if (SelectedSource.SourceModeType == SourceMode.Custom)
                {
                    ShowOfflineMediumSelectedPath = true;
                }
            }
            else
            {
                // Any other action hides both the source list and the path row.
                ShowInstalledProductSourceList = false;
                ShowOfflineMediumSelectedPath = false;
            }
              
            // Any action choice enables Next unless the specification file of the current version
            // was refused.
            EnableNextBtn = !_specificationFileRejected;
        }

        /// <summary>
        /// Returns a label for the source at path: "Online" when it is the facade's default path
        /// (compared case-insensitively), the path itself when the facade's source list has it,
        /// otherwise "Custom"; e.g. D:\Media that is neither default nor listed gives "Custom".
        /// </summary>
        private string SourceTypeConverter(string path)
        {
            var sources = _facade.GetSourceList();
            if (!string.Equals(Path.GetFullPath(path), Path.GetFullPath(_facade.GetDefaultPath().LocalPath), StringComparison.CurrentCultureIgnoreCase))
            {
                // Unlike the default-path check, this comparison is case-sensitive.
                if (sources.Count(x => Path.GetFullPath(x) == Path.GetFullPath(path)) == 0)
                {
                    return SourceMode.Custom.ToString();
                }
                else
                {
                    return path;
                }
                   
            }
            return SourceMode.Online.ToString();
        }

        
        private void ModifyInstalledSoftwareViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Each name maps to one reload step; any exception from the synchronous parts is
                // logged and the page stays as it was.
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
            catch(Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
            }
        }

        private void SelectedSourcePropertyChanged()
        {
            // Offline and Online sources hide the path row; any other mode asks for a folder.
            if (SelectedSource.SourceModeType.Equals(SourceMode.Offline))
            {
                ShowOfflineMediumSelectedPath = false;
            }
            else if (SelectedSource.SourceModeType.Equals(SourceMode.Online))
            {
                ShowOfflineMediumSelectedPath = false;
            }
            else
            {
                // A cancelled dialog yields an empty string, which NavigateNext treats as a
                // missing folder for add-ons.
                OfflineMediumSourcePath = GetAndVerifyOfflineSourcePath();
                ShowOfflineMediumSelectedPath = true;
            }
        }

        private void SelectedProductPropertyChanged()
        {
            // Rebuilding the list and selecting its first entry raises SelectedVersion, so the
            // version reload runs nested inside this handler call; an empty list makes First throw
            // and the handler logs it.
            VersionList = new ObservableCollection<VersionInfoDto>(_facade.GetInstalledVersions().Where(x=>x.Id.Equals(SelectedProduct.Id)).ToList());
            SelectedVersion = VersionList.First();
        }

        /// <summary>
        /// async void: exceptions from the awaited reload do not reach the PropertyChanged
        /// handler's catch, so they are logged here.
        /// </summary>
        private async void SelectedVersionPropertyChanged()
        {
            // Marks the page busy until the reload below completes.
            IsBusy = true;
            var installedVersions = _facade.GetInstalledVersions();
            // Searched in the full installed list by label, not only in this product's versions.
            var version = installedVersions.First(x => x.Label.Equals(SelectedVersion.Label));
            // Built by the same rule as on load, with the installed source first.
            SourceList = new ObservableCollection<Source>();
            SourceList.Add(new Source(SourceTypeConverter(version.InstallationPath), _facade.GetProductSourceMode(version.InstallationPath)));
            if (SourceList.Count(x => x.SourceModeType == SourceMode.Online) == 0)
                SourceList.Add(new Source("Online", SourceMode.Online));
            if (SourceList.Count(x => x.SourceModeType == SourceMode.Custom) == 0)
                SourceList.Add(new Source(InstallProductStrings.BrowseFromLocalOrNetworkFolder, SourceMode.Custom));
            // Runs SelectedSourcePropertyChanged synchronously before the reload starts.
            SelectedSource = SourceList.First();
            try
            {
                // The facade reload runs on a worker thread; the null guard stops it when any
                // selection is missing.
                await Task.Factory.StartNew(() =>
                {
                    if (SelectedSource == null || SelectedProduct == null || SelectedVersion == null)
                    {
                        return;
                    }
                    _facade.UpdateProductList(Path.Combine("C:\\ProgramData\\JaldeMex\\WebInstaller\\", SelectedVersion.Label));
                    // Reset for each version, so an earlier refusal does not carry over to a
                    // version whose file is valid.
                    _specificationFileRejected = false;
                    try
                    {
                        _facade.CreateService(SelectedVersion.Label, SelectedVersion.Id);
                    }
                    catch (SignatureOrChecksumException ex)
                    {
                        var result = PopUp.Warning(HelpMenuStrings.SpecificationFile + SharedStrings.ComponentDoesNotContainValidSignatureAskUserToContinue);
                        EnableNextBtn = result == MessageBoxResult.Yes;
                        _specificationFileRejected = result != MessageBoxResult.Yes;
                        if (result == MessageBoxResult.Yes)
                        {
                            UpdateLog.Info("User accepted wrong signature of specification file :" + SelectedVersion.Label);
                        }
                    }
                 });
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
            }

            // Runs after the await whether the reload succeeded, failed or returned early.
            IsBusy = false;
        }

         private string GetAndVerifyOfflineSourcePath()
        {
            var localRepositoryPath = string.Empty;
            // Dispatcher.Invoke runs the dialog on the UI thread and blocks the caller until it
            // closes, so this method can be called from a worker thread.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {

                // The filter shows only files named ProductList.sepl.
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    DefaultExt = ".sepl",
                    Filter = "Sepl files|ProductList.sepl"
                };

                // Returns the folder holding the chosen file, e.g. D:\Media\ProductList.sepl gives
                // D:\Media; a cancelled dialog leaves the empty string.
                if (openFileDialog.ShowDialog().Equals(DialogResult.OK) && File.Exists(openFileDialog.FileName))
                {
                    localRepositoryPath = Directory.GetParent(openFileDialog.FileName).ToString();
                }
            });

            return localRepositoryPath;
        }

        private void ReleaseNotes()
        {
            var releaseNoteFolder = _facade.GetReleaseNotesPath();
            // A missing folder is silently ignored.
            if (Directory.Exists(releaseNoteFolder))
            {
                // UseShellExecute lets the shell open the folder itself in its default viewer.
                Process process = new Process
                {
                    StartInfo =
                    {
                        FileName = releaseNoteFolder,
                        UseShellExecute = true
                    }
                };
                process.Start();
            }
        }
        protected override void NavigateNext()
        {
            // Without an action and all three selections nothing happens, and IsBusy is left
            // unchanged.
            if (SelectedAction == null || SelectedSource == null || SelectedProduct == null ||
                SelectedVersion == null)
            {
                return;
            }
            IsBusy = true;
            
            // Work runs on a worker task so that popups and facade calls wait there; the method
            // returns before any of it is done.
            Task.Factory.StartNew(() =>
            {
                
                switch (SelectedAction)
                {

                    case "AddOn":
                        // Directory.Exists is false for the empty path of a cancelled dialog, so
                        // the user is asked whether to continue without a valid folder.
                        if (SelectedSource.SourceModeType.Equals(SourceMode.Custom) && !Directory.Exists(OfflineMediumSourcePath))
                        {
                            // GetResponse is true only for Continue; both answers re-enable Next
                            // and clear busy, and choosing another medium keeps the user on this
                            // page.
                            var isSourceValid = GetResponse();
                            EnableNextBtn = true;
                            IsBusy = false;
                            if (!isSourceValid)
                            {
                                return;
                            }
                        }
                        // Setting the state switches to the add-on page; IsBusy is not cleared on
                        // this path.
                        StateService.State = SimpleIoc.Default.GetInstance<AddOnViewModel>();
                        break;
                    case "Uninstall Product":
                        // The label identifies which installed version to remove.
                        UninstallProduct(SelectedVersion.Label);
                        break;
                    default:
                        // Repair and Customize Product both go to the feature selection of the
                        // installed version.
                        StateService.State = SimpleIoc.Default.GetInstance<FeatureSelectionViewModel>();
                        break;
                }
            });
        }


        /// <summary>
        /// Asks for confirmation, then for shared components; only a confirmed run reaches the
        /// facade, and each way of backing out restores Next and clears busy.
        /// </summary>
        private void UninstallProduct(string productLabel)
        {
            var result = PopUp.Warning(InstallProductStrings.UninstallCompleteProduct);
            if (result == MessageBoxResult.Yes)
            {
                // Lists components that other products also use; only a non-empty list triggers
                // the extra question.
                var sharedComponents = _facade.IsSharedComponentSelectedForUninstallation(productLabel);
                var updateSharedComponents = false;
                if ( sharedComponents.Any())
                {
                    var res= PopUp.Warning(HelpMenuStrings.SharedComponentUninstallation + Environment.NewLine +
                                              string.Join(Environment.NewLine, sharedComponents),
                                          MessageBoxOption.YesNoCancel);
                    // Yes also removes shared components, No uninstalls while keeping them, and
                    // Cancel or closing the box aborts.
                    if (res == MessageBoxResult.Yes)
                    {
                        updateSharedComponents = true;
                    }

                    if (res != MessageBoxResult.Yes && res != MessageBoxResult.No)
                    {
                        EnableNextBtn = true;
                        IsBusy = false;
                        return;
                    }
                }
                
                try
                {
                    // A failure is logged and reported, and nothing is rethrown to the worker
                    // task.
                    _facade.UninstallProduct(productLabel, updateSharedComponents);
                }
                catch (Exception ex)
                {
                    UpdateLog.Error(ex.Message + Environment.NewLine + ex.StackTrace);
                    PopUp.Error(InstallProductStrings.UninstallationFailed);
                }
            }
            else
            {
                IsBusy = false;
                EnableNextBtn = true;
            }
        }

        private bool IsSelectedVersionExistOnServer()
        {
            // Returns false without a server call when the version has no specification; otherwise
            // asks the facade about the Id joined with it, e.g. P1 and spec.sepl give
            // P1\spec.sepl.
            return SelectedVersion.ProductSpecification != null &&
                   _facade.GetServerResponse(Path.Combine(SelectedProduct.Id, SelectedVersion.ProductSpecification));
        }


        /// <summary>
        /// Shows a Continue or Select other medium popup with the given message, or the
        /// folder-missing text by default, and returns true only for Continue.
        /// </summary>
        private static bool GetResponse(string changeMessage = null)
        {
            string message = changeMessage ?? InstallProductStrings.FolderDoesNotExist;

            bool response = false;
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {

                // Both view models come from the container, so each call overwrites their message,
                // buttons and title before the popup opens.
                var popUpWindowViewModel = SimpleIoc.Default.GetInstance<PopupWindowViewModel>();
                var messageViewModel = SimpleIoc.Default.GetInstance<MessageViewModel>();
                messageViewModel.Message = message;
                popUpWindowViewModel.UpdateState(messageViewModel);
                popUpWindowViewModel.OkBtnName = SharedStrings.Continue;
                popUpWindowViewModel.CancelBtnName = InstallProductStrings.SelectOtherMedium;
                popUpWindowViewModel.UpdateView(MessageBoxOption.YesNo);
                popUpWindowViewModel.DialogTitle = SharedStrings.Warning;
                // The dialog blocks inside Dispatcher.Invoke, so the calling worker waits for the
                // answer.
                response = WindowPoPUpService.Service.OpenDialog(popUpWindowViewModel) ==
                           MessageBoxResult.Yes;
            });

            return response;
        }
        protected override void NavigateBack()
        {
            
            // Back leaves the wizard just as cancel does.
            NavigateCancel();
        }
        public override void Cleanup()
        {
            // Unregistering lets the container create a new instance next time, and removing the
            // handler stops reloads on this one.
            SimpleIoc.Default.Unregister<ModifyInstalledSoftwareViewModel>();
            PropertyChanged -= ModifyInstalledSoftwareViewModel_PropertyChanged;
        }

      
    }
}
