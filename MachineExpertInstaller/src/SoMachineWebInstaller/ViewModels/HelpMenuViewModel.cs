/*
 * Runs the installer's help menu. It exposes relay commands for online help, help download, the
 * about box, settings, the offer-code dialog, open-source licenses and the full-software download,
 * along with translated menu labels and a cloud-connection indicator. Three timers poll shared
 * state. A 100 ms thread-pool timer shows or hides the selected task per view, a one-second
 * dispatcher timer re-checks the server and sets LabelColor and ToolTip, and another one-second
 * dispatcher timer sets page flags from StateService.State. A LabelColor change triggers
 * UpdateView, which refreshes the install or offline-medium view. Product-handler and
 * component-service events show result pop-ups and switch views; Cleanup detaches these handlers.
 */
using CommandLine;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using HelpStandardizationBrick;
using Logging;
using Microsoft.Win32;
using JaldeMex.BrandIdentity.AboutBox;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.DTOs;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Utilities;
using SoMachineWebInstaller.Helper;
using SoMachineWebInstaller.Models;
using SoMachineWebInstaller.Services;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Threading;
using SoMachineWebInstaller.WindowPopUp;
using Resources = SoMachineWebInstaller.Translations.HelpMenuStrings;
using Shared = SoMachineWebInstaller.Translations.SharedStrings;
using SharedEngine = JaldeMex.Installer.Engine.Shared;

namespace SoMachineWebInstaller.ViewModels
{
    public class HelpMenuViewModel : StateViewModel
    {
        #region Private properties
        /// <summary>
        /// Fires on the dispatcher every second; OnTimerTick stops it while the server is queried
        /// and starts it again once the indicator is set.
        /// </summary>
        private DispatcherTimer _internetConnectionStatusTimer;
        private DispatcherTimer _advancedSettingsShowTimer;
        /// <summary>
        /// A System.Timers.Timer, so Elapsed runs on a thread-pool thread; it is stopped when an
        /// upgrade or downgrade starts and started again when that update completes.
        /// </summary>
        private System.Timers.Timer _offlineMediumObserverTimer;

        /// <summary>
        /// Backing field for LabelColor, whose setter skips equal values, so only a real color
        /// change reaches HelpMenuViewModel_PropertyChanged and UpdateView.
        /// </summary>
        protected Brush Color;
        private string _tooltip;
        private string _selectedTask;
        private bool _isLandingPage;
        private bool _showOrHideSelectedTask;
        private bool _isCustomizePage;
        private bool _enableOlhDownload;

        private RelayCommand _downloadFullSoftware;
        private RelayCommand _aboutBoxCommand;
        private RelayCommand _openHelpCommand;
        private RelayCommand _downloadHelpCommand;
        private RelayCommand _openSettings;
        private RelayCommand _showOpenSourceLicenses;
        private RelayCommand _enterLocalOfferCode;

        private IProductService _productService;
        /// <summary>
        /// False until the first successful server response; written by OnTimerTick and Offline,
        /// read by UpdateView to choose between online and offline refreshes.
        /// </summary>
        private bool _isInternetConnectionAvailable;

        private readonly IDownloadService _downloadManagerService;
        private bool _isReleaseVersion;
        private readonly IProductHandler _productHandler;
        private readonly ComponentService _componentService;

        private string _settingsTranslation;
        private string _downloadOnlineHelpTranslation;
        private string _downloadFullSoftwareVersionTranslation;
        private string _localOfferCodeTranslation;
        private string _helpTranslation;
        private string _openSourceLicensesTranslation;
        private string _aboutTranslation;
        #endregion

        #region Public properties
        /// <summary>
        /// Raises PropertyChanged on every set, even with an unchanged value, so the 100 ms
        /// observer raises it about ten times a second; HelpMenuViewModel_PropertyChanged sees each
        /// of these and returns because the name is not LabelColor.
        /// </summary>
        public bool ShowOrHideSelectedTask
        {
            get { return _showOrHideSelectedTask; }
            set
            {
                _showOrHideSelectedTask = value;
                RaisePropertyChanged("ShowOrHideSelectedTask");
            }
        }

