/*
 * Backs the installer's help menu and its cloud connection indicator: it probes the server to show
 * a green or red status label, keeps the menu's page flags, captions and task description current,
 * and reacts to completion events raised by the engine facade. The constructor subscribes to
 * facade events and to the view model's own PropertyChanged. The ViewLoaded command then runs the
 * first server probe and starts three timers: a 100 ms page poller, a 30-second server re-probe
 * and a one-second refresh of flags and captions. A change of LabelColor is the signal that makes
 * the offline-medium page refresh, and Cleanup undoes the subscriptions and stops the timers that
 * ViewLoaded created.
 */
using CommandLine;
using GalaSoft.MvvmLight.Ioc;
using JaldeMex.BrandIdentity.AboutBox;
using JaldeMex.Installer.Engine;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Engine.MsiSeviceHandler;
using JaldeMex.Installer.Helper;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Translations;
using JaldeMex.Installer.Utilities;
using JaldeMex.Installer.WindowPopUp;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using GalaSoftCommand = GalaSoft.MvvmLight.Command;
using MessageBoxResult = JaldeMex.Installer.Engine.Component.MessageBoxResult;
using TypeConverter = JaldeMex.Installer.Helper.TypeConverter;

namespace JaldeMex.Installer.ViewModels
{
    using Environment = System.Environment;

    /// <summary>
    /// Provides all logic to open about, online help and offline help box
    /// </summary>
    public class HelpMenuViewModel : StateViewModel
    {
        /// <summary>
        /// Re-probes the server; its Tick handler stops it during each probe and restarts it
        /// afterwards.
        /// </summary>
        private DispatcherTimer _internetConnectionStatusTimer;
        /// <summary>
        /// Drives the one-second refresh of page flags, menu captions, online-help availability and
        /// SelectedTask.
        /// </summary>
        private DispatcherTimer _advancedSettingsShowTimer;
        /// <summary>
        /// A System.Timers.Timer rather than a DispatcherTimer, so with no SynchronizingObject its
        /// Elapsed handler runs on a thread-pool thread; the upgrade and downgrade start handlers
        /// stop it, and Facade_UpdateCompletedEvent restarts it.
        /// </summary>
        private Timer _offlineMediumObserverTimer;
        private GalaSoftCommand.RelayCommand _viewLoaded;
        private bool _showOrHideSelectedTask;
        /// <summary>
        /// Backing fields for the menu commands; each property creates its RelayCommand on first
        /// read, and its setter can replace it.
        /// </summary>
        private GalaSoftCommand.RelayCommand _downloadFullSoftware, _aboutBoxCommand, _openHelpCommand, _openSettings,
            _showOpenSourceLicenses, _enterLocalOfferCode, _collectLogFiles;
        private bool _isInternetConnectionAvailable, _isReleaseVersion;
        /// <summary>
        /// Backing store of LabelColor; it starts null, so the first Red assignment in
        /// UserControlLoaded always raises a change.
        /// </summary>
        protected Brush Color;
        /// <summary>
        /// The caption fields stay null until the first tick of the one-second timer fills them.
        /// </summary>
        private string _tooltip, _selectedTask, _settingsTranslation, _downloadFullSoftwareVersionTranslation,
                    _localOfferCodeTranslation, _helpTranslation, _openSourceLicensesTranslation, _aboutTranslation, _collectAndZipLogFilesTranslation;
        private bool _isLandingPage, _isCustomizePage, _enableOlhDownload;
        private readonly Facade _facade;

