/*
 * Drives the installer's progress page by turning the facade's download, install, uninstall,
 * offline-medium and help events into bindable properties for two progress bars, their step
 * counters and status texts. Action-start events set the totals and current step, and the progress
 * events that follow map each action's own percentage onto the overall bar using those steps. The
 * Pause, Resume and Close commands call back into the facade, and Close waits on a background task
 * until the last progress event reports the current action complete before leaving the page. The
 * last InstallerProgressEventArgs received is the state that Pause and that wait both read, and a
 * two-second timer hides the transient resuming message. Handlers are attached in the constructor
 * and detached again in Cleanup.
 */
using System;
using System.IO;
using System.Timers;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Helper;
using JaldeMex.Installer.Translations;
using JaldeMex.Installer.Utilities;
using ProgressStrings = JaldeMex.Installer.Translations.ProgressStrings;

namespace JaldeMex.Installer.ViewModels
{
    /// <summary>
    /// Each setter below raises PropertyChanged under its own property name on every assignment,
    /// even when the value does not change.
    /// </summary>
    public class ProgressViewModel : StateViewModel
    {
        #region Properties

        private int _downloadStep;
        public string StepTranslation => ProgressStrings.Step;
        private int _downloadsTotal;
        private int _installStep;
        private int _installTotal;
        /// <summary>
        /// Click counters behind PauseBtnVisibility and ResumeBtnVisibility; they are only
        /// incremented or reset to 1, so their parity carries the meaning (see Pause and Resume).
        /// </summary>
        private int _pauseClickCount;
        private int _resumeClickCount;
        private double _downloadProgress;
        private double _installProgress;
        private double _downloadSpeed;
        private string _downloadComponentName;
        private string _installationStatus;
        private string _installValviliaLabel;
        private bool _isInstallProgressBarEnabled;
        private bool _isDownloadProgressBarEnabled;
        private bool _progressFinished;
        /// <summary>
        /// Last action progress received; it stays null until an install or uninstall action
        /// starts. Pause and WaitUntilCurrentBackgroundWorkerComplete treat a non-null value whose
        /// IsActionCompleted is false as an action still running.
        /// </summary>
        private InstallerProgressEventArgs _currentActionProgressEventArgs;

        public string DownloadComponentName
        {
            get => _downloadComponentName;
            set
            {
                _downloadComponentName = value;
                RaisePropertyChanged("DownloadComponentName");
            }
        }

        public string InstallValviliaLabel
        {
            get => _installValviliaLabel;
            set
            {
                _installValviliaLabel = value;
                RaisePropertyChanged("InstallValviliaLabel");
            }
        }

        public string InstallationStatus
        {
            get => _installationStatus;
            set
            {
                _installationStatus = value;
                RaisePropertyChanged("InstallationStatus");
            }
        }

        private string _pauseOrResumeStatus;

        public string PauseOrResumeStatus
        {
            // Returns an empty string instead of null, so bindings and the comparison in
            // TimerElapsed see text before any status has been set.
            get => _pauseOrResumeStatus ?? string.Empty;
            set
            {
                _pauseOrResumeStatus = value;
                RaisePropertyChanged("PauseOrResumeStatus");
            }
        }

        public bool IsDownloadProgressBarEnabled
        {
            get => _isDownloadProgressBarEnabled;
            set
            {
                _isDownloadProgressBarEnabled = value;
                RaisePropertyChanged("IsDownloadProgressBarEnabled");
            }
        }

        public bool IsInstallProgressBarEnabled
        {
            get => _isInstallProgressBarEnabled;
            set
            {
                _isInstallProgressBarEnabled = value;
                RaisePropertyChanged("IsInstallProgressBarEnabled");
            }
        }

        private bool _isProcessCompleted;

        public bool IsProcessCompleted
        {
            get => _isProcessCompleted;
            set
            {
                _isProcessCompleted = value;
                RaisePropertyChanged("IsProcessCompleted");
            }
        }

        private string _downloadStatus;

        public string DownloadStatus
        {
            get => _downloadStatus;
            set
            {
                _downloadStatus = value;
                RaisePropertyChanged("DownloadStatus");
            }
        }

