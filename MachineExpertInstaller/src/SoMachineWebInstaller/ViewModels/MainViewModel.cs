/*
 * Chooses and tracks the installer page shown in the main window, and registers itself as the
 * IStateService that page view models use to navigate. The starting page is picked only when a
 * NotificationMessage<string[]> carrying command-line arguments arrives. Each route first sends
 * the user to the recovery page if components are pending. The State setter keeps a back history
 * in _stateList, which GoToLastState walks. Component service events drive later changes: start of
 * execution shows the progress page, completion refreshes product status, MSI messages become
 * pop-ups, and reboot requests show a restart prompt.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.MsiSeviceHandler;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Utilities;
using SoMachineWebInstaller.CommandLineOptions;
using SoMachineWebInstaller.Services;
using SoMachineWebInstaller.Translations;
using SoMachineWebInstaller.WindowPopUp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommandLine;
using MessageBoxResult = JaldeMex.Installer.Engine.Component.MessageBoxResult;

namespace SoMachineWebInstaller.ViewModels
{
    public class MainViewModel : GalaSoft.MvvmLight.ViewModelBase, IStateService
    {

        #region Fields

        private ViewModelBase _state;
        private readonly DatabaseBaseService _databaseService;
        /// <summary>
        /// Back history of pages the user has left, each held at most once. The null current state
        /// at startup is stored as its first entry.
        /// </summary>
        private readonly List<ViewModelBase> _stateList;
        /// <summary>
        /// Every page ever assigned through the State setter, with repeats. ClearState&lt;T&gt;
        /// uses it to find and clean up instances of a type.
        /// </summary>
        private readonly List<ViewModelBase> _activatedViewModels;
        private string _title;
        private RelayCommand _userControlLoaded;
        private readonly IProductService _productService;
        private readonly ComponentService _componentService;
        private readonly IProductHandler _productHandler;
        #endregion

        #region Constructor

        public MainViewModel(ComponentService componentService, IProductService productService, DatabaseBaseService databaseService, IProductHandler productHandler)
        {

            _databaseService = databaseService;
            _stateList = new List<ViewModelBase>();
            _activatedViewModels = new List<ViewModelBase>();
            _productService = productService;
            _componentService = componentService;
            _productHandler = productHandler;
            // Subscribing here means installation events raised before any page is shown still
            // reach this view model. Cleanup detaches the same four handlers.
            SubScribeEvents();
            MainWindowClosing = false;
            // State stays null until this message arrives. With the false flag, only this exact
            // message type is delivered, not derived ones.
            Messenger.Default.Register<NotificationMessage<string[]>>(this, SwitchToPage, false);

            // The close confirmation is attached only if a main window already exists when this
            // view model is built.
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Closing += MainWindow_Closing;
            }
            // Page view models resolve IStateService in their constructors. Registering this
            // instance lets their back and cancel commands reach it. The check avoids a second
            // registration.
            if (!SimpleIoc.Default.IsRegistered<IStateService>())
            {
                SimpleIoc.Default.Register<IStateService>(() => this);
            }
            MainWindowTitle = SharedStrings.SoMachineTitle;
        }

        #endregion

        #region Api


        /// <summary>
        /// With no arguments the default page is chosen. Otherwise the arguments are parsed into
        /// one of four option types and passed to the matching handler. A parse failure also falls
        /// back to ChangeState.
        /// </summary>
        private void SwitchToPage(NotificationMessage<string[]> obj)
        {
            if (obj.Content.Any())
            {
                Parser.Default.ParseArguments<Options, OpenAddOnPage, OpenCustomizePage, FullInstall>(obj.Content)
                    .WithParsed<Options>(OpenViaDoubleClick)
                    .WithParsed<OpenAddOnPage>(OpenAddOnPage)
                    .WithParsed<OpenCustomizePage>(OpenCustomizePage)
                    .WithParsed<FullInstall>(StartFullInstallation)
                    .WithNotParsed(HandleParseError);
            }
            else
            {
                ChangeState();
            }
        }

        private void HandleParseError(IEnumerable<Error> obj)
        {
            ChangeState();
        }

        /// <summary>
        /// Pending components take priority: if any exist, the recovery page is shown; otherwise
        /// the landing page is shown.
        /// </summary>
        private void ChangeState()
        {
            if (_componentService.GetPendingComponentList().Count > 0)
            {
                State = SimpleIoc.Default.GetInstance<RecoveryComponentViewModel>();
            }
            else
            {
                State = SimpleIoc.Default.GetInstance<LandingViewModel>();
            }
        }

        /// <summary>
        /// OpenPage already calls ChangeState when it fails, so no fallback is needed after it
        /// returns false.
        /// </summary>
        private void OpenAddOnPage(OpenAddOnPage obj)
        {
            if (_componentService.GetPendingComponentList().Count > 0)
            {
                State = SimpleIoc.Default.GetInstance<RecoveryComponentViewModel>();
            }
            else
            {
                if (OpenPage(obj.Product, obj.Version))
                {
                    State = SimpleIoc.Default.GetInstance<AddOnViewModel>();
                }
            }
        }

        private void OpenCustomizePage(OpenCustomizePage obj)
        {
            if (_componentService.GetPendingComponentList().Count > 0)
            {
                State = SimpleIoc.Default.GetInstance<RecoveryComponentViewModel>();
            }
            else
            {
                if (OpenPage(obj.Product, obj.Version))
                {
                    State = SimpleIoc.Default.GetInstance<CustomizationViewModel>();

                    // Duplicate component names are dropped, for example ["A","A","B"] becomes
                    // ["A","B"]. Installation runs on a background task so this handler returns
                    // right after showing the customization page.
                    var uniqueComponents = obj.Components.Distinct().ToList();
                    if (uniqueComponents.Count > 0)
                    {
                        Task.Factory.StartNew(() => { _componentService.InstallLatestComponents(_productService.SelectedVersion.ProductLabel, uniqueComponents, SortType.ShowInUi); });
                    }
                }
            }
        }

        private void OpenViaDoubleClick(Options obj)
        {
            if (_componentService.GetPendingComponentList().Count > 0)
            {
                State = SimpleIoc.Default.GetInstance<RecoveryComponentViewModel>();
            }
            else
            {
                SwitchToAddOnPage(obj.Path);

            }
        }

        /// <summary>
        /// The external path is handed to the add-on page before it becomes State, so the page
        /// already holds the path when bound.
        /// </summary>
        private void SwitchToAddOnPage(string path)
        {
            var addOnPage = SimpleIoc.Default.GetInstance<AddOnViewModel>();
            addOnPage.UpdateExternalComponentPath(path);
            State = addOnPage;
        }

        /// <summary>
        /// Picks the product source. The literal value of SourceMode.Local means the default path,
        /// an existing file means that file's directory, and anything else means the default page
        /// with no install. A failure while reading the product list is only logged, and the code
        /// continues with whatever AvailableProducts then holds.
        /// </summary>
        private void StartFullInstallation(FullInstall obj)
        {
            if (_componentService.GetPendingComponentList().Count > 0)
            {
                State = SimpleIoc.Default.GetInstance<RecoveryComponentViewModel>();
            }
            else
            {
                if (obj.Source == SourceMode.Local.ToString())
                {
                    try
                    {
                        _productService.UpdateProductList(_productService.DefaultPathUri.LocalPath);
                    }
                    catch (Exception ex)
                    {
                        Logging.UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                    }
                }
                else if (File.Exists(obj.Source))
                {
                    try
                    {
                        _productService.UpdateProductList(Path.GetDirectoryName(obj.Source));
                    }
                    catch (Exception ex)
                    {
                        Logging.UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                    }
                }
                else
                {
                    ChangeState();
                    return;
                }

                var products = _productService.AvailableProducts;
                // Products are matched by name and versions by their string form. If several
                // versions match, Last picks the final one in the list.
                if (products.Where(x => x.Name.Equals(obj.Product)).ToList().Count > 0)
                {
                    var vers = _productService.GetVersionList(products.First(x => x.Name.Equals(obj.Product)));
                    var getVerion = vers.Where(x => x.Version.ToString() == obj.Version).ToList();
                    if (getVerion.Count > 0)
                    {
                        var product = vers.Last(x => x.Version.ToString() == obj.Version);
                        // No install starts if this product label is already known to the handler,
                        // or if any known product has the same version string. In either case the
                        // default page is shown instead.
                        if (_productHandler.AvailableProducts.Products.ContainsKey(product.ProductLabel)
                            || _productHandler.AvailableProducts.Products.Count(x => x.Value.Version.Equals(obj.Version)) > 0)
                        {
                            ChangeState();
                            return;
                        }
                        // The handler calls below read SelectedVersion and LocalRepositoryPathUri
                        // from the product service after this call has set it up for the chosen
                        // label.
                        _productService.CreateService(product.ProductLabel);
                        if (_productHandler.IsProductMinRequirementFullFilled(product.MeiMinimumInstalledVersion))
                        {
                            _productHandler.InsertProductInfoIntoDb(_productService.LocalRepositoryPathUri.LocalPath, _productService.SelectedVersion.ProductLabel);
                            _productHandler.UpdateInstallLanguageList(_productService.SelectedVersion.ProductLabel, obj.Languages.ToList());
                            _productHandler.InstallationType = InstallationType.FullInstall;
                            // The page is set before the background install starts. If the
                            // component service raises ExecutionStartedEvent, State then moves to
                            // ProgressViewModel.
                            State = SimpleIoc.Default.GetInstance<CustomizationViewModel>();
                            Task.Factory.StartNew(() => { _componentService.InstallFullProduct(_productService.SelectedVersion.ProductLabel); });
                            return;
                        }
                    }
                }
                // Reached only when no install is started, so State moves to the recovery or
                // landing page.
                ChangeState();
            }
        }

        private void SubScribeEvents()
        {
            _componentService.ExecutionStartedEvent += _componentService_ExecutionStartedEvent;
            _componentService.ExecutionCompletedEvent += ComponentService_ExecutionCompletedEvent;
            _componentService.MSIInstallerProgressEvent += ComponentServiceMsiInstallerProgressEvent;
            _componentService.RebootRequiredComponentEvent += ComponentService_RebootRequiredComponentEvent;
        }
        /// <summary>
        /// Completion only refreshes the handler's component status; the shown page does not change
        /// here.
        /// </summary>
        private void ComponentService_ExecutionCompletedEvent(object sender, EventArgs e)
        {
            _productHandler.UpdateProductComponentsStatus();
        }

        /// <summary>
        /// Dispatcher.Invoke runs the dialog on the UI thread and blocks the raising thread until
        /// the user answers. Answering Yes restarts the machine with no delay through the shutdown
        /// command.
        /// </summary>
        void ComponentService_RebootRequiredComponentEvent(object sender, RebootRequiredEventArgs e)
        {
            var message = MainViewStrings.RestartRequest;
            Application.Current.Dispatcher.Invoke(() =>
            {
                var popup = SimpleIoc.Default.GetInstance<PopupWindowViewModel>();
                var messageViewModel = SimpleIoc.Default.GetInstance<MessageViewModel>();
                messageViewModel.Message = message;
                popup.UpdateState(messageViewModel);
                popup.UpdateView(MessageBoxOption.YesNo);
                popup.OkBtnName = SharedStrings.Yes;
                popup.CancelBtnName = MainViewStrings.NoRestartLater;
                popup.DialogTitle = SharedStrings.Warning;

                if (WindowPoPUpService.Service.OpenDialog(popup) == MessageBoxResult.Yes)
                {
                    Process.Start("ShutDown", "/r /t 0");
                }
            });
        }

        private void UnSubScribeEvents()
        {
            _componentService.ExecutionStartedEvent -= _componentService_ExecutionStartedEvent;
            _componentService.MSIInstallerProgressEvent -= ComponentServiceMsiInstallerProgressEvent;
            _componentService.RebootRequiredComponentEvent -= ComponentService_RebootRequiredComponentEvent;
            _componentService.ExecutionCompletedEvent -= ComponentService_ExecutionCompletedEvent;
        }
        /// <summary>
        /// Cleanup removes MainViewModel from the container and detaches the component service
        /// handlers added in SubScribeEvents.
        /// </summary>
        public override void Cleanup()
        {
            SimpleIoc.Default.Unregister<MainViewModel>();
            UnSubScribeEvents();
        }
        /// <summary>
        /// The user's answer is written back to e.Result, so the component service can read the
        /// choice once this handler returns.
        /// </summary>
        private void ComponentServiceMsiInstallerProgressEvent(object sender, MsiProgressEventArgs e)
        {
            var result = Helper.PopUp.Custom(e.Message, GetMsiProgressEventTitle(e.ProgressEventType), e.Option, Helper.PopUpType.MessageBox);
            e.Result = result;
        }

        /// <summary>
        /// Maps the three known MSI event kinds to translated titles; any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string GetMsiProgressEventTitle(MsiProgressEventType e)
        {
            switch (e)
            {
                case MsiProgressEventType.Message:
                    return MainViewStrings.InstallerMessage;
                case MsiProgressEventType.Warning:
                    return MainViewStrings.InstallerWarning;
                case MsiProgressEventType.Error:
                    return MainViewStrings.InstallerError;
                default:
                    throw new ArgumentOutOfRangeException(nameof(e), e, null);
            }

        }
        /// <summary>
        /// Any execution start switches to the progress page, whatever page was showing.
        /// </summary>
        private void _componentService_ExecutionStartedEvent(object sender, EventArgs e)
        {
            State = SimpleIoc.Default.GetInstance<ProgressViewModel>();
        }
        #endregion

        #region Properties

        public RelayCommand ControlLoaded
        {
            get => _userControlLoaded ?? (_userControlLoaded = new RelayCommand(UserControlLoaded));
            set => _userControlLoaded = value;
        }

        public bool MainWindowClosing { get; set; }

        /// <summary>
        /// Trace: starting from null, setting A gives history [null] and current A. Then setting B
        /// gives [null, A] and current B. Setting A again removes A from the history and adds B,
        /// giving [null, B] with current A. Assigning the current page again adds it to its own
        /// history.
        /// </summary>
        public ViewModelBase State
        {
            get => _state;
            set
            {
                if (_stateList.Contains(value))
                {
                    _stateList.Remove(value);
                }

                _activatedViewModels.Add(value);

                if (!_stateList.Contains(_state))
                {
                    _stateList.Add(_state);
                }

                _state = value;

                RaisePropertyChanged("State");
            }
        }

        /// <summary>
        /// Succeeds only for an installed product whose Id and Version both match. It prepares the
        /// product service in Modify mode and then requires the specification file at
        /// LocalRepository/productId/ProductSpecification. On any failure it shows the default page
        /// itself and returns false.
        /// </summary>
        private bool OpenPage(string productId, string version)
        {
            if (_productHandler.AvailableProducts.Products.Count(x => x.Value.Id == productId && x.Value.Version == version) < 1)
            {
                ChangeState();
                return false;
            }

            var productInfo =
                    _productHandler.AvailableProducts.Products.First(
                        x => x.Value.Id == productId && x.Value.Version == version);
            _productService.UpdateServiceBasicRequirements(productInfo.Value.InstallationPath, InstallationType.Modify);
            _productService.CreateService(productInfo.Key);
            if (!File.Exists(Path.Combine(_productService.LocalRepositoryPathUri.LocalPath, _productService.SelectedProduct.Id, _productService.SelectedVersion.ProductSpecification)))
            {
                ChangeState();
                return false;
            }
            return true;
        }
        #endregion

        #region Method

        /// <summary>
        /// Needs at least one history entry, because Last throws InvalidOperationException on an
        /// empty list. A null entry (the startup placeholder) or the landing page resets all
        /// navigation to a fresh landing page.
        /// </summary>
        public void GoToLastState()
        {
            var state = _stateList.Last();

            if (state == null || state.GetType() == typeof(LandingViewModel))
            {
                SwitchState<LandingViewModel>();
            }
            else
            {
                state.EnableNextBtn = false;
                // Runs on a background task. It assigns _state directly, bypassing the State
                // setter, so neither list gains entries. If the current page has the same type as
                // the popped entry, it goes one step further back. Next is disabled on the popped
                // page for a custom install of products, enabled for a full install, and enabled
                // for other page types.
                Task.Factory.StartNew(() =>
                {
                    _stateList.Remove(state);
                    _state = State.GetType().Name == state.GetType().Name ? _stateList.Last() : state;
                    if (_state.GetType() == typeof(InstallProductsViewModel) &&
                        _productService.InstallationType == InstallationType.CustomInstall)
                    {
                        state.EnableNextBtn = false;
                    }
                    else if (_state.GetType() == typeof(InstallProductsViewModel))
                    {
                        if (_productService.InstallationType == InstallationType.FullInstall)
                        {
                            state.EnableNextBtn = true;
                        }
                    }
                    else
                    {
                        state.EnableNextBtn = true;
                    }
                    RaisePropertyChanged("State");
                });
            }
        }

        /// <summary>
        /// Everything is cleared before view models are registered again, and only then is T
        /// resolved and made the current page.
        /// </summary>
        public void SwitchState<T>() where T : ViewModelBase
        {
            ClearAllStates();
            ViewModelLocator.RegisterViewModels();
            State = SimpleIoc.Default.GetInstance<T>();
        }

        /// <summary>
        /// Setting the MainWindowTitle changes the title in the main window xaml
        /// </summary>
        public string MainWindowTitle
        {
            get => _title;

            set
            {
                _title = value;

                RaisePropertyChanged("MainWindowTitle");
            }
        }
        /// <summary>
        /// _state is cleared without raising PropertyChanged, so the view keeps the old page until
        /// State is assigned again.
        /// </summary>
        public void ClearAllStates()
        {
            ViewModelLocator.CleanUpViewModels();

            _stateList.Clear();
            _activatedViewModels.Clear();

            _state = null;
        }

        /// <summary>
        /// Cleans up only the first activated instance of T, removes every instance of T from the
        /// activated list, and registers T again. If T was never activated, only _state is cleared.
        /// </summary>
        public void ClearState<T>() where T : ViewModelBase
        {
            _state = null;

            if (_activatedViewModels.Count(state => state.GetType() == typeof(T)) != 0)
            {
                _activatedViewModels
                    .Where(state => state.GetType() == typeof(T)).Select(state => state).ToList()[0].Cleanup();
                _activatedViewModels.RemoveAll(state => state.GetType() == typeof(T));
                SimpleIoc.Default.Register<T>();
            }
        }

        /// <summary>
        /// On Yes, MainWindowClosing is set before the current page's CloseCurrentState runs, which
        /// by default shuts the application down. On No, the close is cancelled.
        /// </summary>
        protected virtual void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var result = Helper.PopUp.Warning(MainViewStrings.CloseWarning, MessageBoxOption.YesNo, Helper.PopUpType.MessageBox);

            if (result == MessageBoxResult.Yes)
            {
                MainWindowClosing = true;
                State.CloseCurrentState();
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void UserControlLoaded()
        {
        }

        #endregion

    }
}