        /// <summary>
        /// Specifies whether the downloaded product component description is displayed.
        /// </summary>
        public bool ShowOrHideSelectedTask
        {
            get { return _showOrHideSelectedTask; }
            // Raises PropertyChanged on every set, even for an unchanged value; the 100 ms poller
            // writes it ten times a second.
            set { _showOrHideSelectedTask = value; RaisePropertyChanged(); }
        }
        /// <summary>
        /// Specifies the value of downloaded product component description
        /// </summary>
        public string SelectedTask
        {
            get { return _selectedTask; }
            set { _selectedTask = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Subscribing here rather than in ViewLoaded means facade events are handled from
        /// construction on, before the view has loaded.
        /// </summary>
        public HelpMenuViewModel(Facade facade)
        {
            _facade = facade;
            // Every property change of this view model passes through
            // HelpMenuViewModel_PropertyChanged, which acts only on LabelColor.
            PropertyChanged += HelpMenuViewModel_PropertyChanged;
            SubscribeProductHandlerEvents();
        }

        public GalaSoftCommand.RelayCommand ViewLoaded
        {
            get => _viewLoaded ?? (_viewLoaded = new GalaSoftCommand.RelayCommand(UserControlLoaded));
            set => _viewLoaded = value;
        }

        /// <summary>
        /// Checks for the internet connections availability.
        /// </summary>
        private void UserControlLoaded()
        {
            // Status starts as offline (red, not-connected tooltip) and flips to online only if
            // GetServerResponse returns true; the probe runs synchronously on the loading thread.
            ShowOrHideSelectedTask = false;
            LabelColor = Brushes.Red;
            ToolTip = HelpMenuStrings.NotConnectedCloudServer;
            // For a reachable server LabelColor goes from null to Red to LawnGreen, so two
            // LabelColor changes are raised during load.
            if (_facade.GetServerResponse())
            {
                IsInternetConnectionAvailable = true;
                LabelColor = Brushes.LawnGreen;
                ToolTip = HelpMenuStrings.ConnectedCloudServer;
            }
            // The timers are created only here, so Cleanup depends on this having run.
            StartTimers();
        }

        /// <summary>
        /// Starts the timers for checking internet connection status and hiding or displaying of advanced setting
        /// </summary>
        private void StartTimers()
        {
            // Setting Enabled to true already starts the timer; Start sets the same flag.
            _offlineMediumObserverTimer = new Timer
            {
                Interval = 100,
                Enabled = true
            };
            _offlineMediumObserverTimer.Elapsed += _offlineMediumObserverTimer_Elapsed;
            _offlineMediumObserverTimer.Start();

            // A DispatcherTimer ticks on the dispatcher of the thread that created it.
            _internetConnectionStatusTimer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromSeconds(30)
            };
            _internetConnectionStatusTimer.Tick += OnTimerTick;
            _internetConnectionStatusTimer.Start();

            _advancedSettingsShowTimer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            _advancedSettingsShowTimer.Tick += AdvancedSettingsShowTimer_Tick;
            _advancedSettingsShowTimer.Start();
        }

        /// <summary>
        /// Detects which page is shown and hides the selected task description on the pages where it is not needed.
        /// </summary>
        private void _offlineMediumObserverTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs every 100 ms. The comparison is by exact type, so a subclass of one of the
            // listed pages would still show the description.
            var currentState = StateService.State;
            // No page yet: the flag keeps its current value.
            if (currentState == null)
                return;
            // Example: on the landing page the description is hidden; on a page such as
            // FeatureSelectionViewModel it is shown.
            if (currentState.GetType() == typeof(LandingViewModel) ||
                currentState.GetType() == typeof(InstallationFinishedViewModel) ||
                currentState.GetType() == typeof(RecoveryComponentViewModel) ||
                currentState.GetType() == typeof(SettingsViewModel))
                ShowOrHideSelectedTask = false;
            else
                ShowOrHideSelectedTask = true;
        }

        /// <summary>
        /// Subscribes the Events from MsiHandler
        /// </summary>
        private void SubscribeProductHandlerEvents()
        {
            // Downgrade and upgrade completion share one handler, and both
            // uninstallation-completed events share another.
            _facade.DowngradeProcessCompletedEvent += Facade_UpdateCompletedEvent;
            _facade.UpgradeCompletedEvent += Facade_UpdateCompletedEvent;
            _facade.ProductUninstallationCompletedEvent += Facade_UninstallationCompletedEvent;
            _facade.DowngradeProcessStartedEvent += Facade_DowngradeProcessStartedEvent;
            _facade.UpgradeProcessStartedEvent += Facade_UpgradeProcessStartedEvent;
            _facade.PendingActionsCompletedEvent += Facade_PendingActionsCompletedEvent;
            _facade.WrongChecksumOrSignatureEvent += Facade_WrongChecksumOrSignatureEvent;
            _facade.UninstallationCompletedEvent += Facade_UninstallationCompletedEvent;
        }