        /// <summary>
        /// Exposes the pause click counter as an int, not a Visibility; it starts at the field
        /// default 0.
        /// </summary>
        public int PauseBtnVisibility
        {
            get => _pauseClickCount;
            set
            {
                _pauseClickCount = value;
                RaisePropertyChanged("PauseBtnVisibility");
            }
        }

        public int ResumeBtnVisibility
        {
            get => _resumeClickCount;
            set
            {
                _resumeClickCount = value;
                RaisePropertyChanged("ResumeBtnVisibility");
            }
        }

        public double DownloadProgress
        {
            get => _downloadProgress;
            set
            {
                _downloadProgress = value;
                RaisePropertyChanged("DownloadProgress");
            }
        }

        public double DownloadSpeed
        {
            get => _downloadSpeed;
            set
            {
                _downloadSpeed = value;
                RaisePropertyChanged("DownloadSpeed");
            }
        }

        public int DownloadsTotal
        {
            get => _downloadsTotal;
            set
            {
                _downloadsTotal = value;
                RaisePropertyChanged("DownloadsTotal");
            }
        }

        public double InstallProgress
        {
            get => _installProgress;
            set
            {
                _installProgress = value;
                RaisePropertyChanged("InstallProgress");
            }
        }

        public int InstallTotal
        {
            get => _installTotal;
            set
            {
                _installTotal = value;
                RaisePropertyChanged("InstallTotal");
            }
        }

        public int DownloadStep
        {
            get => _downloadStep;
            set
            {
                _downloadStep = value;
                RaisePropertyChanged("DownloadStep");
            }
        }

        public int InstallStep
        {
            get => _installStep;
            set
            {
                _installStep = value;
                RaisePropertyChanged("InstallStep");
            }
        }

        public bool ProgressFinished
        {
            get => _progressFinished;
            set
            {
                _progressFinished = value;
                RaisePropertyChanged("ProgressFinished");
            }
        }

        /// <summary>
        /// Hides the resuming message about two seconds after Resume; it is stopped by
        /// TimerElapsed, ChangeTimerAction(false) or Cleanup.
        /// </summary>
        private readonly Timer _statusDurationTimer;
        private Visibility _cancelBtnStatusVisibility;

        public Visibility CancelBtnStatusVisibility
        {
            get => _cancelBtnStatusVisibility;
            set
            {
                _cancelBtnStatusVisibility = value;
                RaisePropertyChanged("CancelBtnStatusVisibility");
            }
        }

        private bool _showOrHidePauseOrResumeStatus;

        public bool ShowOrHidePauseOrResumeStatus
        {
            get => _showOrHidePauseOrResumeStatus;
            set
            {
                _showOrHidePauseOrResumeStatus = value;
                RaisePropertyChanged("ShowOrHidePauseOrResumeStatus");
            }
        }

        #endregion

        public ProgressViewModel(Engine.Facade.Facade facade)
        {
            // Created enabled, so it ticks every 2000 ms from construction; AutoReset keeps its
            // default of true, so it repeats until stopped, and Elapsed is raised on a thread-pool
            // thread because no SynchronizingObject is set.
            _statusDurationTimer = new Timer {Interval = 2000, Enabled = true};
            _statusDurationTimer.Elapsed += TimerElapsed;
            _facade = facade;
            // Handlers are attached here, before the view loads, so events the facade raises
            // earlier already update this instance.
            SubscribeComponentsServiceEvents();
        }

        #region Initialization

        private RelayCommand _viewLoaded;

        public RelayCommand ViewLoaded
        {
            // The command is created on first read and then reused; a value assigned through the
            // setter replaces it.
            get { return _viewLoaded ?? (_viewLoaded = new RelayCommand(UserControlLoaded)); }
            set => _viewLoaded = value;
        }

