/*
 * Decides which page the installer window shows. A messenger notification carrying command-line
 * arguments is parsed into one of four option types. Each handler first sends the user to the
 * recovery page when the facade reports pending actions; otherwise it checks the requested product
 * and version before setting State to the matching page resolved from SimpleIoc. Setting State
 * records the previous page in a history list that GoToLastState pops for back navigation. Facade
 * events switch to the progress page, forward MSI messages to pop-ups and offer a reboot, and the
 * instance registers itself as IStateService so StateViewModel pages can navigate through it.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

using JaldeMex.Installer.CommandLineOptions;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Engine.MsiSeviceHandler;
using JaldeMex.Installer.Helper;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Services;
using JaldeMex.Installer.Translations;
using JaldeMex.Installer.Utilities;
using JaldeMex.Installer.WindowPopUp;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using CommandLine;

using MessageBoxResult = JaldeMex.Installer.Engine.Component.MessageBoxResult;

namespace JaldeMex.Installer.ViewModels
{
    public class MainViewModel : GalaSoft.MvvmLight.ViewModelBase, IStateService
    {
        private RelayCommand _userControlLoaded;
        private readonly Facade _facade;
        /// <summary>
        /// This is the page shown right now. Its backing field is written directly in a few places
        /// (GoToLastState, ClearAllStates, ClearState), which bypasses the history bookkeeping in
        /// the State setter.
        /// </summary>
        private ViewModelBase _state;
        /// <summary>
        /// Pages visited before the current one, in order; GoToLastState takes the last entry. The
        /// setter adds a page only if it is absent, so each entry appears at most once. It can hold
        /// null, because the first assignment records the empty previous state.
        /// </summary>
        private readonly List<ViewModelBase> _stateList;
        /// <summary>
        /// Every page ever assigned, duplicates included. ClearState searches this list to find the
        /// instances it cleans up.
        /// </summary>
        private readonly List<ViewModelBase> _activatedViewModels;

        public MainViewModel(Facade facade)
        {
            _facade = facade;
            _stateList = new List<ViewModelBase>();
            _activatedViewModels = new List<ViewModelBase>();
            SubScribeEvents();
            MainWindowClosing = false;

            Messenger.Default.Register<NotificationMessage<string[]>>(this, SwitchToPage);

            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Closing += MainWindow_Closing;
            }

            // Registers only when no IStateService is registered yet, so a later instance does not
            // replace an existing one.
            if (!SimpleIoc.Default.IsRegistered<IStateService>())
            {
                SimpleIoc.Default.Register<IStateService>(() => this);
            }
            MainWindowTitle = SharedStrings.SoMachineTitle;
        }

        private void SwitchToPage(NotificationMessage<string[]> obj)
        {
            // With no arguments, the window goes straight to the default page choice.
            if (obj.Content.Any())
            {
                // Only the callback for the type that was parsed runs. A parse failure goes to
                // HandleParseError, which shows the default page.
                Parser.Default.ParseArguments<Options, OpenAddOnPage, OpenCustomizePage, FullInstall>(
                        obj.Content)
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
        /// The default page is the recovery page when the facade reports any pending action, and
        /// the landing page otherwise.
        /// </summary>
        private void ChangeState()
        {
            if (_facade.GetPendingActions().Count > 0)
            {
                State = SimpleIoc.Default.GetInstance<RecoveryComponentViewModel>();
            }
            else
            {
                State = SimpleIoc.Default.GetInstance<LandingViewModel>();
            }
        }

        private void OpenAddOnPage(OpenAddOnPage obj)
        {
            if (_facade.GetPendingActions().Count > 0)
            {
                State = SimpleIoc.Default.GetInstance<RecoveryComponentViewModel>();
            }
            else if (OpenPage(obj.Product, obj.Version))
            {
                State = SimpleIoc.Default.GetInstance<AddOnViewModel>();
            }
        }

        private void OpenCustomizePage(OpenCustomizePage obj)
        {
            if (_facade.GetPendingActions().Count > 0)
            {
                State = SimpleIoc.Default.GetInstance<RecoveryComponentViewModel>();
            }
            else if (OpenPage(obj.Product, obj.Version))
            {
                State = SimpleIoc.Default.GetInstance<FeatureSelectionViewModel>();

                // Duplicate component names are dropped. With an empty list, only the page is
                // shown and nothing is installed.
                List<string> uniqueComponents = obj.Components.Distinct().ToList();

                if (uniqueComponents.Count > 0)
                {
                    // The install runs on a pool thread so the UI thread stays free to show the
                    // page. It uses whatever version the facade reports as selected when the task
                    // runs.
                    Task.Factory.StartNew(() =>
                    {
                        _facade.InstallLatestComponents(_facade.GetSelectedVersion().Label, uniqueComponents);
                    });
                }
            }
        }

        private void OpenViaDoubleClick(Options obj)
        {
            if (_facade.GetPendingActions().Count > 0)
            {
                State = SimpleIoc.Default.GetInstance<RecoveryComponentViewModel>();
            }
            else
            {
                SwitchToAddOnPage(obj.Path);
            }
        }

        /// <summary>
        /// The path is handed to the add-on page before it becomes State, so the page already has
        /// it when the view binds.
        /// </summary>
        private void SwitchToAddOnPage(string path)
        {
            AddOnViewModel vm = SimpleIoc.Default.GetInstance<AddOnViewModel>();
            vm.UpdateExternalComponentPath(path);
            State = vm;
        }

        private void StartFullInstallation(FullInstall obj)
        {
            if (_facade.GetPendingActions().Count > 0)
            {
                State = SimpleIoc.Default.GetInstance<RecoveryComponentViewModel>();
            }
            else
            {
                List<ProductInfoDto> listProductInfoDto;

                // A missing Source, or one equal to the Internet mode name, refreshes the product
                // list from the local repository path. A path to an existing file refreshes from
                // that file's folder, and anything else falls back to the default page. Refresh
                // failures are only logged, and the flow continues with the product list the
                // facade already holds.
                if (string.IsNullOrEmpty(obj.Source) || obj.Source == SourceMode.Internet.ToString())
                {
                    try
                    {
                        _facade.UpdateProductList(_facade.GetLocalRepositoryPath().LocalPath);
                    }
                    catch (Exception ex)
                    {
                        UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                    }
                }
                else if (System.IO.File.Exists(obj.Source))
                {
                    try
                    {
                        _facade.UpdateProductList(System.IO.Path.GetDirectoryName(obj.Source));
                    }
                    catch (Exception ex)
                    {
                        UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                    }
                }
                else
                {
                    ChangeState();
                    return;
                }

                listProductInfoDto = _facade.GetAvailableProducts();
                // Products match on Id equality. Versions match when the string form of Version
                // equals the option text, and if several match, the last one is taken.
                if (listProductInfoDto.Where(x => x.Id.Equals(obj.Product)).ToList().Count > 0)
                {
                    List<VersionInfoDto> versionInfoDtos =
                        _facade.GetAvailableVersions(listProductInfoDto.First(x => x.Id.Equals(obj.Product)).Id);

                    if (versionInfoDtos.Where(x => x.Version.ToString() == obj.Version).ToList().Count > 0)
                    {
                        VersionInfoDto selectedVersion =
                            versionInfoDtos.Last(x => x.Version.ToString() == obj.Version);

                        // If the version is already installed, matched by label or by version
                        // text, no install happens and the default page is shown instead.
                        if (_facade.GetInstalledVersions().Count(x => x.Label.Equals(selectedVersion.Label)) > 0 ||
                            _facade.GetInstalledVersions().Count(x => x.Version.Equals(obj.Version)) > 0)
                        {
                            ChangeState();
                            return;
                        }

                        try
                        {
                            _facade.CreateService(selectedVersion.Label, selectedVersion.Id);
                        }
                        catch (SignatureOrChecksumException)
                        {
                            // A signature or checksum failure abandons the install.
                            ChangeState();
                            return;
                        }

                        // Only when the facade accepts the version's minimum-installed requirement
                        // does the code record the product, set the languages, choose the complete
                        // installation type and switch pages before starting the background
                        // install.
                        if (_facade.IsProductMinRequirementFullFilled(selectedVersion.MeiMinimumInstalledVersion))
                        {
                            _facade.InsertProductInfoIntoDb(selectedVersion.Label);
                            // No --languages selects every language of the version, as the command line does.
                            _facade.UpdateInstallLanguageList(obj.Languages?.Distinct().ToList() ?? new List<string>());
                            _facade.SetCompleteInstallationType();
                            State = SimpleIoc.Default.GetInstance<FeatureSelectionViewModel>();
                            Task.Factory.StartNew(() =>
                            {
                                _facade.InstallFullProduct(selectedVersion.Label);
                            });
                            return;
                        }
                    }

                    // This runs only when the install did not start, so the state moves to the
                    // recovery or landing page.
                    ChangeState();
                }
                else
                {
                    ChangeState();
                }
            }
        }

        /// <summary>
        /// UnSubScribeEvents, called from Cleanup, detaches these same four handlers.
        /// </summary>
        private void SubScribeEvents()
        {
            _facade.ExecutionStartedEvent += Facade_ExecutionStartedEvent;
            _facade.ExecutionCompletedEvent += Facade_ExecutionCompletedEvent;
            _facade.MsiInstallerProgressEvent += Facade_MsiInstallerProgressEvent;
            _facade.RebootRequiredComponentEvent += Facade_RebootRequiredComponentEvent;
        }

        private void Facade_ExecutionCompletedEvent(object sender, EventArgs e)
        {
            _facade.UpdateProductComponentsStatus();
        }

        /// <summary>
        /// The dialog is built and shown through the dispatcher because it creates UI objects.
        /// Invoke blocks the raising thread until the user answers, and Yes restarts the machine at
        /// once with a zero-second delay.
        /// </summary>
        private void Facade_RebootRequiredComponentEvent(object sender, EventArgs e)
        {
            string message = MainViewStrings.RestartRequest;
            Application.Current.Dispatcher.Invoke(() =>
            {
                PopupWindowViewModel popUpDialog = SimpleIoc.Default.GetInstance<PopupWindowViewModel>();
                MessageViewModel messageViewModel = SimpleIoc.Default.GetInstance<MessageViewModel>();
                messageViewModel.Message = message;
                popUpDialog.UpdateState(messageViewModel);
                popUpDialog.UpdateView(MessageBoxOption.YesNo);
                popUpDialog.OkBtnName = SharedStrings.Yes;
                popUpDialog.CancelBtnName = MainViewStrings.NoRestartLater;
                popUpDialog.DialogTitle = SharedStrings.Warning;
                if (WindowPoPUpService.Service.OpenDialog(popUpDialog) == MessageBoxResult.Yes)
                {
                    System.Diagnostics.Process.Start("ShutDown", "/r /t 0");
                }
            });
        }

        private void UnSubScribeEvents()
        {
            _facade.ExecutionStartedEvent -= Facade_ExecutionStartedEvent;
            _facade.MsiInstallerProgressEvent -= Facade_MsiInstallerProgressEvent;
            _facade.RebootRequiredComponentEvent -= Facade_RebootRequiredComponentEvent;
            _facade.ExecutionCompletedEvent -= Facade_ExecutionCompletedEvent;
        }

        /// <summary>
        /// Removes MainViewModel from the container and then detaches the facade handlers.
        /// </summary>
        public override void Cleanup()
        {
            SimpleIoc.Default.Unregister<MainViewModel>();
            UnSubScribeEvents();
        }

        /// <summary>
        /// The user's answer is written back into the event args, so whoever raised the event can
        /// read e.Result after the handlers return.
        /// </summary>
        private void Facade_MsiInstallerProgressEvent(object sender, MsiProgressEventArgs e)
        {
            e.Result = PopUp.Custom(e.Message, GetMsiProgressEventTitle(e.ProgressEventType), e.Option);
        }

        /// <summary>
        /// Only the three known event types have titles; any other value throws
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
        /// Any execution start switches the window to the progress page.
        /// </summary>
        private void Facade_ExecutionStartedEvent(object sender, EventArgs e)
        {
            State = SimpleIoc.Default.GetInstance<ProgressViewModel>();
        }

        public RelayCommand ControlLoaded
        {
            get { return _userControlLoaded ?? (_userControlLoaded = new RelayCommand(UserControlLoaded)); }
            set => _userControlLoaded = value;
        }

        public bool MainWindowClosing { get; set; }

        /// <summary>
        /// Example: the first assignment, landing, records the null previous state, so history
        /// becomes [null]. Switching next to feature selection makes it [null, landing]. A page
        /// that is already in history is removed from it when it becomes current, so it is never
        /// both shown and the back target.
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
        /// Returns true only when the version is installed, its service is created without a
        /// signature or checksum failure, and the specification files exist. Every false path has
        /// already shown the default page, so callers simply skip their own page change. Id and
        /// version are compared with string ==, which is ordinal and case-sensitive.
        /// </summary>
        private bool OpenPage(string productId, string version)
        {
            var matchingVersionCount = _facade.GetInstalledVersions()
                .Count(x => x.Id == productId && x.Version == version);
            if (matchingVersionCount < 1)
            {
                ChangeState();
                return false;
            }

            VersionInfoDto installedVersion =
                _facade.GetInstalledVersions().First(x => x.Id == productId && x.Version == version);

            try
            {
                _facade.CreateService(installedVersion.Label, installedVersion.Id);
            }
            catch (SignatureOrChecksumException)
            {
                ChangeState();
                return false;
            }

            if (!_facade.IsProductSpecificationFilesExists())
            {
                ChangeState();
                return false;
            }

            return true;
        }

        /// <summary>
        /// If history ends in null or the landing page, everything is reset to a fresh landing
        /// page. Otherwise Next is disabled on the target page while a pool task removes it from
        /// history and shows it. For example, with history [null, landing, features] and progress
        /// showing, features is removed and shown. If the current page has the same type name as
        /// the target, the new last history entry is shown instead.
        /// </summary>
        public void GoToLastState()
        {
            ViewModelBase last = _stateList.Last();
            if (last == null || last.GetType() == typeof(LandingViewModel))
            {
                SwitchState<LandingViewModel>();
                return;
            }

            last.EnableNextBtn = false;
            Task.Factory.StartNew(() =>
            {
                _stateList.Remove(last);
                // The field is assigned directly rather than through State, so no history entry is
                // added for the page being left; RaisePropertyChanged then updates the bindings.
                _state = State.GetType().Name != last.GetType().Name ? last : _stateList.Last();
                last.EnableNextBtn = true;
                RaisePropertyChanged("State");
            });
        }

        /// <summary>
        /// Cleans up and re-registers the view models, empties both lists, then shows T. Because
        /// the state is null at that point, history restarts as [null], which GoToLastState treats
        /// as going back to landing.
        /// </summary>
        public void SwitchState<T>() where T : ViewModelBase
        {
            ClearAllStates();
            ViewModelLocator.RegisterViewModels();
            State = SimpleIoc.Default.GetInstance<T>();
        }

        public string MainWindowTitle { get; set; }

        public void ClearAllStates()
        {
            ViewModelLocator.CleanUpViewModels();
            _stateList.Clear();
            _activatedViewModels.Clear();
            _state = null;
        }

        /// <summary>
        /// Cleans up the first activated instance whose type is exactly T (subclasses do not
        /// match), drops every activated entry of that type and registers T in SimpleIoc. The
        /// current state is cleared without raising a notification.
        /// </summary>
        public void ClearState<T>() where T : ViewModelBase
        {
            _state = null;
            if (_activatedViewModels.Count(state => state.GetType() == typeof(T)) != 0)
            {
                _activatedViewModels.Where(state => state.GetType() == typeof(T))
                    .Select(state => state).ToList()[0].Cleanup();
                _activatedViewModels.RemoveAll(state => state.GetType() == typeof(T));

                SimpleIoc.Default.Register<T>();
            }
        }

        /// <summary>
        /// Declining the warning cancels the close. Accepting sets MainWindowClosing and hands the
        /// close to the current page through CloseCurrentState.
        /// </summary>
        protected virtual void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (PopUp.Warning(MainViewStrings.CloseWarning, MessageBoxOption.YesNo) == MessageBoxResult.Yes)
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
    }
}