        /// <summary>
        ///  Checks the result of pending action completion status.
        /// </summary>
        private void Facade_PendingActionsCompletedEvent(object sender, ActionCompletedEventArgs e)
        {
            // Success returns to the landing page and failure goes to the recovery page, each
            // after an info popup.
            if (e.IsActionSuccessfully)
            {
                PopUp.Info(HelpMenuStrings.ProcessCompletedSuccessfully, MessageBoxOption.Ok);
                StateService.SwitchState<LandingViewModel>();
            }
            else
            {
                PopUp.Info(HelpMenuStrings.PendingActionsNotSuccessfully, MessageBoxOption.Ok);
                StateService.SwitchState<RecoveryComponentViewModel>();
            }
        }

        /// <summary>
        /// Unsubscribes the Events from MsiHandler
        /// </summary>
        private void UnSubscribeProductHandlerEvents()
        {
            _facade.DowngradeProcessCompletedEvent -= Facade_UpdateCompletedEvent;
            _facade.UpgradeCompletedEvent -= Facade_UpdateCompletedEvent;
            _facade.ProductUninstallationCompletedEvent -= Facade_UninstallationCompletedEvent;
            _facade.DowngradeProcessStartedEvent -= Facade_DowngradeProcessStartedEvent;
            _facade.UpgradeProcessStartedEvent -= Facade_UpgradeProcessStartedEvent;
            _facade.PendingActionsCompletedEvent -= Facade_PendingActionsCompletedEvent;
            _facade.WrongChecksumOrSignatureEvent -= Facade_WrongChecksumOrSignatureEvent;
            _facade.UninstallationCompletedEvent -= Facade_UninstallationCompletedEvent;
        }

        /// <summary>
        /// Performs cleanup of the page when user moves to other page or closes application.
        /// </summary>
        public override void Cleanup()
        {
            // Removes this type from the default container, then detaches the handlers attached in
            // the constructor and in StartTimers.
            SimpleIoc.Default.Unregister<HelpMenuViewModel>();
            PropertyChanged -= HelpMenuViewModel_PropertyChanged;
            UnSubscribeProductHandlerEvents();
            // All timers are stopped and their handlers removed.
            _offlineMediumObserverTimer.Elapsed -= _offlineMediumObserverTimer_Elapsed;
            _offlineMediumObserverTimer.Stop();
            _internetConnectionStatusTimer.Tick -= OnTimerTick;
            _internetConnectionStatusTimer.Stop();
            _advancedSettingsShowTimer.Tick -= AdvancedSettingsShowTimer_Tick;
            _advancedSettingsShowTimer.Stop();
        }

        /// <summary>
        /// Checks the installation status and displays the notification
        /// </summary>
        private void Facade_UninstallationCompletedEvent(object sender, ActionCompletedEventArgs e)
        {
            // Reached from both ProductUninstallationCompletedEvent and
            // UninstallationCompletedEvent.
            if (e.IsActionSuccessfully)
            {
                PopUp.Info(SharedStrings.UninstallationCompletedSuccessfully, MessageBoxOption.Ok);
                StateService.SwitchState<LandingViewModel>();
            }
            else
            {
                PopUp.Info(SharedStrings.UninstallationNotCompletedSuccessfully, MessageBoxOption.Ok);
                StateService.SwitchState<RecoveryComponentViewModel>();
            }
        }