        /// <summary>
        /// Runs through ViewLoaded and puts the page into its starting state: back and next
        /// disabled and the cancel status collapsed.
        /// </summary>
        public void UserControlLoaded()
        {
            
            DownloadStatus = ProgressStrings.InitializingDownloadProcess;
            DownloadComponentName = ProgressStrings.InitializingDownloadComponent;
            ShowNavigationView = true;
            EnableBackBtn = false;
            EnableNextBtn = false;
            NextBtnContent = SharedStrings.NextButtonText;
            CancelBtnStatusVisibility = Visibility.Collapsed;
            // With the pause counter at its default 0 (even) and this at 1 (odd), the counters
            // have the same parity as after a Resume, which is the not-paused state.
            ResumeBtnVisibility = 1;
            // Starting at step 1 means UpdateDownloadProgressBarValue counts no finished
            // downloads, (1 - 1) slots, until a DownloadActionStartEvent supplies the real index.
            DownloadStep = 1;
            // Worked out once per load; the call may also set HideAd as a side effect.
            AdvertisementSource = GetAdvertisementPathForSelectedVersion();
            
        }

        private void SubscribeComponentsServiceEvents()
        {
            SubscribeComponentServiceEvents();
        }

        /// <summary>
        /// Public; each call adds all eleven handlers again, so every call needs its own
        /// UnSubscribeComponentServiceEvents for none of them to stay attached.
        /// </summary>
        public void SubscribeComponentServiceEvents()
        {
            _facade.InstallerProgressEvent += Facade_InstallerProgressEvent;
            _facade.DownloadManagerProgressEvent += Facade_DownloadProgressEvent;
            _facade.DownloadActionStartEvent += Facade_DownloadActionStartEvent;
            _facade.InstallActionStartEvent += Facade_InstallActionStartEvent;
            _facade.InstallationStartedEvent += Facade_InstallationStartedEvent;
            _facade.InstallationCompletedEvent += Facade_InstallationCompletedEvent;
            _facade.UninstallActionStartEvent += Facade_UninstallActionStartEvent;
            _facade.UninstallationStartedEvent += Facade_UninstallationStartedEvent;
            _facade.OfflineMediumCreationStartedEvent += Facade_OfflineMediumCreationStartedEvent;
            _facade.OfflineMediumCreationCompletedEvent += Facade_OfflineMediumCreationCompletedEvent;
            _facade.HelpProgressEvent += Facade_HelpProgressEvent;
        }

        private int _helpProgress;

        public int HelpProgress
        {
            get => _helpProgress;
            set
            {
                _helpProgress = value;
                RaisePropertyChanged("HelpProgress");
            }
        }

        private bool _showHelpProgressBar;

        public bool ShowHelpProgressBar
        {
            get => _showHelpProgressBar;
            set
            {
                _showHelpProgressBar = value;
                RaisePropertyChanged("ShowHelpProgressBar");
            }
        }

        /// <summary>
        /// The first help progress event makes the help bar visible, and it stays visible; the
        /// value is copied as it arrives.
        /// </summary>
        public void Facade_HelpProgressEvent(object sender, ProgressEventArgs e)
        {
            ShowHelpProgressBar = true;
            HelpProgress = e.Progress;
        }

        public void Facade_OfflineMediumCreationStartedEvent(object sender, EventArgs e)
        {
            IsInstallProgressBarEnabled = false;
        }

        /// <summary>
        /// Removes the same eleven handlers that SubscribeComponentServiceEvents adds.
        /// </summary>
        private void UnSubscribeComponentServiceEvents()
        {
            _facade.InstallerProgressEvent -= Facade_InstallerProgressEvent;
            _facade.DownloadManagerProgressEvent -= Facade_DownloadProgressEvent;
            _facade.DownloadActionStartEvent -= Facade_DownloadActionStartEvent;
            _facade.InstallActionStartEvent -= Facade_InstallActionStartEvent;
            _facade.InstallationStartedEvent -= Facade_InstallationStartedEvent;
            _facade.InstallationCompletedEvent -= Facade_InstallationCompletedEvent;
            _facade.UninstallActionStartEvent -= Facade_UninstallActionStartEvent;
            _facade.UninstallationStartedEvent -= Facade_UninstallationStartedEvent;
            _facade.OfflineMediumCreationStartedEvent -= Facade_OfflineMediumCreationStartedEvent;
            _facade.OfflineMediumCreationCompletedEvent -= Facade_OfflineMediumCreationCompletedEvent;
            _facade.HelpProgressEvent -= Facade_HelpProgressEvent;
        }


