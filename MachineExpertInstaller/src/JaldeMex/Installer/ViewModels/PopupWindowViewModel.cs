/*
 * Drives a reusable popup dialog with three button slots (OK, Retry, Cancel). UpdateView chooses
 * which slots are visible, sets their captions from SharedStrings and rebinds each visible slot's
 * command so that clicking it raises DialogStatus with the matching MessageBoxResult. UpdateState
 * swaps the content view model the dialog shows; for a LocViewModel it keeps OK disabled until
 * that view model reports IsValidLoc as true. Listeners learn the user's choice only through the
 * DialogStatus event. Cleanup drops the instance's SimpleIoc registration before the base cleanup
 * runs.
 */
using System;
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Translations;
using JaldeMex.Installer.WindowPopUp;
using MessageBoxResult = JaldeMex.Installer.Engine.Component.MessageBoxResult;

namespace JaldeMex.Installer.ViewModels
{
    /// <summary>
    /// Implements IDialogStatus by exposing the DialogStatus event that every button command
    /// raises.
    /// </summary>
    public class PopupWindowViewModel : ViewModelBase, IDialogStatus
    {
        /// <summary>
        /// Visibility.Visible is the enum's default value, so OK and Cancel start visible and Retry
        /// starts collapsed until UpdateView runs.
        /// </summary>
        private Visibility _cancelBtnVisibility;
        private Visibility _retryBtnVisibility = Visibility.Collapsed;
        private Visibility _okBtnVisibility;
        private bool _isOkBtnEnabled = true;
        /// <summary>
        /// Captions start as OK and Cancel, matching the constructor's commands; the Retry caption
        /// stays null until an option that shows Retry sets it.
        /// </summary>
        private string _okBtnName = SharedStrings.OkButtonText;
        private string _dialogTitle;
        private string _cancelBtnName = SharedStrings.CancelButtonText;
        private string _retryBtnName;
        private ViewModelBase _state;
        #region Properties