        /// <summary>
        /// Checks for the Update Status
        /// </summary>
        private void Facade_UpdateCompletedEvent(object sender, ActionCompletedEventArgs e)
        {
            if (e.IsActionSuccessfully)
            {
                // Both cached states are cleared before the finished page is fetched from the
                // container; that page's constructor reads the selected version's name, version
                // and build.
                StateService.ClearState<ProgressViewModel>();
                StateService.ClearState<InstallationFinishedViewModel>();
                StateService.State = SimpleIoc.Default.GetInstance<InstallationFinishedViewModel>();
                SelectedTask = TypeConverter.GetProcessType(InstallationType.Install);
                PopUp.Info(HelpMenuStrings.ProductSuccessfullyUpdated, MessageBoxOption.Ok);
            }
            else
            {
                PopUp.Info(HelpMenuStrings.ProductNotSuccessfullyUpdated, MessageBoxOption.Ok);
                StateService.SwitchState<RecoveryComponentViewModel>();
            }
            // Restarts the page poller in both outcomes; it was stopped when the process began,
            // and its next tick hides the description again on the finished or recovery page.
            _offlineMediumObserverTimer.Start();
        }

        /// <summary>
        /// Updates the selected task value in downloaded product description.
        /// </summary>
        private void Facade_UpgradeProcessStartedEvent(object sender, EventArgs e)
        {
            // The poller stays stopped until Facade_UpdateCompletedEvent restarts it.
            _offlineMediumObserverTimer.Stop();
            SelectedTask = TypeConverter.GetProcessType(InstallationType.Install);
        }

        /// <summary>
        /// Updates the selected task value in downloaded product description with Downgrade type.
        /// </summary>
        private void Facade_DowngradeProcessStartedEvent(object sender, EventArgs e)
        {
            _offlineMediumObserverTimer.Stop();
            SelectedTask = TypeConverter.GetProcessType(InstallationType.Downgrade);
        }

        /// <summary>
        /// Pops up message if signature validation fails for a component
        /// </summary>
        private void Facade_WrongChecksumOrSignatureEvent(object sender, WrongChecksumOrSignatureEventArgs e)
        {
            // The component name is joined directly to the translated question, with no separator
            // added here.
            var message = e.ComponentName + SharedStrings.ComponentDoesNotContainValidSignatureAskUserToContinue;
            // The answer is written back into the event arguments: only Ok gives true, while
            // Cancel or closing the popup gives false.
            e.IsSignatureIgnoredByUser = PopUp.Warning(message, MessageBoxOption.OkCancel) == MessageBoxResult.Ok;
        }

        /// <summary>
        /// Updates the current view when the connection status label changes.
        /// </summary>
        private void HelpMenuViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The check runs on a task, so the property setter that raised the event returns
            // without waiting for UpdateView.
            Task.Factory.StartNew(() =>
            {
                // Every property change, including the once-a-second caption updates, starts a
                // task. Only LabelColor passes this check, and LabelColor raises only on a real
                // colour change, so UpdateView runs on online/offline transitions.
                if (StateService.State == null)
                    return;
                if (!e.PropertyName.Equals("LabelColor"))
                    return;
                // Only these three page types get past this point, and UpdateView itself acts only
                // on CreateOfflineMediumViewModel.
                if (StateService.State.GetType() == typeof(CreateOfflineMediumViewModel) ||
                    StateService.State.GetType() == typeof(ModifyInstalledSoftwareViewModel) ||
                    StateService.State.GetType() == typeof(InstallNewSoftwareViewModel))
                    UpdateView();
            });
        }