        public void Facade_DownloadActionStartEvent(object sender, ActionInformationEventArgs e)
        {
            // Only online mode marks the download as initialized; in any other source mode the
            // flag keeps its previous value, while the totals and step still update.
            if (_facade.GetSourceMode() == SourceMode.Online)
            {
                IsDownloadProcessInitialized = true;
            }
            DownloadsTotal = e.ActionsCount;
            DownloadStep = e.CurrentActionIndex;
        }

        /// <summary>
        /// Uninstall passes false, so the download flags are cleared as well; install passes true
        /// and leaves them as they are.
        /// </summary>
        public void Facade_UninstallationStartedEvent(object sender, EventArgs e)
        {
            ResetProgressBarStatus(false);
        }

        public void Facade_InstallationStartedEvent(object sender, EventArgs e)
        {
            ResetProgressBarStatus(true);
        }

        /// <summary>
        /// Shows a success or failure message depending on the result, marks progress finished and
        /// always returns to the landing page.
        /// </summary>
        private void Facade_OfflineMediumCreationCompletedEvent(object sender, ActionCompletedEventArgs offlineMediumCompletedEventArgs)
        {
            PopUp.Info(offlineMediumCompletedEventArgs.IsActionSuccessfully
                    ? ProgressStrings.OfflineMediaCreated
                    : ProgressStrings.UnableToCreateOfflineMedia, MessageBoxOption.Ok);
            ProgressFinished = true;
            StateService.SwitchState<LandingViewModel>();
        }

        /// <summary>
        /// On failure it leaves through SwitchToPage without a message; on success it forces the
        /// install bar to 100 and enables Next, so the user moves on through NavigateNext.
        /// </summary>
        private void Facade_InstallationCompletedEvent(object sender, ActionCompletedEventArgs e)
        {
            if (!e.IsActionSuccessfully)
            {
                SwitchToPage();
                return;
            }
            PopUp.Info((SharedStrings.InstallationCompletedSuccessfully), MessageBoxOption.Ok);
            InstallProgress = 100.0;
            ProgressFinished = true;
            EnableNextBtn = true;
        }

        /// <summary>
        /// Both paths mark installation as initialized, disable the install bar, restore the
        /// initializing texts and zero every bar value and counter.
        /// </summary>
        public void ResetProgressBarStatus(bool enableDownloadProgressBar)
        {
            if (!enableDownloadProgressBar)
            {
                IsDownloadProcessInitialized = false;
                IsDownloadProgressBarEnabled = false;
            }
            IsInstallationProcessInitialized = true;
            IsInstallProgressBarEnabled = false;
            DownloadStatus = ProgressStrings.InitializingDownloadProcess;
            InstallationStatus = ProgressStrings.InitializingInstallationProcess;
            ResetProgressBarValues();
        }

        public void ResetProgressBarValues()
        {
            DownloadProgress = 0.0;
            InstallProgress = 0.0;
            InstallStep = 0;
            DownloadStep = 0;
            DownloadsTotal = 0;
            InstallTotal = 0;
        }


        /// <summary>
        /// The download bar is turned on by any status other than Downloaded; a Downloaded event
        /// leaves the bar's enabled state as it is.
        /// </summary>
        public void Facade_DownloadProgressEvent(object sender, DownloadProgressEventArgs e)
        {
            if (e.Status != Engine.Download.DownloadStatus.Downloaded)
            {
                IsDownloadProgressBarEnabled = true;
            }
            // The rounded speed is set first, and GetDownloadStatus on the next lines then sets it
            // to 0 for Downloaded, so a finished component shows 0 speed.
            DownloadSpeed = Math.Round(e.DownloadSpeed, 1);
            DownloadComponentName = e.ComponentName;
            DownloadStatus = GetDownloadStatus(e.Status);
            UpdateDownloadProgressBarValue(e.Progress);
        }

        /// <summary>
        /// Maps the three known download states to display text; any other value throws, and the
        /// exception comes out of Facade_DownloadProgressEvent.
        /// </summary>
        public string GetDownloadStatus(Engine.Download.DownloadStatus eStatus)
        {
            switch (eStatus)
            {
                case Engine.Download.DownloadStatus.Downloaded:
                    DownloadSpeed = 0;
                    return ProgressStrings.Downloaded;
                case Engine.Download.DownloadStatus.Downloading:
                    return ProgressStrings.Downloading;
                case Engine.Download.DownloadStatus.Paused:
                    return ProgressStrings.DownloadPaused;
                default:
                    throw new ArgumentOutOfRangeException("eStatus", eStatus, null);
            }
        }

