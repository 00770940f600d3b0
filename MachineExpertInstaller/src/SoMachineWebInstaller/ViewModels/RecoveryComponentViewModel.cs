/*
 * Shown when component actions are still pending, it lets the user retry them, abandon them or
 * close the installer. The constructor copies the component service's pending list into an
 * observable collection for display. Retry sends that list back to the service on a background
 * task. On failure it logs the error, shows it, and then either offers a switch to a customized
 * install or redisplays this page. Leave-it asks for confirmation before clearing the pending
 * actions and going to the landing page. Quit ends the process, and forward navigation is not
 * supported.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Logging;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Utilities;
using SoMachineWebInstaller.Helper;
using SoMachineWebInstaller.Translations;
using SoMachineWebInstaller.WindowPopUp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using MessageBoxResult = JaldeMex.Installer.Engine.Component.MessageBoxResult;

namespace SoMachineWebInstaller.ViewModels
{
    public class RecoveryComponentViewModel : StateViewModel
    {

        /// <summary>
        /// Backing field for ValviliaActionsList; the constructor fills it once, and the retry
        /// command reads it.
        /// </summary>
        private ObservableCollection<ComponentPendingAction> _pendingActions;
        /// <summary>
        /// Gets or sets a Observable collection of pending Secos
        /// </summary>
        public ObservableCollection<ComponentPendingAction> ValviliaActionsList
        {
            get { return _pendingActions;
            }
            set
            {
                _pendingActions = value;
                RaisePropertyChanged(nameof(ValviliaActionsList));
            }
        }
        private RelayCommand _retry;
        private RelayCommand _leaveIt;
        private RelayCommand _quit;
        private bool _isBusy;
        private readonly ComponentService _componentService;
        private readonly IProductHandler _productHandler;

        /// <summary>
        /// IsBusy is set to true and back to false around the load, but the load is synchronous, so
        /// both changes happen before any view binds.
        /// </summary>
        public RecoveryComponentViewModel(ComponentService componentService, IProductHandler productHandler)
        {
            _componentService = componentService;
            _productHandler = productHandler;

            StateService.MainWindowTitle = string.Empty;
            ShowNavigationView = false;

            IsBusy = true;
            // Need List constructor because _componentService.GetPendingComponentList returns a IReadonlyList<>
            ValviliaActionsList = new ObservableCollection<ComponentPendingAction>(_componentService.GetPendingComponentList());
            IsBusy = false;
        }

        public RelayCommand RetryInstallation
        {
            get { return _retry ?? (_retry = new RelayCommand(ExecutePendingActions)); }
            set { _retry = value; }
        }

        public RelayCommand LeaveIt
        {
            get { return _leaveIt ?? (_leaveIt = new RelayCommand(LeaveAsItIs)); }
            set { _leaveIt = value; }
        }

        public RelayCommand Quit
        {
            get { return _quit ?? (_quit = new RelayCommand(QuitProgram)); }
            set { _quit = value; }
        }


        /// <summary>
        /// Runs on a thread-pool task, so everything it calls, including the page switches, happens
        /// off the UI thread unless it is marshalled there.
        /// </summary>
        private void ExecutePendingActions()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // ToList passes the service a copy of the current entries rather than the
                    // bound collection itself.
                    _componentService.ExecutePendingActions(ValviliaActionsList.ToList());
                }
                catch (Exception ex)
                {
                    UpdateLog.Error(ex.ToString());
                    PopUp.Error(SharedStrings.InstallationWasNotSuccessful + " " + ex.Message);

                    if (ex.InnerException != null)
                    {
                        // The exact-type comparison means a subclass of these exceptions does not
                        // match. For example, an inner DirectoryNotFoundException leads to the
                        // switch dialog, while any other inner type, or no inner exception,
                        // redisplays this page.
                        if (ex.InnerException.GetType() == typeof(System.IO.DirectoryNotFoundException) || ex.InnerException.GetType() == typeof(System.Net.WebException))
                        {
                            SwitchToCustomizePage(ex.Message);
                        }
                        else
                        {
                            // Unexpected error - redisplay Recover VALVILIA page
                            StateService.SwitchState<RecoveryComponentViewModel>();
                        }
                    }
                    else
                    {
                        // Unexpected error - redisplay Recover VALVILIA page
                        StateService.SwitchState<RecoveryComponentViewModel>();
                    }
                    
                }
            });
        }



        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// Change UI to landing or customization page based on incoming message.
        /// 
        /// It needs Application.Current.Dispatcher.Invoke because how background thread's invoke method is called.
        /// </summary>
        /// <param name="message">Incoming message that decides which ui page to instantiate.</param>
        private void SwitchToCustomizePage(string message)
        {
            // Called from the background retry task, so the dialog is built and shown on the UI
            // thread. Invoke blocks that task until the dialog closes.
            Application.Current.Dispatcher.Invoke(delegate
            {
                var dialogPopup = SimpleIoc.Default.GetInstance<PopupWindowViewModel>();
                var messageViewModel = SimpleIoc.Default.GetInstance<MessageViewModel>();
                messageViewModel.Message = message;

                dialogPopup.UpdateState(messageViewModel);
                dialogPopup.CancelBtnName = RecoveryComponentStrings.RetryOtherSourceMedium;
                dialogPopup.UpdateView(MessageBoxOption.Custom2);
                dialogPopup.DialogTitle = SharedStrings.Warning;

                var result = WindowPoPUpService.Service.OpenDialog(dialogPopup);

                // Only Yes changes anything: the installation becomes Customize, the pending
                // actions are cleared, and the product install page is shown. Any other answer
                // leaves the current page as it is.
                if (result == MessageBoxResult.Yes)
                {
                    _productHandler.InstallationType = InstallationType.Customize;
                    _componentService.ClearPendingActions();
                    StateService.SwitchState<InstallProductsViewModel>();
                }
            });
        }

        private void LeaveAsItIs()
        {
            // The confirmation runs on the calling thread; the clearing and page switch after a
            // Yes run on a separate task.
            var result = PopUp.Warning(RecoveryComponentStrings.LeaveAsItIs, MessageBoxOption.Custom2);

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
            // Closes the application with exit code -1.
            Application.Current.Shutdown(-1);
            
        }

        public override void Cleanup()
        {
            // Removes this view model type from the default SimpleIoc container.
            SimpleIoc.Default.Unregister<RecoveryComponentViewModel>();
            
        }

        protected override void NavigateNext()
        {
            // This page has no Next step, so any call here throws.
            throw new System.InvalidOperationException();
        }
    }
}
