/*
 * Drives a recovery screen that lists component actions left pending by the component service and
 * lets the user retry them, discard them or exit the program. On load it copies the service's
 * pending list into a bound collection, and a retry hands that collection back to the service on a
 * background task. A failed retry logs the error and shows it. It then offers a switch to the
 * customize flow when the direct inner exception is a missing directory, and otherwise switches
 * back to this same state. Discarding the actions, or accepting the customize switch, clears the
 * service's pending list before the state changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Helper;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Translations;
using JaldeMex.Installer.Utilities;
using JaldeMex.Installer.WindowPopUp;

namespace JaldeMex.Installer.ViewModels
{
    public class RecoveryComponentViewModel : StateViewModel
    {
        /// <summary>
        /// Filled only by UserControlLoaded, and the retry reads it, so the view must have loaded
        /// before a retry.
        /// </summary>
        private ObservableCollection<ComponentPendingAction> _pendingActions;
        private RelayCommand _viewLoaded;
        private RelayCommand _retry;
        private RelayCommand _leaveIt;
        private RelayCommand _quit;
        private bool _isBusy;
        private readonly ComponentService _componentService;
        private readonly IProductHandler _productHandler;
        /// <summary>
        /// The setter raises change notification, so replacing the whole collection refreshes the
        /// bound view.
        /// </summary>
        public ObservableCollection<ComponentPendingAction> ValviliaActionsList
        {
            get { return _pendingActions; }
            set { _pendingActions = value; RaisePropertyChanged(() => ValviliaActionsList); }
        }

        public RecoveryComponentViewModel(ComponentService componentService, IProductHandler productHandler)
        {
            _componentService = componentService;
            _productHandler = productHandler;
        }

        public RelayCommand ViewLoaded
        {
            get
            {
                // The command is created on first read and cached, so every later read returns the
                // same instance until a setter replaces it.
                return _viewLoaded
                       ?? (_viewLoaded = new RelayCommand(
                           UserControlLoaded));
            }
            set => _viewLoaded = value;
        }

        public void UserControlLoaded()
        {
            ShowNavigationView = false;
            IsBusy = true;
            // Copies the service's pending list at load time, so later changes inside the service
            // are not reflected here.
            ValviliaActionsList = new ObservableCollection<ComponentPendingAction>(_componentService.GetPendingComponentList());
            IsBusy = false;
        }

        public RelayCommand RetryInstallation
        {
            get
            {
                return _retry
                       ?? (_retry = new RelayCommand(
                           ExecutePendingActions));
            }
            set
            {
                _retry = value;
            }
        }

        public RelayCommand LeaveIt
        {
            get
            {
                return _leaveIt
                       ?? (_leaveIt = new RelayCommand(
                           LeaveAsItIs));
            }
            set
            {
                _leaveIt = value;
            }
        }

        public RelayCommand Quit
        {
            get
            {
                return _quit
                       ?? (_quit = new RelayCommand(
                           QuitProgram));
            }
            set
            {
                _quit = value;
            }
        }

        private void ExecutePendingActions()
        {
            // The retry runs off the UI thread and the command returns at once; IsBusy is not set
            // while it runs.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The service receives a copied list rather than the bound collection itself.
                    _componentService.ExecutePendingActions(ValviliaActionsList.ToList());
                }
                catch (Exception ex)
                {
                    UpdateLog.Error(ex.ToString());
                    PopUp.Error(SharedStrings.InstallationWasNotSuccessful + " " + ex.Message);
                    // The type check is an exact match, so only a DirectoryNotFoundException that
                    // is the direct inner exception leads to the customize offer; subclasses or
                    // deeper nesting take the else branch.
                    if (ex.InnerException != null && ex.InnerException.GetType() == typeof(System.IO.DirectoryNotFoundException))
                    {
                        SwitchToCustomizePage(ex.Message);
                    }
                    else
                    {
                        StateService.SwitchState<RecoveryComponentViewModel>();
                    }
                }
            });
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// Called from the background retry task, so the dialog is built and shown through the UI
        /// dispatcher. Any answer other than Yes leaves the state and the pending actions
        /// unchanged.
        /// </summary>
        public void SwitchToCustomizePage(string message)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var popUpDialog = SimpleIoc.Default.GetInstance<PopupWindowViewModel>();
                var messageViewModel = SimpleIoc.Default.GetInstance<MessageViewModel>();
                messageViewModel.Message = message;
                popUpDialog.UpdateState(messageViewModel);
                // The cancel button is relabelled as retrying from another source medium; choosing
                // it only closes the dialog.
                popUpDialog.CancelBtnName = RecoveryComponentStrings.RetryOtherSourceMedium;
                popUpDialog.UpdateView(MessageBoxOption.YesNo);
                popUpDialog.DialogTitle = SharedStrings.Warning;
                if (WindowPoPUpService.Service.OpenDialog(popUpDialog) == MessageBoxResult.Yes)
                {
                    // The installation type and the pending list are changed before the state
                    // switch, so both are in place when the modify state is entered.
                    _productHandler.InstallationType = InstallationType.Customize;
                    _componentService.ClearPendingActions();
                    StateService.SwitchState<ModifyInstalledSoftwareViewModel>();
                }
            });
        }

        private void LeaveAsItIs()
        {
            // The confirmation is shown on the calling thread, and only Yes discards the pending
            // actions.
            var result = PopUp.Warning(RecoveryComponentStrings.LeaveAsItIs, MessageBoxOption.YesNo);
            if (result == MessageBoxResult.Yes)
            {

                Task.Factory.StartNew(() =>
                {
                    _componentService.ClearPendingActions();
                    StateService.SwitchState<LandingViewModel>();
                });
            }
        }

        private static void QuitProgram()
        {
            UpdateLog.Info(SharedStrings.ClosingTheApplication);
            // Shuts the application down with exit code -1.
            System.Windows.Application.Current.Shutdown(-1);
        }

        public override void Cleanup()
        {
            // Removes this view model's registration from the SimpleIoc container when the state
            // is cleaned up.
            SimpleIoc.Default.Unregister<RecoveryComponentViewModel>();
        }

        protected override void NavigateNext()
        {
            // This screen has no forward step, so forward navigation throws.
            throw new InvalidOperationException();
        }
    }
}