        /// <summary>
        /// Overwritten each second by OnTimerTick from _productService.InstallationType, so a value
        /// set by the upgrade or downgrade handlers holds only until the next tick reads the
        /// service again.
        /// </summary>
        public string SelectedTask
        {
            get { return _selectedTask; }
            set
            {
                _selectedTask = value;
                RaisePropertyChanged("SelectedTask");
            }
        }

        /// <summary>
        /// The indicator is put into its gray, not-connected state before the timers start, and the
        /// PropertyChanged handler is attached only afterwards, so this first LabelColor assignment
        /// does not reach UpdateView.
        /// </summary>
        public HelpMenuViewModel(IProductService productService,
                                 IDownloadService downloadManagerService,
                                 IProductHandler productHandler,
                                 ComponentService componentService)
            : base()
        {
            _componentService = componentService;
            _productService = productService;
            _productHandler = productHandler;
            _downloadManagerService = downloadManagerService;

            ShowOrHideSelectedTask = false;
            LabelColor = Brushes.Gray;
            ToolTip = Resources.NotConnectedCloudServer;

            StartTimers();

            PropertyChanged += HelpMenuViewModel_PropertyChanged;
            SubscribeProductHandlerEvents();
        }

        private void StartTimers()
        {
            // Setting Enabled to true already starts the timer; the Start call below leaves it
            // running.
            _offlineMediumObserverTimer = new System.Timers.Timer { Interval = 100, Enabled = true };
            _offlineMediumObserverTimer.Elapsed += _offlineMediumObserverTimer_Elapsed;
            _offlineMediumObserverTimer.Start();

            _internetConnectionStatusTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _internetConnectionStatusTimer.Tick += OnTimerTick;
            _internetConnectionStatusTimer.Start();

            _advancedSettingsShowTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _advancedSettingsShowTimer.Tick += AdvancedSettingsShowTimer_Tick;
            _advancedSettingsShowTimer.Start();
        }

        /// <summary>
        /// Resolves IProductService from the default container on every tick, so _productService
        /// follows the container's current instance rather than the one passed to the constructor.
        /// </summary>
        private void _offlineMediumObserverTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _productService = SimpleIoc.Default.GetInstance<IProductService>();

            var currentView = StateService.State;
            if (currentView == null)
            {
                return;
            }

            // Exact type comparison: a view model derived from one of these four types falls into
            // the else branch and shows the selected task.
            if (currentView.GetType() == typeof(LandingViewModel) || currentView.GetType() == typeof(InstallationFinishedViewModel) || currentView.GetType() == typeof(RecoveryComponentViewModel) || currentView.GetType() == typeof(SettingsViewModel))
            {
                ShowOrHideSelectedTask = false;
                StateViewModel.StateService.MainWindowTitle = Shared.SoMachineTitle;
            }
            else
            {
                ShowOrHideSelectedTask = true;
            }
        }

        private void SubscribeProductHandlerEvents()
        {
            // Downgrade and upgrade completion share one handler; both carry
            // UpdateProductEventArgs.
            _productHandler.DowngradeProcessCompletedEvent += ProductUpdateCompletedEvent;
            _productHandler.UpgradeCompletedEvent += ProductUpdateCompletedEvent;
            _productHandler.ProductUninstallationCompletedEvent += ProductHandler_ProductUninstallationCompletedEvent;
            _productHandler.DowngradeProcessStartedEvent += ProductHandler_DowngradeProcessStartedEvent;
            _productHandler.UpgradeProcessStartedEvent += ProductHandler_UpgradeProcessStartedEvent;
            _productHandler.AskSharedComponentsUninstallationConfirmationEvent += ProductHandlerAskSharedComponentsUninstallationConfirmationEvent;
            _componentService.PendingActionsCompletedEvent += _componentService_PendingActionsCompletedEvent;
        }