        public PopupWindowViewModel()
        {
            // Default commands before any UpdateView call: OK reports Yes rather than Ok, Cancel
            // reports Cancel, and RetryCommand stays null. The command parameter p is ignored.
            OkCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Yes)), false);
            CancelCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Cancel)), false);
        }

        public Visibility CancelBtnVisibility
        {
            get => _cancelBtnVisibility;
            set
            {
                _cancelBtnVisibility = value;
                RaisePropertyChanged(nameof(CancelBtnVisibility));
            }
        }

        public Visibility RetryBtnVisibility
        {
            get => _retryBtnVisibility;
            set
            {
                _retryBtnVisibility = value;
                RaisePropertyChanged(nameof(RetryBtnVisibility));
            }
        }

        public Visibility OkBtnVisibility
        {
            get => _okBtnVisibility;
            set
            {
                _okBtnVisibility = value;
                RaisePropertyChanged(nameof(OkBtnVisibility));
            }
        }

        public string OkBtnName
        {
            get => _okBtnName;
            set
            {
                _okBtnName = value;
                RaisePropertyChanged(nameof(OkBtnName));
            }
        }

        public string DialogTitle
        {
            get => _dialogTitle;
            set
            {
                _dialogTitle = value;
                RaisePropertyChanged(nameof(DialogTitle));
            }
        }

        public string CancelBtnName
        {
            get => _cancelBtnName;
            set
            {
                _cancelBtnName = value;
                RaisePropertyChanged(nameof(CancelBtnName));
            }
        }

        public string RetryBtnName
        {
            get => _retryBtnName;
            set
            {
                _retryBtnName = value;
                RaisePropertyChanged(nameof(RetryBtnName));
            }
        }

        /// <summary>
        /// Bound to the OK button's enabled state; UpdateState and the LocViewModel handler are the
        /// only code here that change it.
        /// </summary>
        public bool IsOkBtnEnable
        {
            get => _isOkBtnEnabled;
            set
            {
                _isOkBtnEnabled = value;
                RaisePropertyChanged(nameof(IsOkBtnEnable));
            }
        }


        /// <summary>
        /// The content view model shown inside the popup, replaced through UpdateState.
        /// </summary>
        public ViewModelBase State
        {
            get => _state;
            set
            {
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        #endregion

        public System.Windows.Input.ICommand OkCommand { get; set; }
        public System.Windows.Input.ICommand RetryCommand { get; set; }
        public System.Windows.Input.ICommand CancelCommand { get; set; }

        #region Update Dialog Status

        /// <summary>
        /// Raised with the chosen MessageBoxResult; the ?. call means a click with no subscriber
        /// does nothing.
        /// </summary>
        public event EventHandler<DialogStatus> DialogStatus;

        /// <summary>
        /// Reacts only to IsValidLoc changes, so other LocViewModel property changes leave the OK
        /// button as it is.
        /// </summary>
        public void EnterLOCViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // validate the loc input
            var locViewModel = sender as LocViewModel;
            if (e == null || e.PropertyName != nameof(LocViewModel.IsValidLoc))
                return;
            // A sender that is not a LocViewModel also lands in the else branch and disables OK.
            if (locViewModel != null && locViewModel.IsValidLoc)
            {
                IsOkBtnEnable = true;
            }
            else
            {
                IsOkBtnEnable = false;
            }
        }

        /// <summary>
        /// Every call first re-enables OK, so moving from a LocViewModel state to any other state
        /// clears the earlier disable.
        /// </summary>
        public void UpdateState(ViewModelBase viewModelBase)
        {
            State = viewModelBase;
            // enable OK button unless the dialog state is LocViewModel
            IsOkBtnEnable = true;
            // The pattern match both tests the type and binds locViewModel; for any other state
            // the method ends with OK enabled.
            if (!(State is LocViewModel locViewModel))
                return;
            // disable OK button on this dialog state
            IsOkBtnEnable = false;
            // The subscription is added after OK is disabled, so OK turns on only when the
            // LocViewModel later raises IsValidLoc with a true value.
            locViewModel.PropertyChanged += EnterLOCViewModel_PropertyChanged;
        }

        /// <summary>
        /// Maps each option onto the three fixed slots; the meaning of a slot comes from its
        /// caption and result, not its name. An option not listed in the switch leaves every
        /// property unchanged.
        /// </summary>
        public void UpdateView(MessageBoxOption messageBoxOption)
        {
            switch (messageBoxOption)
            {
                // Only OK is visible, so CancelCommand and RetryCommand keep whatever an earlier
                // call assigned.
                case MessageBoxOption.Ok:
                    RetryBtnVisibility = Visibility.Collapsed;
                    CancelBtnVisibility = Visibility.Collapsed;
                    OkBtnVisibility = Visibility.Visible;
                    OkBtnName = SharedStrings.OkButtonText;
                    OkCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Ok)), false);
                    break;
                // Retry stays hidden; the Cancel slot acts as No.
                case MessageBoxOption.YesNo:
                    RetryBtnVisibility = Visibility.Collapsed;
                    CancelBtnVisibility = Visibility.Visible;
                    OkBtnVisibility = Visibility.Visible;
                    OkBtnName = SharedStrings.Yes;
                    CancelBtnName = SharedStrings.No;
                    OkCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Yes)), false);
                    CancelCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.No)), false);
                    break;
                case MessageBoxOption.OkCancel:
                    RetryBtnVisibility = Visibility.Collapsed;
                    CancelBtnVisibility = Visibility.Visible;
                    OkBtnVisibility = Visibility.Visible;
                    OkBtnName = SharedStrings.OkButtonText;
                    CancelBtnName = SharedStrings.CancelButtonText;
                    OkCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Ok)), false);
                    CancelCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Cancel)), false);
                    break;
                // OK is hidden, so OkCommand is left as it was before this call.
                case MessageBoxOption.RetryCancel:
                    RetryBtnVisibility = Visibility.Visible;
                    CancelBtnVisibility = Visibility.Visible;
                    OkBtnVisibility = Visibility.Collapsed;
                    RetryBtnName = SharedStrings.Retry;
                    CancelBtnName = SharedStrings.CancelButtonText;
                    CancelCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Cancel)), false);
                    RetryCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Retry)), false);
                    break;
                // The Retry slot is reused for No: it shows the No caption and reports
                // MessageBoxResult.No.
                case MessageBoxOption.YesNoCancel:
                    RetryBtnVisibility = Visibility.Visible;
                    CancelBtnVisibility = Visibility.Visible;
                    OkBtnVisibility = Visibility.Visible;
                    OkBtnName = SharedStrings.Yes;
                    RetryBtnName = SharedStrings.No;
                    CancelBtnName = SharedStrings.CancelButtonText;
                    CancelCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Cancel)), false);
                    RetryCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.No)), false);
                    OkCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Yes)), false);
                    break;
                // OK slot means Abort and Cancel slot means Ignore; for example, clicking the
                // button captioned Ignore runs CancelCommand and reports MessageBoxResult.Ignore.
                case MessageBoxOption.AbortRetryIgnore:
                    RetryBtnVisibility = Visibility.Visible;
                    CancelBtnVisibility = Visibility.Visible;
                    OkBtnVisibility = Visibility.Visible;
                    OkBtnName = SharedStrings.Abort;
                    RetryBtnName = SharedStrings.Retry;
                    CancelBtnName = SharedStrings.Ignore;
                    CancelCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Ignore)), false);
                    RetryCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Retry)), false);
                    OkCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Abort)), false);
                    break;
                // OK slot means Continue and Retry slot means TryAgain, while Cancel keeps its
                // usual Cancel caption and result.
                case MessageBoxOption.CancelTryContinue:
                    RetryBtnVisibility = Visibility.Visible;
                    CancelBtnVisibility = Visibility.Visible;
                    OkBtnVisibility = Visibility.Visible;
                    OkBtnName = SharedStrings.Continue;
                    RetryBtnName = SharedStrings.TryAgain;
                    CancelBtnName = SharedStrings.CancelButtonText;
                    CancelCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Cancel)), false);
                    RetryCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.TryAgain)), false);
                    OkCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Continue)), false);
                    break;
            }
        }

        #endregion Update Dialog Status

        #region Cleanup

        /// <summary>
        /// Returns early when the type is not registered in SimpleIoc, so base.Cleanup is skipped
        /// in that case as well.
        /// </summary>
        public override void Cleanup()
        {
            if (!GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.IsRegistered<PopupWindowViewModel>())
                return;
            // PopupWindowViewModel is a singleton, we need to clean it when closing popup
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Unregister<PopupWindowViewModel>();
            // Base cleanup runs only after the registration has been removed.
            base.Cleanup();
        }

        #endregion Cleanup
    }
}
