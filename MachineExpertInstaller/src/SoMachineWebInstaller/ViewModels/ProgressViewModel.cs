/*
 * Runs the installer's progress page. It turns the component service's download, install,
 * uninstall and offline-medium events into bound properties for two progress bars, step counters
 * and status texts. Start events set each bar's step and total, and progress events turn a
 * per-action percentage into an overall percentage. Completion events show a message box, then
 * enable Next or switch to another page. Pause and Resume forward to both the download service and
 * the component service, and a two-second timer hides the resuming message. Close asks for
 * confirmation, cancels the running action and waits on a worker task until the last progress
 * event reports completion.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Utilities;
using SoMachineWebInstaller.Command;
using SoMachineWebInstaller.Helper;
using SoMachineWebInstaller.Translations;
using Timer = System.Timers.Timer;
using MessageBoxResult = JaldeMex.Installer.Engine.Component.MessageBoxResult;

namespace SoMachineWebInstaller.ViewModels
{
    /// <summary>
    /// The constructor attaches handlers to the component service and Cleanup detaches them, so
    /// until Cleanup runs this instance keeps reacting to service events.
    /// </summary>
    public class ProgressViewModel : StateViewModel
    {
        private int _downloadStep;
        private int _downloadsTotal;
        private bool _isInstallProgressBarEnabled;
        private bool _isIsDownloadProgressBarEnable;
        private int _installStep;
        private double _downloadProgress;
        private double _installProgress;
        private int _installTotal;
        private bool _progressFinished;
        private double _downloadSpeed;
        private string _downloadStatus;
        private string _downloadComponentName;

        private string _installationStatus;
        private string _installValviliaLabel;
        /// <summary>
        /// These two fields back PauseBtnVisibility and ResumeBtnVisibility. They are click
        /// counters whose odd or even values Pause and Resume adjust, and Close and
        /// CloseCurrentState reset both to 1.
        /// </summary>
        private int _pauseClickCount;
        private int _resumeClickCount;
        /// <summary>
        /// The timer is created enabled, so it ticks every two seconds from construction. Resume
        /// restarts it, and TimerElapsed stops it once the resuming message is hidden.
        /// </summary>
        private readonly Timer _statusDurationTimer;
        private Visibility _cancelBtnStatusVisibility;
        private bool _showOrHidePauseOrResumeStatus;
        private string _pauseOrResumeStatus;
        private bool _addOnInstallationFinished;
        private bool _addOnUnInstallationFinished;
        private bool _isProcessCompleted;
        private InstallerActionEventArgs _currentInstallerAction;
        /// <summary>
        /// Holds the last progress seen for the running action. Pause reads it to decide whether to
        /// add its note, and WaitUntilCurrentBackgroundWorkerComplete polls it until
        /// IsActionCompleted is true. It is null until the first action starts.
        /// </summary>
        private InstallerProgressEventArgs _currentActionProgressEventArgs;
        private RelayCommand _resumeCommand;
        private RelayCommand _pauseCommand;
        private readonly ComponentService _componentService;
        private bool _isDownloadProcessInitialized;
        private bool _isInstallationProcessInitialized;
        private readonly IDownloadService _downloadManagerService;
        private readonly IProductService _productService;
        public string StepTranslation => ProgressStrings.Step;

        public string DownloadComponentName
        {
            get { return _downloadComponentName; }
            set
            {
                _downloadComponentName = value;
                RaisePropertyChanged(nameof(DownloadComponentName));
            }
        }

        public string InstallValviliaLabel
        {
            get { return _installValviliaLabel; }
            set
            {
                _installValviliaLabel = value;
                RaisePropertyChanged(nameof(InstallValviliaLabel));
            }
        }

        public string InstallationStatus
        {
            get { return _installationStatus; }
            set
            {
                _installationStatus = value;
                RaisePropertyChanged(nameof(InstallationStatus));
            }
        }

        public string PauseOrResumeStatus
        {
            // A null value reads as an empty string, so the comparison in TimerElapsed never meets
            // null.
            get { return _pauseOrResumeStatus ?? string.Empty; }
            set
            {
                _pauseOrResumeStatus = value;
                RaisePropertyChanged(nameof(PauseOrResumeStatus));
            }
        }

        public bool IsDownloadProgressBarEnabled
        {
            get { return _isIsDownloadProgressBarEnable; }
            set
            {
                _isIsDownloadProgressBarEnable = value;
                RaisePropertyChanged(nameof(IsDownloadProgressBarEnabled));
            }
        }

        public bool IsInstallProgressBarEnabled
        {
            get { return _isInstallProgressBarEnabled; }
            set
            {
                _isInstallProgressBarEnabled = value;
                RaisePropertyChanged(nameof(IsInstallProgressBarEnabled));
            }
        }

        public bool IsProcessCompleted
        {
            get { return _isProcessCompleted; }
            set
            {
                _isProcessCompleted = value;
                RaisePropertyChanged(nameof(IsProcessCompleted));
            }
        }

        public string DownloadStatus
        {
            get { return _downloadStatus; }
            set
            {
                _downloadStatus = value;
                RaisePropertyChanged(nameof(DownloadStatus));
            }
        }

        /// <summary>
        /// This is a click counter, not a Visibility value. Starting from 0 and
        /// ResumeBtnVisibility's 1, Pause gives 1 and 2, and a following Resume gives 2 and 3.
        /// </summary>
        public int PauseBtnVisibility
        {
            get { return _pauseClickCount; }
            set
            {
                _pauseClickCount = value;
                RaisePropertyChanged(nameof(PauseBtnVisibility));
            }
        }

        /// <summary>
        /// The constructor starts this at 1; Pause and Resume change it together with
        /// PauseBtnVisibility.
        /// </summary>
        public int ResumeBtnVisibility
        {
            get { return _resumeClickCount; }
            set
            {
                _resumeClickCount = value;
                RaisePropertyChanged(nameof(ResumeBtnVisibility));
            }
        }

        public double DownloadProgress
        {
            get { return _downloadProgress; }
            set
            {
                _downloadProgress = value;
                RaisePropertyChanged(nameof(DownloadProgress));
            }
        }

        public double DownloadSpeed
        {
            get { return _downloadSpeed; }
            set
            {
                _downloadSpeed = value;
                RaisePropertyChanged(nameof(DownloadSpeed));
            }
        }


        /// <summary>
        /// Serves as the divisor in UpdateDownloadProgressBarValue. DownloadActionStart and
        /// InstallationStarted set it, and ResetProgressBarValues zeroes it.
        /// </summary>
        public int DownloadsTotal
        {
            get { return _downloadsTotal; }
            set
            {
                _downloadsTotal = value;
                RaisePropertyChanged(nameof(DownloadsTotal));
            }
        }

        public double InstallProgress
        {
            get { return _installProgress; }
            set
            {
                _installProgress = value;
                RaisePropertyChanged(nameof(InstallProgress));
            }
        }

        /// <summary>
        /// Holds the number of components the install bar is split over;
        /// UpdateInstallProgressBarValue multiplies it by the sub-steps per component.
        /// </summary>
        public int InstallTotal
        {
            get { return _installTotal; }
            set
            {
                _installTotal = value;
                RaisePropertyChanged(nameof(InstallTotal));
            }
        }

        public int DownloadStep
        {
            get { return _downloadStep; }
            set
            {
                _downloadStep = value;
                RaisePropertyChanged(nameof(DownloadStep));
            }
        }

        /// <summary>
        /// Comes from CurrentActionIndex. The progress formulas treat it as 1-based and subtract 1
        /// to count the components already done.
        /// </summary>
        public int InstallStep
        {
            get { return _installStep; }
            set
            {
                _installStep = value;
                RaisePropertyChanged(nameof(InstallStep));
            }
        }

        /// <summary>
        /// Set when a run ends: after a successful install or uninstall, after a confirmed close,
        /// or after offline medium creation.
        /// </summary>
        public bool ProgressFinished
        {
            get { return _progressFinished; }
            set
            {
                _progressFinished = value;
                RaisePropertyChanged(nameof(ProgressFinished));
            }
        }

        public bool AddonInstalltionFinished
        {
            get { return _addOnInstallationFinished; }
            set
            {
                _addOnInstallationFinished = value;
                RaisePropertyChanged(nameof(AddonInstalltionFinished));
            }
        }

        public bool AddonUnInstalltionFinished
        {
            get { return _addOnUnInstallationFinished; }
            set
            {
                _addOnUnInstallationFinished = value;
                RaisePropertyChanged(nameof(AddonUnInstalltionFinished));
            }
        }

        /// <summary>
        /// Becomes visible while a close is being confirmed or during CloseCurrentState; it is
        /// collapsed at start and after the user declines to stop.
        /// </summary>
        public Visibility CancelBtnStatusVisibilty
        {
            get { return _cancelBtnStatusVisibility; }
            set
            {
                _cancelBtnStatusVisibility = value;
                RaisePropertyChanged(nameof(CancelBtnStatusVisibilty));
            }
        }

        /// <summary>
        /// UpdateStatus shows this flag. The timer, completed actions and non-paused status updates
        /// hide it.
        /// </summary>
        public bool ShowOrHidePauseOrResumeStatus
        {
            get { return _showOrHidePauseOrResumeStatus; }
            set
            {
                _showOrHidePauseOrResumeStatus = value;
                RaisePropertyChanged(nameof(ShowOrHidePauseOrResumeStatus));
            }
        }

        /// <summary>
        /// Sets the starting texts and button states, starts the status timer and subscribes to the
        /// component service. DownloadStep starts at 1 and ResumeBtnVisibility at 1, while the
        /// pause counter stays 0, which sets the starting parity Pause and Resume rely on.
        /// </summary>
        public ProgressViewModel(ComponentService componentService, IDownloadService downloadManagerService,
            IProductService productService)
        {
            DownloadStatus = ProgressStrings.InitializingDownloadProcess;
            DownloadComponentName = ProgressStrings.InitializingDownloadComponent;

            // Enabled = true starts the timer at once; TimerElapsed does nothing until the
            // resuming message is shown.
            _statusDurationTimer = new Timer { Interval = 2000, Enabled = true };
            _statusDurationTimer.Elapsed += TimerElapsed;

            _componentService = componentService;
            _downloadManagerService = downloadManagerService;
            ShowNavigationView = true;

            SubscribeComponentsServiceEvents();

            EnableBackBtn = false;
            EnableNextBtn = false;

            IsInstallProgressBarEnabled = false;
            IsDownloadProgressBarEnabled = false;
            NextBtnContent = SharedStrings.NextButtonText;
            CancelBtnStatusVisibilty = Visibility.Collapsed;
            _productService = productService;
            ResumeBtnVisibility = 1;
            DownloadStep = 1;
        }

        private void SubscribeComponentsServiceEvents()
        {
            SubscribeComponentServiceEvents();
        }

        /// <summary>
        /// Every handler attached here is detached in UnSubscribeComponentServiceEvents, which
        /// Cleanup calls; adding a handler here without the matching removal leaves it attached
        /// after Cleanup.
        /// </summary>
        private void SubscribeComponentServiceEvents()
        {
            _componentService.InstallerProgressEvent += ComponentServiceInstallerProgressEvent;
            _componentService.DownloadManagerProgressEvent += ComponentServiceDownloadProgressEvent;
            _componentService.DownloadActionStartEvent += ComponentService_DownloadActionStartEvent;
            _componentService.InstallActionStartEvent += ComponentService_InstallActionStartEvent;
            _componentService.InstallationStartedEvent += ComponentService_InstallationStartedEvent;
            _componentService.InstallationCompletedEvent += ComponentService_InstallationCompletedEvent;
            _componentService.UninstallActionStartEvent += ComponentServiceUninstallActionStartEvent;
            _componentService.UninstallationStartedEvent += ComponentService_UninstallationStartedEvent;
            _componentService.UninstallationCompletedEvent += ComponentService_UninstallationCompletedEvent;
            _componentService.OfflineMediumCreationStartedEvent += ComponentService_OfflineMediumCreationStartedEvent;
            _componentService.OfflineMediumCreationCompletedEvent += ComponentService_OfflineMediumCreationCompletedEvent;
        }

        /// <summary>
        /// Only hides the install bar; download progress events keep updating the download bar
        /// during offline medium creation.
        /// </summary>
        private void ComponentService_OfflineMediumCreationStartedEvent(object sender, EventArgs e)
        {
            IsInstallProgressBarEnabled = false;
        }

        private void UnSubscribeComponentServiceEvents()
        {
            _componentService.InstallerProgressEvent -= ComponentServiceInstallerProgressEvent;
            _componentService.DownloadManagerProgressEvent -= ComponentServiceDownloadProgressEvent;
            _componentService.DownloadActionStartEvent -= ComponentService_DownloadActionStartEvent;
            _componentService.InstallActionStartEvent -= ComponentService_InstallActionStartEvent;
            _componentService.InstallationStartedEvent -= ComponentService_InstallationStartedEvent;
            _componentService.InstallationCompletedEvent -= ComponentService_InstallationCompletedEvent;
            _componentService.UninstallActionStartEvent -= ComponentServiceUninstallActionStartEvent;
            _componentService.UninstallationStartedEvent -= ComponentService_UninstallationStartedEvent;
            _componentService.UninstallationCompletedEvent -= ComponentService_UninstallationCompletedEvent;
            _componentService.OfflineMediumCreationStartedEvent -= ComponentService_OfflineMediumCreationStartedEvent;
            _componentService.OfflineMediumCreationCompletedEvent -= ComponentService_OfflineMediumCreationCompletedEvent;
        }

        /// <summary>
        /// The download bar is turned on only in online download mode. Total and step are taken
        /// from every download action so that the percentage formula has its divisor.
        /// </summary>
        private void ComponentService_DownloadActionStartEvent(object sender, InstallerActionEventArgs e)
        {
            if (_productService.SourceMode == SourceMode.OnlineDownload)
            {
                IsDownloadProcessInitialized = true;
                IsDownloadProgressBarEnabled = true;
            }
            DownloadsTotal = e.ActionsCount;
            DownloadStep = e.CurrentActionIndex;
        }

        /// <summary>
        /// Passing false turns the download bar off before all counters are zeroed.
        /// </summary>
        private void ComponentService_UninstallationStartedEvent(object sender, UninstallationStartEventArgs e)
        {
            ResetProgressBarStatus(false);
        }

        /// <summary>
        /// The reset zeroes both totals first, and then both are set to the same action count, so
        /// the download and install bars are split over the same number of components.
        /// </summary>
        private void ComponentService_InstallationStartedEvent(object sender, InstallationStartEventArgs e)
        {
            ResetProgressBarStatus(true);
            DownloadsTotal = e.ActionsCount;
            InstallTotal = e.ActionsCount;
        }

        /// <summary>
        /// Shows success or failure based on OfflineMediumCreated, then marks the run finished and
        /// returns to the landing page in both cases.
        /// </summary>
        private void ComponentService_OfflineMediumCreationCompletedEvent(object sender, OfflineMediumCompletedEventArgs offlineMediumCompletedEventArgs)
        {
            PopUp.Info(
                 offlineMediumCompletedEventArgs.OfflineMediumCreated
                    ? ProgressStrings.OfflineMediaCreated
                    : ProgressStrings.UnableToCreateOfflineMedia, MessageBoxOption.OK, PopUpType.MessageBox);

            ProgressFinished = true;
            StateService.SwitchState<LandingViewModel>();
        }

        /// <summary>
        /// A successful run stays on this page with Next enabled. An interrupted run shows the
        /// failure message and leaves through SwitchToPage, which goes to recovery when components
        /// are pending.
        /// </summary>
        private void ComponentService_InstallationCompletedEvent(object sender, InstallerActionCompletedEventArgs e)
        {
            if (!e.IsProcessInterrupted)
            {
                PopUp.Info(SharedStrings.InstallationCompletedSuccessfully, MessageBoxOption.OK, PopUpType.MessageBox);
                ProgressFinished = true;
                EnableNextBtn = true;
            }
            else
            {
                PopUp.Info(SharedStrings.InstallationNotCompletedSuccessfully, MessageBoxOption.OK, PopUpType.MessageBox);
                SwitchToPage();
            }
        }

        /// <summary>
        /// With true, the download bar flags are left as they are; with false, both are cleared.
        /// The install bar is always turned on, both status texts return to their initializing
        /// strings, and all counters go to zero.
        /// </summary>
        private void ResetProgressBarStatus(bool enableDownloadProgressBar)
        {
            if (enableDownloadProgressBar == false)
            {
                IsDownloadProcessInitialized = false;
                IsDownloadProgressBarEnabled = false;
            }

            IsInstallationProcessInitialized = true;
            IsInstallProgressBarEnabled = true;

            DownloadStatus = ProgressStrings.InitializingDownloadProcess;
            InstallationStatus = ProgressStrings.InitializingInstallationProcess;

            ResetProgressBarValues();
        }

        /// <summary>
        /// Both percentages and all step counters return to zero; the next start event supplies new
        /// totals for the percentage formulas.
        /// </summary>
        private void ResetProgressBarValues()
        {
            DownloadProgress = 0;
            InstallProgress = 0;
            InstallStep = 0;
            DownloadStep = 0;
            DownloadsTotal = 0;
            InstallTotal = 0;
        }

        /// <summary>
        /// Unlike installation, a successful uninstall forces the install bar to 100 before the
        /// message box and then enables Next; an interrupted one goes to SwitchToPage.
        /// </summary>
        private void ComponentService_UninstallationCompletedEvent(object sender, InstallerActionCompletedEventArgs e)
        {
            if (!e.IsProcessInterrupted)
            {
                InstallProgress = 100;
                PopUp.Info(SharedStrings.UninstallationCompletedSuccessfully, MessageBoxOption.OK, PopUpType.MessageBox);
                EnableNextBtn = true;
                ProgressFinished = true;
            }
            else
            {
                PopUp.Info(SharedStrings.UninstallationNotCompletedSuccessfully, MessageBoxOption.OK, PopUpType.MessageBox);
                SwitchToPage();
            }
        }

        /// <summary>
        /// Speed is rounded to one decimal, so 3.456 becomes 3.5. It is written before
        /// GetDownloadStatus, which zeroes it for a Downloaded status, so a finished download ends
        /// with speed 0.
        /// </summary>
        private void ComponentServiceDownloadProgressEvent(object sender, DownloadProgressEventArgs e)
        {
            DownloadSpeed = Math.Round(e.DownloadSpeed, 1);
            DownloadComponentName = e.ComponentName;
            DownloadStatus = GetDownloadStatus(e.Status);
            UpdateDownloadProgressBarValue(e.Progress);
        }

        /// <summary>
        /// Get DownloadStatus when Action Occurs.
        /// </summary>
        /// <returns>DownloadStatus based on the Status.</returns>
        private string GetDownloadStatus(DownloadStatus eStatus)
        {
            // Besides returning a text, the Downloaded case zeroes DownloadSpeed. Any status other
            // than the three listed throws, and the exception leaves the download progress
            // handler.
            switch (eStatus)
            {
                 case JaldeMex.Installer.Engine.Download.DownloadStatus.Paused:
                    return ProgressStrings.DownloadPaused;
                case JaldeMex.Installer.Engine.Download.DownloadStatus.Downloading:
                    return ProgressStrings.Downloading;
                case JaldeMex.Installer.Engine.Download.DownloadStatus.Downloaded:
                    DownloadSpeed = 0;
                    return ProgressStrings.Downloaded;
                default:
                    throw new ArgumentOutOfRangeException(nameof(eStatus), eStatus, null);
            }
        }

        /// <summary>
        /// Seeds the stored progress with 0 and not completed. Until this action reports
        /// completion, Pause adds its note and the close wait loop keeps waiting.
        /// </summary>
        private void ComponentService_InstallActionStartEvent(object sender, InstallerActionEventArgs e)
        {

            _currentActionProgressEventArgs = new InstallerProgressEventArgs(0, e.CurrentAction, false);
            _currentInstallerAction = e;
            IsInstallationProcessInitialized = true;
            IsInstallProgressBarEnabled = true;
            UpdateInstallerProgressBarView(e);
            UpdateInstallationStatus(e);
        }

        /// <summary>
        /// Only Extract, Register and Unregister set a status text; Download is accepted with no
        /// change and any other action throws. For Paused or Canceled, the message is built from
        /// the action and status enum names joined by ProgressStrings.ProcessIs but is not made
        /// visible here; any other status hides the message.
        /// </summary>
        private void UpdateInstallationStatus(InstallerActionEventArgs e)
        {
            switch (e.CurrentAction)
            {
                case InstallerAction.Extract:
                    Extraction(e.CurrentStatus);
                    break;
                case InstallerAction.Register:
                    Installation(e.CurrentStatus);
                    break;
                case InstallerAction.Unregister:
                    UnInstallation(e.CurrentAction, e.CurrentStatus);
                    break;
                case InstallerAction.Download:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            if (e.CurrentStatus == InstallerStatus.Canceled || e.CurrentStatus == InstallerStatus.Paused)
            {
                PauseOrResumeStatus = e.CurrentAction + ProgressStrings.ProcessIs + e.CurrentStatus;
            }
            else
            {
                ShowOrHidePauseOrResumeStatus = false;
            }
        }

        /// <summary>
        /// Statuses other than Paused, Canceled and Running leave InstallationStatus unchanged; the
        /// same holds in Installation and UnInstallation.
        /// </summary>
        private void Extraction(InstallerStatus eCurrentStatus)
        {
            switch (eCurrentStatus)
            {
                case InstallerStatus.Paused:
                    {
                        InstallationStatus = ProgressStrings.ExtractionPaused;
                    }
                    break;
                case InstallerStatus.Canceled:
                    {
                        InstallationStatus = ProgressStrings.ExtractionCancelled;
                    }
                    break;
                case InstallerStatus.Running:
                    {
                        InstallationStatus = ProgressStrings.Extracting;
                    }
                    break;
            }
        }

        private void Installation(InstallerStatus eCurrentStatus)
        {
            switch (eCurrentStatus)
            {
                case InstallerStatus.Paused:
                    {
                        InstallationStatus = ProgressStrings.InstalallationPaused;
                    }
                    break;
                case InstallerStatus.Canceled:
                    {
                        InstallationStatus = ProgressStrings.InstallationCancelled;
                    }
                    break;

                case InstallerStatus.Running:
                    {
                        InstallationStatus = ProgressStrings.Installing;
                    }
                    break;
            }
        }

        /// <summary>
        /// The action argument is not read; only the status picks the text.
        /// </summary>
        private void UnInstallation(InstallerAction eCurrentAction, InstallerStatus eCurrentStatus)
        {
            switch (eCurrentStatus)
            {
                case InstallerStatus.Paused:
                    {
                        InstallationStatus = ProgressStrings.UninstallationPaused;
                    }
                    break;
                case InstallerStatus.Canceled:
                    {
                        InstallationStatus = ProgressStrings.UninstallationCancelled;
                    }
                    break;
                case InstallerStatus.Running:
                    {
                        InstallationStatus = ProgressStrings.Uninstalling;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets the step and total that the install percentage formula relies on and shows the name
        /// of the event's component.
        /// </summary>
        private void UpdateInstallerProgressBarView(InstallerActionEventArgs e)
        {
            InstallTotal = e.ActionsCount;
            InstallStep = e.CurrentActionIndex;
            InstallValviliaLabel = e.Component.Name;
        }

        /// <summary>
        /// Every event is stored first, for Pause and the close wait loop. Install counts two
        /// sub-steps per component, extract then register, so Extract passes 2*(InstallStep-1)
        /// completed sub-steps and Register 2*InstallStep-1. Uninstall counts one sub-step per
        /// component, and Download actions change no value.
        /// </summary>
        private void ComponentServiceInstallerProgressEvent(object sender, InstallerProgressEventArgs e)
        {
            _currentActionProgressEventArgs = e;
            IsInstallProgressBarEnabled = true;
            switch (e.CurrentAction)
            {
                case InstallerAction.Extract:
                    {
                        InstallationStatus = !e.IsActionCompleted
                            ? ProgressStrings.Extracting
                            : ProgressStrings.ExtractionCompleted;
                        // With InstallTotal 4, InstallStep 3 and ProgressValue 40, each sub-step
                        // is 12.5 and 4 sub-steps are done, giving 50 + 5 = 55.0 percent.
                        UpdateInstallProgressBarValue(e, 2, InstallStep - 1 + (InstallStep - 1));
                    }
                    break;
                case InstallerAction.Register:
                    {
                        InstallationStatus = !e.IsActionCompleted
                            ? ProgressStrings.Installing
                            : ProgressStrings.InstallCompleted;
                        // The same inputs for Register count 5 completed sub-steps, giving 62.5 +
                        // 5 = 67.5 percent, so the register half follows the extract half of the
                        // same component.
                        UpdateInstallProgressBarValue(e, 2, InstallStep - 1 + InstallStep);
                    }
                    break;
                case InstallerAction.Unregister:
                    {

                        InstallationStatus = !e.IsActionCompleted
                            ? ProgressStrings.Uninstalling
                            : ProgressStrings.UninstallCompleted;
                        // With InstallTotal 5, InstallStep 3 and ProgressValue 50, each component
                        // is 20, giving 40 + 10 = 50 percent.
                        UpdateInstallProgressBarValue(e, 1, InstallStep - 1);
                    }
                    break;
            }
        }

        /// <summary>
        /// Same as the install action start, except that it also hides the download bar.
        /// </summary>
        private void ComponentServiceUninstallActionStartEvent(object sender, InstallerActionEventArgs e)
        {
            _currentActionProgressEventArgs = new InstallerProgressEventArgs(0, e.CurrentAction, false);
            _currentInstallerAction = e;
            IsInstallationProcessInitialized = true;
            IsDownloadProgressBarEnabled = false;
            IsInstallProgressBarEnabled = true;
            UpdateInstallerProgressBarView(e);
            UpdateInstallationStatus(e);
        }

        /// <summary>
        /// Sets State directly to the instance from the SimpleIoc container instead of calling
        /// SwitchState.
        /// </summary>
        protected override void NavigateNext()
        {
            StateService.State = SimpleIoc.Default.GetInstance<InstallationFinishedViewModel>();
        }

        /// <summary>
        /// Runs the same confirm-and-cancel path as Close; the argument is not read there.
        /// </summary>
        protected override void NavigateCancel()
        {
            Close("xx");
        }

        /// <summary>
        /// System.Timers raises this on a thread pool thread every two seconds while the timer is
        /// enabled. Only the resuming message is hidden here, and the timer then stops itself; a
        /// pause note is left for other code to hide.
        /// </summary>
        private void TimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (PauseOrResumeStatus == ProgressStrings.ProcessResuming)
            {
                ShowOrHidePauseOrResumeStatus = false;

                if (_statusDurationTimer.Enabled)
                {
                    _statusDurationTimer.Stop();
                }
            }
        }

        private void Pause()
        {
            // The note is added only while an action has started and not reported completion; it
            // is appended to the current installation text and made visible.
            if (_currentActionProgressEventArgs != null && (!_currentActionProgressEventArgs.IsActionCompleted))
            {
                UpdateStatus(InstallationStatus + " " + ProgressStrings.PauseAfterCompletionProcess);
            }

            StopDownoadChannel();
            PauseBtnVisibility++;
            // Rounds the resume counter up to an even value. Alternating clicks from the starting
            // 0 and 1 leave pause odd and resume even after each Pause.
            if (ResumeBtnVisibility % 2 != 0)
            {
                ResumeBtnVisibility++;
            }
            _componentService.PauseCurrentAction();
        }

        private void StopDownoadChannel()
        {
            _downloadManagerService.Pause();
        }

        private void UpdateStatus(string message)
        {
            ShowOrHidePauseOrResumeStatus = true;
            PauseOrResumeStatus = message;
        }

        public RelayCommand PauseCommand
        {
            get { return _pauseCommand ?? (_pauseCommand = new RelayCommand(Pause)); }
            set { _pauseCommand = value; }
        }

        public RelayCommand ResumeCommand
        {
            get { return _resumeCommand ?? (_resumeCommand = new RelayCommand(Resume)); }
            set { _resumeCommand = value; }
        }

        private void Resume()
        {
            // The download status is set back to Downloading only while the step has not reached
            // the total and the last status was not Downloaded.
            if (DownloadStep != DownloadsTotal && DownloadStatus != ProgressStrings.Downloaded)
            {
                DownloadStatus = ProgressStrings.Downloading;
            }

            // Shows the resuming message and restarts the timer, which hides it on its next tick,
            // about two seconds later.
            UpdateStatus(ProgressStrings.ProcessResuming);

            ChangeTimerAction(true);
            ResumeBtnVisibility++;

            // Does the same as Pause in reverse: after alternating clicks the pause counter is
            // made even while the resume counter is odd.
            if (PauseBtnVisibility % 2 != 0)
            {
                PauseBtnVisibility++;
            }
            _downloadManagerService.Resume();
            _componentService.ResumeCurrentAction();
        }

        /// <summary>
        /// Each download gets an equal share of 100. Completed downloads (DownloadStep - 1) fill
        /// their shares, and the current percentage fills part of the next share. For example,
        /// DownloadsTotal 4, DownloadStep 2 and progress 60 give 25 + 15 = 40.0.
        /// </summary>
        public void UpdateDownloadProgressBarValue(int progressPercentage)
        {
            var progressPerValvilia = 100f / DownloadsTotal;
            var progressPercentageFloatValue = progressPercentage * progressPerValvilia / 100;
            DownloadProgress = Math.Round(progressPerValvilia * (DownloadStep - 1) + progressPercentageFloatValue, 1);
        }

        /// <summary>
        /// installerActionSteps is the number of sub-steps per component and currentStep the number
        /// already done. The bar is split into InstallTotal * installerActionSteps equal parts.
        /// </summary>
        private void UpdateInstallProgressBarValue(InstallerProgressEventArgs args, int installerActionSteps,
            int currentStep)
        {
            // The cast to float keeps the division fractional, so 100 / 8 is 12.5 rather than 12.
            var progressPerValvilia = 100 / ((float)InstallTotal * installerActionSteps);
            var progressPercentageFloatValue = (args.ProgressValue * progressPerValvilia) / 100;
            InstallProgress = Math.Round(progressPerValvilia * currentStep + progressPercentageFloatValue, 1);

            // A completed action hides the pause or resume note, including a note Pause added.
            if (args.IsActionCompleted)
            {
                ShowOrHidePauseOrResumeStatus = false;
            }
        }

        /// <summary>
        /// Blocks its thread, polling every 100 ms, until the last progress event reports
        /// completion; when nothing has started (null) it does not wait. Close only calls it from a
        /// worker task.
        /// </summary>
        private void WaitUntilCurrentBackgroundWorkerComplete()
        {
            while (_currentActionProgressEventArgs != null && (_currentActionProgressEventArgs.IsActionCompleted == false))
            {
                Thread.Sleep(100);
            }

            // Download cancellation follows the wait, so it happens after the component action has
            // reported completion.
            _downloadManagerService.CancelCurrentProcess();
        }

        public bool IsInstallationProcessInitialized
        {
            get { return _isInstallationProcessInitialized; }
            set
            {
                _isInstallationProcessInitialized = value;
                RaisePropertyChanged(nameof(IsInstallationProcessInitialized));
            }
        }

        public bool IsDownloadProcessInitialized
        {
            get { return _isDownloadProcessInitialized; }
            set
            {
                _isDownloadProcessInitialized = value;
                RaisePropertyChanged(nameof(IsDownloadProcessInitialized));
            }
        }

        /// <summary>
        /// After a Yes, the component action is cancelled and downloads are paused at once, both
        /// counters return to 1, and a worker task waits for the action before marking the run
        /// finished. Update installations stay on this page; others go to recovery or landing.
        /// </summary>
        public void Close(object xxx)
        {
            if (WarningBeforeClose())
            {
                EnableCancelBtn = false;
                _componentService.CancelInstallerAction();
                StopDownoadChannel();
                PauseBtnVisibility = 1;
                ResumeBtnVisibility = 1;

                // The wait sleeps in a loop, so it runs on a worker task; ProgressFinished and
                // SwitchToPage are then called from that worker thread.
                Task.Factory.StartNew(() =>
                {
                    WaitUntilCurrentBackgroundWorkerComplete();
                    ProgressFinished = true;
                    if(_productService.InstallationType != InstallationType.Update)
                    {
                        SwitchToPage();
                    }
                });
            }
            else
            {
                // Undoes the Visible set by WarningBeforeClose when the user does not answer Yes.
                CancelBtnStatusVisibilty = Visibility.Collapsed;
            }
        }

        private void SwitchToPage()
        {
            // Pending components from the service send the user to the recovery page; an empty
            // list returns to landing.
            if (_componentService.GetPendingComponentList().Count > 0)
            {
                StateService.SwitchState<RecoveryComponentViewModel>();
            }
            else
            {
                StateService.SwitchState<LandingViewModel>();
            }
        }

        private bool WarningBeforeClose()
        {
            // The cancel status is shown before asking; any answer other than Yes counts as
            // declining.
            CancelBtnStatusVisibilty = Visibility.Visible;
            var messageBoxResult = PopUp.Warning(ProgressStrings.DoYouWantStopCurrentProcess,
                MessageBoxOption.YesNo, PopUpType.MessageBox);

            if (messageBoxResult != MessageBoxResult.Yes)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// true starts the timer; false stops it only if it is running. In this class only Resume
        /// calls it, with true.
        /// </summary>
        private void ChangeTimerAction(bool status)
        {
            if (status)
            {
                _statusDurationTimer.Start();
            }
            else
            {
                if (_statusDurationTimer.Enabled)
                {
                    _statusDurationTimer.Stop();
                }
            }
        }

        public override void CloseCurrentState()
        {
            // Dispatcher.Invoke runs the block on the UI thread and waits for it, so the cancel
            // request is sent before Shutdown is called.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                CancelBtnStatusVisibilty = Visibility.Visible;
                ShowOrHidePauseOrResumeStatus = false;
                _componentService.CancelInstallerAction();
                PauseBtnVisibility = 1;
                ResumeBtnVisibility = 1;
            });

            System.Windows.Application.Current.Shutdown();
        }

        public override void Cleanup()
        {
            // Removes this type's SimpleIoc registration, detaches every service handler, clears
            // the download service's cancellation status and stops the timer.
            SimpleIoc.Default.Unregister<ProgressViewModel>();
            UnSubscribeComponentServiceEvents();
            _downloadManagerService.ResetCancellationStatus();
            _statusDurationTimer.Stop();
        }
    }
}