        /// <summary>
        /// A successful pending-actions run returns to the landing view; a failed one goes to the
        /// recovery view after the message is acknowledged.
        /// </summary>
        private void _componentService_PendingActionsCompletedEvent(object sender, ProcessCompletedEventArgs e)
        {
            if (e.IsProcessCompleted)
            {
                PopUp.Info(Resources.ProcessCompletedSuccessfully, MessageBoxOption.Ok, PopUpType.MessageBox);
                StateService.SwitchState<LandingViewModel>();
            }
            else
            {
                PopUp.Info(Resources.PendingActionsNotSuccessfully, MessageBoxOption.Ok, PopUpType.MessageBox);
                StateService.SwitchState<RecoveryComponentViewModel>();
            }
        }

        private void UnSubscribeProductHandlerEvents()
        {
            _productHandler.DowngradeProcessCompletedEvent -= ProductUpdateCompletedEvent;
            _productHandler.UpgradeCompletedEvent -= ProductUpdateCompletedEvent;
            _productHandler.ProductUninstallationCompletedEvent -= ProductHandler_ProductUninstallationCompletedEvent;
            _productHandler.DowngradeProcessStartedEvent -= ProductHandler_DowngradeProcessStartedEvent;
            _productHandler.UpgradeProcessStartedEvent -= ProductHandler_UpgradeProcessStartedEvent;
            _productHandler.AskSharedComponentsUninstallationConfirmationEvent -= ProductHandlerAskSharedComponentsUninstallationConfirmationEvent;
            _componentService.PendingActionsCompletedEvent -= _componentService_PendingActionsCompletedEvent;
        }

        /// <summary>
        /// Removes this type's registration from the default container, detaches the property and
        /// product-handler subscriptions, and stops the advanced-settings timer.
        /// </summary>
        public override void Cleanup()
        {
            SimpleIoc.Default.Unregister<HelpMenuViewModel>();
            PropertyChanged -= HelpMenuViewModel_PropertyChanged;
            UnSubscribeProductHandlerEvents();

            _offlineMediumObserverTimer.Elapsed -= _offlineMediumObserverTimer_Elapsed;
            _advancedSettingsShowTimer.Tick -= AdvancedSettingsShowTimer_Tick;
            _advancedSettingsShowTimer.Stop();
        }

        private void ProductHandlerAskSharedComponentsUninstallationConfirmationEvent(object sender, SharedComponentsUninstallationEventArgs e)
        {
            // Each name is appended after a space and a line break, so names A and B give " \r\nA
            // \r\nB" on Windows, listing one component per line under the warning text; an empty
            // list adds nothing.
            var productNames = e.SharedComponents.Select(c => c.Name).Aggregate(string.Empty, (current, product) => current + " " + Environment.NewLine + product);
            var message = Resources.SharedComponentUninstallation + productNames;

            // The Yes/No answer goes back through e.Response to whatever raised the event, so it
            // must be set before this handler returns.
            e.Response = PopUp.Warning(message, MessageBoxOption.YesNo, PopUpType.MessageBox) == MessageBoxResult.Yes;
        }

        private void ProductHandler_ProductUninstallationCompletedEvent(object sender, ProductUninstallationCompletedEventArgs e)
        {
            if (e.IsUninstallationCompleted)
            {
                PopUp.Info(Shared.UninstallationCompletedSuccessfully, MessageBoxOption.Ok, PopUpType.MessageBox);

                StateService.SwitchState<LandingViewModel>();
            }
            else
            {
                PopUp.Info(Shared.UninstallationNotCompletedSuccessfully, MessageBoxOption.Ok, PopUpType.MessageBox);
                StateService.SwitchState<RecoveryComponentViewModel>();
            }
        }