        /// <summary>
        /// Updates the offline medium page when net connection lost or re-established.
        /// </summary>
        private void UpdateView()
        {
            var currentState = StateService.State;
            // Decision table for the offline-medium page: with source mode NotSet and online,
            // UpdateLabel then OnlineRefresh; with NotSet and offline, OfflineRefresh; with any
            // other source mode, OfflineRefresh whatever the connection state.
            switch (_facade.GetSourceMode())
            {
                case SourceMode.NotSet:
                    {
                        // OnTimerTick and Offline set the flag before the colour, so on those
                        // paths the flag already matches the new colour when this runs.
                        if (_isInternetConnectionAvailable)
                        {
                            if (currentState.GetType() == typeof(CreateOfflineMediumViewModel))
                            {
                                ((CreateOfflineMediumViewModel)StateService.State).UpdateLabel();
                                UpdateProductList();
                            }
                        }
                        else
                        {
                            if (!_isInternetConnectionAvailable)
                            {
                                if (currentState.GetType() == typeof(CreateOfflineMediumViewModel))
                                    ((CreateOfflineMediumViewModel)StateService.State).OfflineRefresh();
                            }
                        }
                    }
                    break;
                default:
                    {
                        if (currentState.GetType() == typeof(CreateOfflineMediumViewModel))
                            ((CreateOfflineMediumViewModel)StateService.State).OfflineRefresh();
                    }
                    break;
            }
        }

        /// <summary>
        /// Updates the newly found product list into the screen.
        /// </summary>
        private void UpdateProductList()
        {
            // Only the offline-medium page has an online refresh; any other page is left
            // unchanged.
            if (StateService.State.GetType() != typeof(CreateOfflineMediumViewModel))
                return;
            if (StateService.State.GetType() == typeof(CreateOfflineMediumViewModel))
                ((CreateOfflineMediumViewModel)StateService.State).OnlineRefresh();
        }

        /// <summary>
        /// Updates the view with current page.
        /// </summary>
        private void AdvancedSettingsShowTimer_Tick(object sender, EventArgs e)
        {
            // Before any page is set, nothing is refreshed, so captions keep their previous
            // values.
            if (StateService.State == null)
                return;
            // Exact-type checks; both flags are recomputed every second.
            IsLandingPage = StateService.State.GetType() == typeof(LandingViewModel);
            IsCustomizePage = StateService.State.GetType() == typeof(FeatureSelectionViewModel);
            // Online help download is offered only when a version is selected, its
            // OnlineHelpAvailable is true, and the Settings page is not current; otherwise the
            // flag is cleared on the same tick.
            if (_facade.GetSelectedVersion() != null && _facade.GetSelectedVersion().OnlineHelpAvailable == true && !(StateService.State.GetType() == typeof(SettingsViewModel)))
            {
                EnableOlhDownload = true;
            }
            else
            {
                EnableOlhDownload = false;
            }

            // Captions are re-read from HelpMenuStrings every tick, so the menu shows whatever
            // text the resources return at that moment; each assignment raises PropertyChanged
            // even when the text is unchanged.
            SettingsTranslation = HelpMenuStrings.Settings;
            DownloadFullSoftwareVersionTranslation = HelpMenuStrings.DownloadFullSoftwareVersion;
            LocalOfferCodeTranslation = HelpMenuStrings.LocalOfferCode;
            HelpTranslation = HelpMenuStrings.Help;
            OpenSourceLicensesTranslation = HelpMenuStrings.OpenSourceLicenses;
            AboutTranslation = HelpMenuStrings.About;
            CollectAndZipLogFilesTranslation = HelpMenuStrings.CollectAndZipLogFiles;
            // SelectedTask is recomputed from the facade's installation type on every tick.
            SelectedTask = TypeConverter.GetProcessType(_facade.GetInstallationType());
        }