        public void Facade_InstallActionStartEvent(object sender, ActionInformationEventArgs e)
        {
            // Seeds the shared progress with 0 and not completed, so Pause and the close wait see
            // an action in progress until a progress event reports it complete.
            _currentActionProgressEventArgs = new InstallerProgressEventArgs(0, e.CurrentAction, false);
            IsInstallationProcessInitialized = true;
            IsInstallProgressBarEnabled = true;
            UpdateInstallerProgressBarView(e);
            UpdateInstallationStatus(e);
        }

        /// <summary>
        /// Start events for Download change no text; an action outside the four handled values
        /// throws.
        /// </summary>
        private void UpdateInstallationStatus(ActionInformationEventArgs e)
        {
            switch (e.CurrentAction)
            {
                case InstallerAction.Extraction:
                    Extraction(e.CurrentStatus);
                    break;
                case InstallerAction.Install:
                    Installation(e.CurrentStatus);
                    break;
                case InstallerAction.Uninstall:
                    UnInstallation(e.CurrentStatus);
                    break;
                case InstallerAction.Download:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Pause and Canceled write a message but leave its visibility as it is; any other
            // status hides the message.
            if (e.CurrentStatus == InstallerStatusDto.Canceled ||
                e.CurrentStatus == InstallerStatusDto.Pause)
            {
                // Built from the enum names of the action and status around the ProcessIs text,
                // for example Install, ProcessIs, Pause.
                PauseOrResumeStatus = e.CurrentAction + ProgressStrings.ProcessIs + e.CurrentStatus;
            }
            else
            {
                ShowOrHidePauseOrResumeStatus = false;
            }
        }

        /// <summary>
        /// Only Pause, Canceled and Started change the text; any other status leaves the previous
        /// InstallationStatus in place, and the same rule holds for Installation and UnInstallation
        /// below.
        /// </summary>
        public void Extraction(InstallerStatusDto eCurrentStatus)
        {
            switch (eCurrentStatus)
            {
                case InstallerStatusDto.Pause:
                    InstallationStatus = ProgressStrings.ExtractionPaused;
                    break;
                case InstallerStatusDto.Canceled:
                    InstallationStatus = ProgressStrings.ExtractionCancelled;
                    break;
                case InstallerStatusDto.Started:
                    InstallationStatus = ProgressStrings.Extracting;
                    break;
            }
        }

        public void Installation(InstallerStatusDto eCurrentStatus)
        {
            switch (eCurrentStatus)
            {
                case InstallerStatusDto.Pause:
                    InstallationStatus = ProgressStrings.InstalallationPaused;
                    break;
                case InstallerStatusDto.Canceled:
                    InstallationStatus = ProgressStrings.InstallationCancelled;
                    break;
                case InstallerStatusDto.Started:
                    InstallationStatus = ProgressStrings.Installing;
                    break;
            }
        }

        public void UnInstallation(InstallerStatusDto eCurrentStatus)
        {
            switch (eCurrentStatus)
            {
                case InstallerStatusDto.Pause:
                    InstallationStatus = ProgressStrings.UninstallationPaused;
                    break;
                case InstallerStatusDto.Canceled:
                    InstallationStatus = ProgressStrings.UninstallationCancelled;
                    break;
                case InstallerStatusDto.Started:
                    InstallationStatus = ProgressStrings.Uninstalling;
                    break;
            }
        }

        /// <summary>
        /// The step and total set here are what UpdateInstallProgressBarValue uses to place later
        /// progress events on the bar.
        /// </summary>
        public void UpdateInstallerProgressBarView(ActionInformationEventArgs e)
        {
            InstallTotal = e.ActionsCount;
            InstallStep = e.CurrentActionIndex;
            InstallValviliaLabel = e.ComponentName;
        }

        /// <summary>
        /// Stores the event as the shared current progress before anything else, which is what lets
        /// the close wait end once IsActionCompleted is true.
        /// </summary>
        public void Facade_InstallerProgressEvent(object sender, InstallerProgressEventArgs e)
        {
            _currentActionProgressEventArgs = e;
            IsInstallProgressBarEnabled = true;
            switch (e.CurrentAction)
            {
                case InstallerAction.Extraction:
                    InstallationStatus = e.IsActionCompleted
                        ? ProgressStrings.ExtractionCompleted
                        : ProgressStrings.Extracting;
                    // Install operations give each component two slots, extraction then install:
                    // extraction fills slot 2*(step-1). With InstallTotal 3, InstallStep 2 and
                    // ProgressValue 50, each slot is 100/6 ≈ 16.67, giving 16.67*2 + 8.33 ≈ 41.7.
                    UpdateInstallProgressBarValue(e, 2, InstallStep - 1 + InstallStep - 1);
                    break;
                case InstallerAction.Install:
                    InstallationStatus = e.IsActionCompleted
                        ? ProgressStrings.InstallCompleted
                        : ProgressStrings.Installing;
                    // The install phase fills the second slot, 2*(step-1)+1; with the same numbers
                    // that is 16.67*3 + 8.33 ≈ 58.3.
                    UpdateInstallProgressBarValue(e, 2, InstallStep - 1 + InstallStep);
                    break;
                case InstallerAction.Uninstall:
                    InstallationStatus = e.IsActionCompleted
                        ? ProgressStrings.UninstallCompleted
                        : ProgressStrings.Uninstalling;
                    // Uninstall uses one slot per component: InstallTotal 3, InstallStep 2 and
                    // ProgressValue 50 give 33.33*1 + 16.67 = 50.0.
                    UpdateInstallProgressBarValue(e, 1, InstallStep - 1);
                    break;
            }
        }

        /// <summary>
        /// Same as the install start, but it also disables the download bar, since uninstalling
        /// downloads nothing.
        /// </summary>
        public void Facade_UninstallActionStartEvent(object sender, ActionInformationEventArgs e)
        {
            _currentActionProgressEventArgs = new InstallerProgressEventArgs(0, e.CurrentAction, false);
            IsInstallationProcessInitialized = true;
            IsDownloadProgressBarEnabled = false;
            IsInstallProgressBarEnabled = true;
            UpdateInstallerProgressBarView(e);
            UpdateInstallationStatus(e);
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Resolves the finished page from the SimpleIoc container and sets it as the current state
        /// directly.
        /// </summary>
        protected override void NavigateNext()
        {
            StateService.State = SimpleIoc.Default.GetInstance<InstallationFinishedViewModel>();
        }

        /// <summary>
        /// Goes through Close, which asks the user for confirmation before cancelling.
        /// </summary>
        protected override void NavigateCancel()
        {
            Close("xx");
        }

        #endregion

        #region Update Methods

        /// <summary>
        /// Hides the message only when it is still the resuming text, then stops the timer; any
        /// other message, such as a pause note, keeps the timer firing every two seconds with no
        /// effect.
        /// </summary>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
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

        /// <summary>
        /// Pause: notes a pending pause if an action is in progress, stops the download channel,
        /// flips the counters and asks the facade to pause the current action.
        /// </summary>
        private void Pause()
        {
            // A running action is not stopped at once, so the current status gets the
            // pause-after-completion note appended and the message is shown.
            if (_currentActionProgressEventArgs != null && !_currentActionProgressEventArgs.IsActionCompleted)
            {
                UpdateStatus(InstallationStatus + " " + ProgressStrings.PauseAfterCompletionProcess);
            }
            _facade.StopDownloadChannel();
            PauseBtnVisibility += 1;
            // Trace from the start (pause 0, resume 1): pause becomes 1 (odd) and resume becomes 2
            // (even), so after a Pause the pause counter is odd and the resume counter is even.
            if (ResumeBtnVisibility % 2 != 0)
            {
                ResumeBtnVisibility += 1;
            }
            _facade.PauseCurrentAction();
        }

        public void UpdateStatus(string message)
        {
            ShowOrHidePauseOrResumeStatus = true;
            PauseOrResumeStatus = message;
        }

        private RelayCommand _pauseCommand;

        public RelayCommand PauseCommand
        {
            get { return _pauseCommand ?? (_pauseCommand = new RelayCommand(Pause)); }
            set => _pauseCommand = value;
        }

        private RelayCommand _resumeCommand;

        public RelayCommand ResumeCommand
        {
            get { return _resumeCommand ?? (_resumeCommand = new RelayCommand(Resume)); }
            set => _resumeCommand = value;
        }

        /// <summary>
        /// Resume: corrects the download text, shows the resuming message, restarts its timer,
        /// flips the counters and resumes both the download channel and the current action.
        /// </summary>
        private void Resume()
        {
            // Shows Downloading right away only when download steps remain and the last status was
            // not Downloaded; either condition failing leaves the text for the next progress
            // event.
            if (DownloadStep != DownloadsTotal && DownloadStatus != ProgressStrings.Downloaded)
            {
                DownloadStatus = ProgressStrings.Downloading;
            }
            UpdateStatus(ProgressStrings.ProcessResuming);
            // Restarting the timer is what lets TimerElapsed hide the resuming message about two
            // seconds later.
            ChangeTimerAction(true);
            ResumeBtnVisibility += 1;
            // Continuing the Pause trace (pause 1, resume 2): resume becomes 3 (odd) and pause
            // becomes 2 (even), the same parity as the starting state.
            if (PauseBtnVisibility % 2 != 0)
            {
                PauseBtnVisibility += 1;
            }
            _facade.ResumeDownloadChannel();
            _facade.ResumeCurrentAction();
        }

        /// <summary>
        /// Each download gets an equal share of the bar, and finished downloads count as full
        /// shares. With DownloadsTotal 4, DownloadStep 2 and progress 50: share 25, partial 12.5,
        /// bar 25*1 + 12.5 = 37.5.
        /// </summary>
        public void UpdateDownloadProgressBarValue(int progressPercentage)
        {
            var totalPercentage = 100 / (float) DownloadsTotal;
            var perPercentageValue = progressPercentage * totalPercentage / 100;
            DownloadProgress = Math.Round(
                totalPercentage * (DownloadStep - 1) +
                perPercentageValue, 1);
        }

        /// <summary>
        /// installerActionSteps is the number of slots per component, and currentStep is the index
        /// of the slot being filled; see the traces in Facade_InstallerProgressEvent.
        /// </summary>
        public void UpdateInstallProgressBarValue(InstallerProgressEventArgs args, int installerActionSteps,
            int currentStep)
        {
            var totalPercentage = 100 / ((float) InstallTotal * installerActionSteps);
            var perPercentageValue = args.ProgressValue * totalPercentage / 100;
            InstallProgress = Math.Round(totalPercentage * currentStep + perPercentageValue, 1);
            // Once an action completes, any pause or resume message is hidden.
            if (args.IsActionCompleted)
            {
                ShowOrHidePauseOrResumeStatus = false;
            }
        }

        /// <summary>
        /// Runs on the Close task: it blocks until the current action reports completion, then
        /// cancels the current download.
        /// </summary>
        private void WaitUntilCurrentBackgroundWorkerComplete()
        {
            // Polls every 100 ms; it ends only when the field is null or a progress event has set
            // IsActionCompleted, so without such an event it keeps looping.
            while (_currentActionProgressEventArgs != null && !_currentActionProgressEventArgs.IsActionCompleted)
            {
                System.Threading.Thread.Sleep(100);
            }
            _facade.CancelCurrentDownloadProcess();
        }


        private bool _isInstallationProcessInitialized;

        public bool IsInstallationProcessInitialized
        {
            get { return _isInstallationProcessInitialized; }
            set
            {
                _isInstallationProcessInitialized = value;
                RaisePropertyChanged("IsInstallationProcessInitialized");
            }
        }

        private bool _isDownloadProcessInitialized;

        public bool IsDownloadProcessInitialized
        {
            get { return _isDownloadProcessInitialized; }
            set
            {
                _isDownloadProcessInitialized = value;
                RaisePropertyChanged("IsDownloadProcessInitialized");
            }
        }


        #endregion

        #region Commands

        private readonly Engine.Facade.Facade _facade;

        /// <summary>
        /// If the user declines, the cancel status is collapsed again and nothing is cancelled; if
        /// they confirm, the installer action and the download channel are stopped and both
        /// counters are reset to 1 before the wait starts.
        /// </summary>
        public void Close(object xxx)
        {
            if (!WarningBeforeClose())
            {
                CancelBtnStatusVisibility = Visibility.Collapsed;
                return;
            }
            EnableCancelBtn = false;
            _facade.CancelInstallerAction();
            _facade.StopDownloadChannel();

            PauseBtnVisibility = 1;
            ResumeBtnVisibility = 1;
            // The wait runs off the calling thread, so the blocking poll does not hold up the
            // caller while the current action finishes.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                WaitUntilCurrentBackgroundWorkerComplete();
                ProgressFinished = true;
                // In RmoMode the page is only marked finished and is not switched.
                if (_facade.GetInstallationType() != InstallationType.RmoMode)
                {
                    SwitchToPage();
                }
            });
        }