        /// <summary>
        /// Loads basic info for the new product label before either outcome is shown. On success
        /// the progress and finished states are cleared and the language-selection view is set
        /// directly. On failure the title is cleared and the recovery view is shown. In both cases
        /// the observer timer, stopped when the process started, runs again.
        /// </summary>
        private void ProductUpdateCompletedEvent(object sender, UpdateProductEventArgs e)
        {
            _productHandler.GetBasicProductInfo(e.NewProductLabel);

            if (e.IsActionSucceed)
            {
                StateService.ClearState<ProgressViewModel>();
                StateService.ClearState<InstallationFinishedViewModel>();
                StateService.State = SimpleIoc.Default.GetInstance<SelectLanguageViewModel>();
                SelectedTask = TypeConverter.GetProcessType(InstallationType.Install);
                StateService.MainWindowTitle = Shared.SoMachineTitle;
                PopUp.Info(Resources.ProductSuccessfullyUpdated, MessageBoxOption.Ok, PopUpType.MessageBox);
            }
            else
            {
                PopUp.Info(Resources.ProductNotSuccessfullyUpdated, MessageBoxOption.Ok, PopUpType.MessageBox);
                StateService.MainWindowTitle = string.Empty;
                StateService.SwitchState<RecoveryComponentViewModel>();
            }
            _offlineMediumObserverTimer.Start();
        }

        /// <summary>
        /// Stops the 100 ms observer so it cannot reset the title or selected-task visibility while
        /// the upgrade runs.
        /// </summary>
        private void ProductHandler_UpgradeProcessStartedEvent(object sender, UpgradeProcessStartedEventArgs e)
        {
            _offlineMediumObserverTimer.Stop();
            StateService.MainWindowTitle = Shared.SoMachineTitle;
            SelectedTask = TypeConverter.GetProcessType(InstallationType.Install);
        }

        /// <summary>
        /// Same as the upgrade start, but loads info for the old product label and reports the task
        /// as a reinstall.
        /// </summary>
        private void ProductHandler_DowngradeProcessStartedEvent(object sender, DowngradeProcessStartedEventArgs e)
        {
            _offlineMediumObserverTimer.Stop();
            _productHandler.GetBasicProductInfo(e.OldProductLabel);
            StateService.MainWindowTitle = Shared.SoMachineTitle;
            SelectedTask = TypeConverter.GetProcessType(InstallationType.Reinstall);
        }