        /// <summary>
        /// Checks if the platform is in Landing Page
        /// </summary>
        public bool IsLandingPage
        {
            get => _isLandingPage;
            set
            {
                _isLandingPage = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Checks if the platform is in customization page
        /// </summary>
        public bool IsCustomizePage
        {
            get => _isCustomizePage;
            set
            {
                _isCustomizePage = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Checks if Online Help Available for Downloading
        /// </summary>
        public bool EnableOlhDownload
        {
            get { return _enableOlhDownload; }
            set
            {
                _enableOlhDownload = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets and sets the Label color
        /// </summary>
        public Brush LabelColor
        {
            get => Color;
            set
            {
                // Assigning the brush already held raises nothing, so repeated online or repeated
                // offline probes do not trigger UpdateView.
                if (Equals(Color, value))
                    return;
                Color = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets and sets the Tool Tip
        /// </summary>
        public string ToolTip
        {
            get => _tooltip;
            // Unlike LabelColor, this raises on every set, including the unchanged value written
            // by each probe.
            set { _tooltip = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Checks if the internet connection is available
        /// </summary>
        public bool IsInternetConnectionAvailable
        {
            get => _isInternetConnectionAvailable;
            set { _isInternetConnectionAvailable = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Checks for connectivity of internet for every 30 seconds
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            // The probe runs on a task, so the dispatcher thread does not wait for the server.
            Task.Factory.StartNew(() =>
            {
                // Stopping first means no further tick fires during a slow probe; restarting on
                // both branches leaves 30 seconds between the end of one probe and the next tick.
                _internetConnectionStatusTimer.Stop();
                if (_facade.GetServerResponse())
                {
                    IsInternetConnectionAvailable = true;
                    LabelColor = Brushes.LawnGreen;
                    ToolTip = HelpMenuStrings.ConnectedCloudServer;
                    _internetConnectionStatusTimer.Start();
                }
                else
                {
                    // Offline sets the flag, the red colour and the not-connected tooltip, in that
                    // order.
                    Offline();
                    _internetConnectionStatusTimer.Start();
                }
            });
        }

        /// <summary>
        /// Gets and sets the implementation for opening the online help
        /// </summary>
        public GalaSoftCommand.RelayCommand OpenOnlineHelp
        {
            get => _openHelpCommand ?? (_openHelpCommand = new GalaSoftCommand.RelayCommand(OpenHelp));
            set => _openHelpCommand = value;
        }

        /// <summary>
        /// Gets and sets the implementation for opening the about box
        /// </summary>
        public GalaSoftCommand.RelayCommand OpenAbout
        {
            get => _aboutBoxCommand ?? (_aboutBoxCommand = new GalaSoftCommand.RelayCommand(OpenAboutBox));
            set => _aboutBoxCommand = value;
        }

        /// <summary>
        /// Gets and sets the Software-Download
        /// </summary>
        public GalaSoftCommand.RelayCommand DownloadFullSoftware
        {
            get => _downloadFullSoftware ?? (_downloadFullSoftware = new GalaSoftCommand.RelayCommand(DownloadSoftware));
            set => _downloadFullSoftware = value;
        }

        /// <summary>
        /// Gets and sets the LOC-Entry
        /// </summary>
        public GalaSoftCommand.RelayCommand EnterLocalOfferCode
        {
            get => _enterLocalOfferCode ?? (_enterLocalOfferCode = new GalaSoftCommand.RelayCommand(EnterLoc));
            set => _enterLocalOfferCode = value;
        }

        /// <summary>
        /// Gets and sets the implementation for opening the settings
        /// </summary>
        public GalaSoftCommand.RelayCommand OpenSettings
        {
            get => _openSettings ?? (_openSettings = new GalaSoftCommand.RelayCommand(OpenSettingsPage));
            set => _openSettings = value;
        }

        /// <summary>
        /// Gets and sets the implementation for take the log files in zip format
        /// </summary>
        public GalaSoftCommand.RelayCommand CollectLogFiles
        {
            get => _collectLogFiles ?? (_collectLogFiles = new GalaSoftCommand.RelayCommand(CollectAndZipLogFiles));
            set => _collectLogFiles = value;
        }

        /// <summary>
        /// Gets and sets the implementation for show the open source licenses
        /// </summary>
        public GalaSoftCommand.RelayCommand ShowOpenSourceLicenses
        {
            get => _showOpenSourceLicenses ?? (_showOpenSourceLicenses = new GalaSoftCommand.RelayCommand(ShowOpenSourceLicenseInformationHtml));
            set => _showOpenSourceLicenses = value;
        }

        /// <summary>
        /// Gets and sets whether this is a release version.
        /// </summary>
        public bool IsReleaseVersion
        {
            get => _isReleaseVersion;
            set
            {
                _isReleaseVersion = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Open pop up page that prompts user to enter the LOC to unlock packages.
        /// </summary>
        private static void EnterLoc()
        {
            // Both view models come from the container; the LOC view model is placed inside the
            // generic popup, which gets Ok and Cancel buttons and a translated title.
            var locViewModel = SimpleIoc.Default.GetInstance<LocViewModel>();
            var popUpViewModel = SimpleIoc.Default.GetInstance<PopupWindowViewModel>();
            popUpViewModel.UpdateState(locViewModel);
            popUpViewModel.UpdateView(MessageBoxOption.OkCancel);
            popUpViewModel.DialogTitle = SharedStrings.EnterLocalOfferCode;
            var result = WindowPoPUpService.Service.OpenDialog(popUpViewModel);
            // Cancel or Close leaves everything as is.
            if (result == MessageBoxResult.Cancel || result == MessageBoxResult.Close) return;
            // Any other result unlocks components only when the feature-selection page is current;
            // on other pages the entered code is not applied by this method.
            if (StateService.State is FeatureSelectionViewModel featureSelectionViewModel)
                featureSelectionViewModel.UnlockComponents(locViewModel.ValidLoc);
        }

        /// <summary>
        /// Opens the software download window, if the internet connectivity is available for downloading the software.
        /// </summary>
        private void DownloadSoftware()
        {
            // The server probe runs synchronously before switching to the offline-medium page; an
            // unreachable server shows a warning and the current page stays.
            if (_facade.GetServerResponse())
            {
                StateService.State = SimpleIoc.Default.GetInstance<CreateOfflineMediumViewModel>();
            }
            else
                PopUp.Warning(HelpMenuStrings.UnableToConnectToServerDownloadNotPossible, MessageBoxOption.Ok);
        }

        /// <summary>
        /// Opens the AboutBox with required informations
        /// </summary>
        private void OpenAboutBox()
        {
            var corporateCopyright = new CopyrightInfo("JaldeMex", DateTime.Now.Year.ToString());
            string version = MsiHandlerUtilityMethods.GetMeiInstalledVersion();
            var aboutViewModel = new AboutViewModel(new SoftwareInfo(SharedStrings.SoMachineTitle, version,
                    new Uri("pack://application:,,,/BrandIdentity.DemoViews;component/Resources/sample-logo-1.png"), corporateCopyright)
            {
                Description = "",
                ProductImageUri = new Uri("pack://application:,,,/Resources/resources-productimage-3.png")
            })
            {
                // Object initializers run after the constructor, so LogoUri is cleared after
                // SoftwareInfo received the logo address; the box shows no logo and no license
                // information.
                SoftwareInfo = { LogoUri = null },
                LicenseInfo = null
            };

            // The dialog is owned by the main window and hidden from the taskbar; ShowDialog is
            // modal, so this command returns only after the box closes.
            var aboutView = new AboutDialog();
            aboutView.SetModel(aboutViewModel);
            aboutView.Title = HelpMenuStrings.AboutMEI;
            aboutView.Height = 450;
            aboutView.Width = 450;
            aboutView.ShowInTaskbar = false;
            aboutView.Owner = System.Windows.Application.Current.MainWindow;
            aboutView.ShowDialog();
        }

        /// <summary>
        /// Opens the help page.
        /// </summary>
        private void OpenHelp()
        {
            // Hands a fixed web address to the shell, which opens it in the default handler; no
            // connectivity check is made first.
            System.Diagnostics.Process.Start(@"https://product-help.example/Machine%20Expert/V1.2/en/Installer/index.htm?rhmapid=D_SE_0087996");
        }

        /// <summary>
        /// Opens the Settings window.
        /// </summary>
        private void OpenSettingsPage()
        {
            // Assigns the state directly; on its next tick the one-second timer turns off the
            // online-help download option for this page.
            StateService.State = SimpleIoc.Default.GetInstance<SettingsViewModel>();
        }

        /// <summary>
        /// Collect and zip the log files
        /// </summary>
        private void CollectAndZipLogFiles()
        {
            // A Windows Forms save dialog that defaults to the desktop and a fixed zip file name.
            var saveFileDialog = new System.Windows.Forms.SaveFileDialog()
            {
                Filter = @"Zip File|*.zip",
                Title = HelpMenuStrings.SaveLogFilesDialogTitle,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                FileName = @"MachineExpertInstallerLog.zip"
            };
            var dialogResult = saveFileDialog.ShowDialog();
            // Cancelling or an empty file name does nothing.
            if (dialogResult == System.Windows.Forms.DialogResult.OK && !saveFileDialog.FileName.Equals(string.Empty))
            {
                try
                {
                    // Any exception from collecting or writing is logged with its stack trace and
                    // reported in an error popup, so the command itself does not throw.
                    _facade.CollectZipAndSaveLogFiles(saveFileDialog.FileName);
                }
                catch (Exception except)
                {
                    UpdateLog.Error(except.Message + Environment.NewLine + except.StackTrace);
                    PopUp.Error(HelpMenuStrings.ErrorWhileSavingLogFiles, MessageBoxOption.Ok);
                }
            }
        }

        /// <summary>
        /// Opens the open source license information html file 
        /// </summary>
        private void ShowOpenSourceLicenseInformationHtml()
        {
            try
            {
                // The file is looked up under the directory of Assembly.GetCallingAssembly, in
                // Release Documents\OpenSourceLicenses\OpenSourceLicenses.html, and the shell
                // opens it with its associated program.
                System.Diagnostics.Process.Start(Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), "Release Documents", "OpenSourceLicenses", "OpenSourceLicenses.html"));
            }
            catch (Exception exception)
            {
                // A missing file or failed launch is only logged; the user sees no message.
                UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
            }
        }

        /// <summary>
        /// Marks the platform as offline and sets the proper status.
        /// </summary>
        private void Offline()
        {
            // The flag is set before the colour so that UpdateView, triggered by the LabelColor
            // change, reads the offline state.
            IsInternetConnectionAvailable = false;
            LabelColor = Brushes.Red;
            ToolTip = HelpMenuStrings.NotConnectedCloudServer;
        }

        /// <summary>
        /// This view model is not a step in the page sequence; calling NavigateNext always throws.
        /// </summary>
        protected override void NavigateNext()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// This and the six caption properties below are refreshed each second by
        /// AdvancedSettingsShowTimer_Tick and raise PropertyChanged on every set.
        /// </summary>
        public string SettingsTranslation
        {
            get => _settingsTranslation;
            set
            {
                _settingsTranslation = value;
                RaisePropertyChanged();
            }
        }

        public string DownloadFullSoftwareVersionTranslation
        {
            get => _downloadFullSoftwareVersionTranslation;
            set
            {
                _downloadFullSoftwareVersionTranslation = value;
                RaisePropertyChanged();
            }
        }

        public string LocalOfferCodeTranslation
        {
            get => _localOfferCodeTranslation;
            set
            {
                _localOfferCodeTranslation = value;
                RaisePropertyChanged();
            }
        }

        public string HelpTranslation
        {
            get => _helpTranslation;
            set
            {
                _helpTranslation = value;
                RaisePropertyChanged();
            }
        }

        public string OpenSourceLicensesTranslation
        {
            get => _openSourceLicensesTranslation;
            set
            {
                _openSourceLicensesTranslation = value;
                RaisePropertyChanged();
            }
        }

        public string AboutTranslation
        {
            get => _aboutTranslation;
            set
            {
                _aboutTranslation = value;
                RaisePropertyChanged();
            }
        }

        public string CollectAndZipLogFilesTranslation
        {
            get => _collectAndZipLogFilesTranslation;
            set
            {
                _collectAndZipLogFilesTranslation = value;
                RaisePropertyChanged();
            }
        }
    }
}