        /// <summary>
        /// Goes to the recovery page when the facade still reports pending actions, and to the
        /// landing page otherwise.
        /// </summary>
        private void SwitchToPage()
        {
            if (_facade.GetPendingActions().Count > 0)
            {
                StateService.SwitchState<RecoveryComponentViewModel>();
                return;
            }
            StateService.SwitchState<LandingViewModel>();
        }

        /// <summary>
        /// Makes the cancel status visible before the prompt and returns true only for a Yes
        /// answer.
        /// </summary>
        private bool WarningBeforeClose()
        {
            CancelBtnStatusVisibility = Visibility.Visible;
            return PopUp.Warning(ProgressStrings.DoYouWantStopCurrentProcess,
                       MessageBoxOption.YesNo) == Engine.Component.MessageBoxResult.Yes;
        }

        /// <summary>
        /// true always starts the timer again; false stops it only if it is running.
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

        #endregion

        /// <summary>
        /// Resets the cancel and pause state and cancels the installer action, then shuts down the
        /// application.
        /// </summary>
        public override void CloseCurrentState()
        {
            // Invoke runs the block on the UI thread and waits for it, so the cancel request and
            // the resets happen before Shutdown is called.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                CancelBtnStatusVisibility = Visibility.Visible;
                ShowOrHidePauseOrResumeStatus = false;
                _facade.CancelInstallerAction();
                PauseBtnVisibility = 1;
                ResumeBtnVisibility = 1;
            });
            System.Windows.Application.Current.Shutdown();
        }


        /// <summary>
        /// Removes this view model's registration from SimpleIoc, detaches all facade handlers,
        /// resets the facade's cancellation state and stops the status timer.
        /// </summary>
        public override void Cleanup()
        {
            SimpleIoc.Default.Unregister<ProgressViewModel>();
            UnSubscribeComponentServiceEvents();
            _facade.ResetCancellationStatus();
            _statusDurationTimer.Stop();
        }

        private string _advertisementSource;

        public string AdvertisementSource
        {
            get => _advertisementSource;
            set
            {
                _advertisementSource = value;
                RaisePropertyChanged("AdvertisementSource");
            }
        }

        /// <summary>
        /// Returns the version-specific advertisement path only when a version is selected, it has
        /// an advertisement and the file exists; in every other case it sets HideAd and returns an
        /// empty string.
        /// </summary>
        public string GetAdvertisementPathForSelectedVersion()
        {
            if (_facade.GetSelectedVersion() == null || !_facade.GetSelectedVersion().HasAdvertisement)
            {
                HideAd = true;
                return string.Empty;
            }

            var filepath = _facade.GetAdvertisementVersionSpecificDataPath();
            if (File.Exists(filepath))
            {
                return filepath;
            }
            HideAd = true;             
            return string.Empty;
        }

        #region HideAdvertisement 
        private RelayCommand _hideAdvertisement;

        public RelayCommand HideAdvertisement
        {
            get { return _hideAdvertisement ?? (_hideAdvertisement = new RelayCommand(HideAdvertisementBanner)); }
            set => _hideAdvertisement = value;
        }

        private bool _hideAd;

        public bool HideAd
        {
            get
            {
                return _hideAd;
            }
            set
            {
                _hideAd = value;
                RaisePropertyChanged("HideAd");
            }
        }

        /// <summary>
        /// HideAd is only ever set to true in this class, so a hidden banner stays hidden for this
        /// instance.
        /// </summary>
        public void HideAdvertisementBanner()
        {
            HideAd = true;
        }
        #endregion
    }
}