        /// <summary>
        /// Runs for every property change of this view model on a thread-pool task. It only acts
        /// when LabelColor changed and the current view is the install or offline-medium view.
        /// </summary>
        private void HelpMenuViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Task.Factory.StartNew(async () =>
            {
                if (StateService.State == null)
                {
                    return;
                }

                if (!e.PropertyName.Equals("LabelColor"))
                {
                    return;
                }

                if (StateService.State.GetType() == typeof(InstallProductsViewModel) ||
                    StateService.State.GetType() == typeof(CreateOfflineMediumViewModel))
                    await UpdateView();
            });
        }

        /// <summary>
        /// Chooses the refresh from source mode and connection. In cloud mode while connected,
        /// either view updates its label and then reloads online. In cloud mode while offline, only
        /// the offline-medium view refreshes offline. In any other mode, the install view switches
        /// its offline-source labels by connection and the offline-medium view refreshes offline.
        /// </summary>
        private async Task UpdateView()
        {
            var currentState = StateService.State;
            switch (_productService.SourceMode)
            {
                case SourceMode.CloudMode:
                    if (_isInternetConnectionAvailable)
                    {
                        if (currentState.GetType() == typeof(InstallProductsViewModel))
                        {
                            ((InstallProductsViewModel)StateService.State).UpdateLabel();
                            await UpdateProductList();
                        }
                        else
                        {
                            if (currentState.GetType() == typeof(CreateOfflineMediumViewModel))
                            {
                                ((CreateOfflineMediumViewModel)StateService.State).UpdateLabel();
                                await UpdateProductList();
                            }
                        }
                    }
                    else if (!_isInternetConnectionAvailable)
                    {
                        if (currentState.GetType() == typeof(CreateOfflineMediumViewModel))
                        {
                            ((CreateOfflineMediumViewModel)StateService.State).OfflineRefresh();
                        }
                    }
                    break;
                default:

                    if (currentState.GetType() == typeof(InstallProductsViewModel))
                    {
                        InstallProductsViewModel val = (InstallProductsViewModel)StateService.State;
                        if (_isInternetConnectionAvailable)
                        {
                            val.UpdateOfflineSourceModeLabels();
                        }
                        else
                        {
                            val.EnableOfflineSourceModelLabels();
                        }
                    }
                    else if (currentState.GetType() == typeof(CreateOfflineMediumViewModel))
                    {
                        ((CreateOfflineMediumViewModel)StateService.State).OfflineRefresh();
                    }
                    break;
            }
        }

        /// <summary>
        /// The install view's OnlineRefresh is awaited; the offline-medium view's OnlineRefresh is
        /// called without waiting for its completion.
        /// </summary>
        private async Task UpdateProductList()
        {
            if (StateService.State.GetType() == typeof(InstallProductsViewModel)
                || StateService.State.GetType() == typeof(CreateOfflineMediumViewModel))
            {
                if (StateService.State.GetType() == typeof(InstallProductsViewModel))
                {
                    await ((InstallProductsViewModel)StateService.State).OnlineRefresh();
                }
                else if (StateService.State.GetType() == typeof(CreateOfflineMediumViewModel))
                {
                    ((CreateOfflineMediumViewModel)StateService.State).OnlineRefresh();
                }
            }
        }

        /// <summary>
        /// Once a second, derives the menu flags from the current view; EnableOlhDownload turns
        /// false only while the settings view is shown.
        /// </summary>
        private void AdvancedSettingsShowTimer_Tick(object sender, EventArgs e)
        {
            if (StateService.State == null)
            {
                return;
            }

            IsLandingPage = StateService.State.GetType() == typeof(LandingViewModel);
            IsCustomizePage = StateService.State.GetType() == typeof(CustomizationViewModel);
            EnableOlhDownload = StateService.State.GetType() != typeof(SettingsViewModel);
        }

        public bool IsLandingPage
        {
            get { return _isLandingPage; }
            set
            {
                _isLandingPage = value;
                RaisePropertyChanged("IsLandingPage");
            }
        }

        public bool IsCustomizePage
        {
            get { return _isCustomizePage; }
            set
            {
                _isCustomizePage = value;
                RaisePropertyChanged("IsCustomizePage");
            }
        }

        public bool EnableOlhDownload
        {
            get { return _enableOlhDownload; }
            set
            {
                _enableOlhDownload = value;
                RaisePropertyChanged("EnableOlhDownload");
            }
        }
        #endregion

        #region TimerTick
        /// <summary>
        /// Gets or sets the LabelColor.
        /// </summary>
        public Brush LabelColor
        {
            get { return Color; }
            set
            {
                // Equals compares the brush references; Brushes.Gray and Brushes.LawnGreen return
                // cached instances, so a steady connection state raises no change.
                if (Equals(Color, value))
                    return;
                Color = value;
                RaisePropertyChanged("LabelColor");
            }
        }

        /// <summary>
        /// This will give more explanation of the flag
        /// </summary>
        public string ToolTip
        {
            get { return _tooltip; }
            set
            {
                _tooltip = value;
                RaisePropertyChanged("ToolTip");
            }
        }

        /// <summary>
        /// This is going to show whether the internet service is available or not
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            // The work runs on a thread-pool task so a slow server check does not block the
            // dispatcher. The timer is stopped first so no new tick fires until this check
            // restarts it.
            Task.Factory.StartNew(() =>
            {
                _internetConnectionStatusTimer.Stop();
                // Re-reading the resource strings each tick lets the menu labels follow a change
                // of resource culture within about a second.
                SettingsTranslation = Resources.Settings;
                DownloadOnlineHelpTranslation = Resources.DownloadOnlineHelp;
                DownloadFullSoftwareVersionTranslation = Resources.DownloadFullSoftwareVersion;
                LocalOfferCodeTranslation = Resources.LocalOfferCode;
                HelpTranslation = Resources.Help;
                OpenSourceLicensesTranslation = Resources.OpenSourceLicenses;
                AboutTranslation = Resources.About;
                SelectedTask = TypeConverter.GetProcessType(_productService.InstallationType);
                // A gray-to-green change here raises LabelColor and triggers UpdateView; further
                // green ticks raise nothing. A failed check goes through Offline, so green-to-gray
                // also triggers a refresh.
                if (_downloadManagerService.GetServerResponse())
                {
                    _isInternetConnectionAvailable = true;
                    LabelColor = Brushes.LawnGreen;
                    ToolTip = Resources.ConnectedCloudServer;
                    _internetConnectionStatusTimer.Start();
                }
                else
                {
                    Offline();
                    _internetConnectionStatusTimer.Start();
                }
            });
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each command is created lazily on first read and cached in its field; the setter can
        /// replace it.
        /// </summary>
        public RelayCommand OpenOnlineHelp
        {
            get { return _openHelpCommand ?? (_openHelpCommand = new RelayCommand(OpenHelp)); }
            set { _openHelpCommand = value; }
        }
        public RelayCommand DownloadOnlineHelp
        {
            get { return _downloadHelpCommand ?? (_downloadHelpCommand = new RelayCommand(OpenHelpManagement)); }
            set { _downloadHelpCommand = value; }
        }
        public RelayCommand OpenAbout
        {
            get { return _aboutBoxCommand ?? (_aboutBoxCommand = new RelayCommand(OpenAboutBox)); }
            set { _aboutBoxCommand = value; }
        }
        public RelayCommand DownloadFullSoftware
        {
            get { return _downloadFullSoftware ?? (_downloadFullSoftware = new RelayCommand(DownloadSoftware)); }
            set { _downloadFullSoftware = value; }
        }
        public RelayCommand EnterLocalOfferCode
        {
            get { return _enterLocalOfferCode ?? (_enterLocalOfferCode = new RelayCommand(EnterLoc)); }
            set { _enterLocalOfferCode = value; }
        }
        public RelayCommand OpenSettings
        {
            get { return _openSettings ?? (_openSettings = new RelayCommand(OpenSettingsPage)); }
            set { _openSettings = value; }
        }

        public RelayCommand ShowOpenSourceLicenses
        {
            get { return _showOpenSourceLicenses ?? (_showOpenSourceLicenses = new RelayCommand(ShowOpenSourceLicenseInformationHtml)); }
            set { _showOpenSourceLicenses = value; }
        }


        public bool IsReleaseVersion
        {
            get { return _isReleaseVersion; }
            set
            {
                _isReleaseVersion = value;
                RaisePropertyChanged("IsReleaseVersion");
            }
        }

        /// <summary>
        /// Shows the offer-code view in the popup with OK and Cancel. Closing with Cancel, or with
        /// no result, changes nothing. Otherwise, components are unlocked with the validated code
        /// only when the current view is the customization view.
        /// </summary>
        private static void EnterLoc()
        {
            var locViewModel = SimpleIoc.Default.GetInstance<LocViewModel>();
            var popupWindowViewModel = SimpleIoc.Default.GetInstance<PopupWindowViewModel>();

            popupWindowViewModel.UpdateState(locViewModel);

            popupWindowViewModel.UpdateView(MessageBoxOption.OkCancel);
            popupWindowViewModel.DialogTitle = SoMachineWebInstaller.Translations.SharedStrings.EnterLocalOfferCode;

            var result = WindowPoPUpService.Service.OpenDialog(popupWindowViewModel);

            if (result == MessageBoxResult.None || result == MessageBoxResult.Cancel)
            {
                return;
            }

            if (StateService.State is CustomizationViewModel)
            {
                ((CustomizationViewModel)StateService.State).UnlockComponents(locViewModel.ValidLoc);
            }
        }

        /// <summary>
        /// The server check runs synchronously on the caller's thread. On a response the
        /// offline-medium view becomes the current state; otherwise a warning is shown and the view
        /// stays.
        /// </summary>
        private void DownloadSoftware()
        {
            if (_downloadManagerService.GetServerResponse())
            {
                StateService.State = SimpleIoc.Default.GetInstance<CreateOfflineMediumViewModel>();
            }
            else
            {
                PopUp.Warning(Resources.UnableToConnectToServerDownloadNotPossible, MessageBoxOption.Ok, PopUpType.MessageBox);
            }
        }

        /// <summary>
        /// Builds the about dialog from the installed version read through the MSI helper.
        /// Afterwards the logo and license info are cleared on the model, and the dialog opens
        /// modal at 400 by 400, hidden from the taskbar.
        /// </summary>
        private void OpenAboutBox()
        {
            var copyrightInfo = new CopyrightInfo("Example Vendor", "2019");

            var meiVersion = JaldeMex.Installer.Engine.MsiSeviceHandler.MsiHandlerUtilityMethods.GetMeiInstalledVersion();

            var software = new SoftwareInfo("Machine Expert Installer", meiVersion,
                new Uri("pack://application:,,,/BrandIdentity.DemoViews;component/Resources/sample-logo-1.png"),
                copyrightInfo)
            {
                Description = "",
                ProductImageUri =
                    new Uri("pack://application:,,,/Resources/resources-productimage-3.png")
            };

            var model = new AboutViewModel(software)
            {
                SoftwareInfo = { LogoUri = null },
                LicenseInfo = null
            };

            var aboutWindow = new AboutDialog();
            aboutWindow.SetModel(model);
            aboutWindow.Title = Resources.AboutMEI;
            aboutWindow.Height = 400;
            aboutWindow.Width = 400;
            aboutWindow.ShowInTaskbar = false;

            aboutWindow.ShowDialog();
        }

        /// <summary>
        /// Opens a fixed help page address through the shell's default handler.
        /// </summary>
        private void OpenHelp()
        {
            Process.Start("https://product-help.vendor.example/Machine%20Expert/V1.1/en/Installer/index.htm?rhmapid=D_SE_0087996");
        }

        /// <summary>
        /// Opens the help-management window for the selected version. Exceptions are logged at Info
        /// level and swallowed, so a failure leaves the menu usable.
        /// </summary>
        public void OpenHelpManagement()
        {
            try
            {
                // Reads the 32-bit registry view of the local machine; without the key, the help
                // path falls back to a fixed folder under ProgramFiles(x86) on 64-bit Windows or
                // ProgramFiles otherwise.
                var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                var key = localKey.OpenSubKey(@"Software\Zallanex Electric\OnlineHelp");

                var onlineHelpPath = key != null ? ((string)key.GetValue("OnlineHelp")) :
                     Path.Combine(Environment.Is64BitOperatingSystem ?
                         Environment.GetEnvironmentVariable("ProgramFiles(x86)") :
                         Environment.GetEnvironmentVariable("ProgramFiles"),
                         "Zallanex Electric",
                         "EcoStruxure Machine Expert",
                         "OnlineHelp");

                // Only major and minor are used, so version 2.1.3 gives "V2.1".
                var version = "V" + _productService.SelectedVersion.Version.Major + "." + _productService.SelectedVersion.Version.Minor;
                var helpStandardization = new HelpStandardization(new Uri(onlineHelpPath), "Machine Expert", version);
                SourceMode sourceMode;
                // The Count over matching keys acts as a membership test before the indexer. An
                // installed product takes its source mode from its installation path; otherwise
                // the service's current SourceMode is used.
                if (_productHandler.AvailableProducts.Products.Count(x => x.Key.Equals(_productService.SelectedVersion.ProductLabel)) > 0)
                {
                    sourceMode = _productService.GetProductSourceMode(_productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel].InstallationPath);
                }
                else
                {
                    sourceMode = _productService.SourceMode;
                }
                // Cloud mode and any mode other than offline both point help at the web base
                // address; only offline mode switches to local help files.
                if (sourceMode == SourceMode.CloudMode)
                {
                    helpStandardization.BaseWebUri = new Uri("https://product-help.vendor.example/");
                }
                else if (sourceMode == SourceMode.OfflineMode)
                {
                    helpStandardization.OfflineHelpManagment = true;
                    var path = _productHandler.AvailableProducts.Products.Count(x => x.Key.Equals(_productService.SelectedVersion.ProductLabel)) > 0 ? _productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel].InstallationPath : _productService.LocalRepositoryPathUri.LocalPath;
                    // Combines the product root, the product Id and the documentation path,
                    // treating a null documentation path as empty; root C:\Repo with Id P1 and no
                    // documentation path gives C:\Repo\P1.
                    var productPath = Path.Combine(path, _productService.SelectedProduct.Id, _productService.SelectedVersion.DocumentationPath ?? string.Empty);
                    helpStandardization.OfflineHelpSourcePath = new Uri(productPath);
                }
                else
                {
                    helpStandardization.BaseWebUri = new Uri("https://product-help.vendor.example/");
                }

                helpStandardization.ShowHelpStandardizationManagementWindow();
            }
            catch (Exception ex)
            {
                UpdateLog.Info("HelpBrick error: ");
                UpdateLog.Info(ex.Message + "\n" + ex.StackTrace);
            }
        }

        private void OpenSettingsPage()
        {
            StateService.State = SimpleIoc.Default.GetInstance<SettingsViewModel>();
        }

        /// <summary>
        /// Opens the licenses HTML file under "Release Documents\OpenSourceLicenses" next to the
        /// calling assembly's location; any failure is logged as an error and swallowed.
        /// </summary>
        private void ShowOpenSourceLicenseInformationHtml()
        {
            try
            {
                Process.Start(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location) + @"\Release Documents\OpenSourceLicenses\OpenSourceLicenses.html");
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Resets the indicator to its not-connected state; through LabelColor this triggers
        /// UpdateView when the previous color was green.
        /// </summary>
        private void Offline()
        {
            _isInternetConnectionAvailable = false;
            LabelColor = Brushes.Gray;
            ToolTip = Resources.NotConnectedCloudServer;
        }

        /// <summary>
        /// The help menu takes no part in next-step navigation, so a call throws.
        /// </summary>
        protected override void NavigateNext()
        {
            throw new InvalidOperationException();
        }
        #endregion

        /// <summary>
        /// These translation properties are set by OnTimerTick each second and raise
        /// PropertyChanged on every set, even when the text is unchanged.
        /// </summary>
        public string SettingsTranslation
        {
            get { return _settingsTranslation; }
            set
            {
                _settingsTranslation = value;
                RaisePropertyChanged("SettingsTranslation");
            }
        }
        public string DownloadOnlineHelpTranslation
        {
            get { return _downloadOnlineHelpTranslation; }
            set
            {
                _downloadOnlineHelpTranslation = value;
                RaisePropertyChanged("DownloadOnlineHelpTranslation");
            }
        }
        public string DownloadFullSoftwareVersionTranslation
        {
            get { return _downloadFullSoftwareVersionTranslation; }
            set
            {
                _downloadFullSoftwareVersionTranslation = value;
                RaisePropertyChanged("DownloadFullSoftwareVersionTranslation");
            }
        }
        public string LocalOfferCodeTranslation
        {
            get { return _localOfferCodeTranslation; }
            set
            {
                _localOfferCodeTranslation = value;
                RaisePropertyChanged("LocalOfferCodeTranslation");
            }
        }
        public string HelpTranslation
        {
            get { return _helpTranslation; }
            set
            {
                _helpTranslation = value;
                RaisePropertyChanged("HelpTranslation");
            }
        }
        public string OpenSourceLicensesTranslation
        {
            get { return _openSourceLicensesTranslation; }
            set
            {
                _openSourceLicensesTranslation = value;
                RaisePropertyChanged("OpenSourceLicensesTranslation");
            }
        }
        public string AboutTranslation
        {
            get { return _aboutTranslation; }
            set
            {
                _aboutTranslation = value;
                RaisePropertyChanged("AboutTranslation");
            }
        }
    }
}
