/*
 * Backs a generic popup dialog with three fixed button slots (OK, Retry and Cancel), each with a
 * caption, a visibility and a command. Every command reports the chosen MessageBoxResult to
 * listeners through the DialogStatus event. UpdateView rewrites captions, visibility and commands
 * for a given MessageBoxOption. UpdateState places a content view model inside the dialog. When
 * that content is a LocViewModel, the OK button is disabled and then follows the content's
 * IsValidLoc notifications. Callers therefore configure the dialog by calling these two methods
 * after construction and then listen on DialogStatus.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using JaldeMex.Installer.Engine.Component;
using SoMachineWebInstaller.Translations;
using SoMachineWebInstaller.WindowPopUp;
using MessageBoxResult = JaldeMex.Installer.Engine.Component.MessageBoxResult;

namespace SoMachineWebInstaller.ViewModels
{
    public class PopupWindowViewModel : ViewModelBase, IDialogStatus
    {
        /// <summary>
        /// Starts with OK enabled, translated OK and Cancel captions, and Retry collapsed.
        /// CancelBtnVisibility and OkBtnVisbility keep the default Visibility value, which is
        /// Visible. RetryCommand stays null until UpdateView assigns it.
        /// </summary>
        public PopupWindowViewModel()
        {
            IsOkBtnEnable = true;
            OkBtnName = SharedStrings.OkButtonText;
            CancelBtnName = SharedStrings.CancelButtonText;
            RetryBtnVisibilty = Visibility.Collapsed;
            // Before UpdateView runs, OK reports Yes and Cancel reports Cancel. The
            // null-conditional invoke does nothing when no listener is attached.
            OkCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Yes)), false);
            CancelCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Cancel)), false);
        }
        #region Private Variables

        private Visibility _cancelBtnVisibilty;
        private Visibility _retryBtnVisibilty, _okBtnVisibility;
        private bool _isOkBtnenable;
        private string _okBtnName, _cancelBtnName, _dialogTitle, _retryBtnName;
        private ViewModelBase _state;
        /// <summary>
        /// Raised by each button command with the chosen MessageBoxResult; the sender is this view
        /// model.
        /// </summary>
        public event EventHandler<DialogStatus> DialogStatus;

        #endregion

        #region Observable Properties

        public Visibility CancelBtnVisibility
        {
            get { return _cancelBtnVisibilty; }
            set
            {
                _cancelBtnVisibilty = value;
                RaisePropertyChanged("CancelBtnVisibility");
            }
        }

        public Visibility RetryBtnVisibilty
        {
            get { return _retryBtnVisibilty; }
            set { _retryBtnVisibilty = value; RaisePropertyChanged("RetryBtnVisibilty"); }
        }


        public Visibility OkBtnVisbility
        {
            get { return _okBtnVisibility; }
            set { _okBtnVisibility = value; RaisePropertyChanged("OkBtnVisbility"); }
        }

        public string OkBtnName
        {
            get { return _okBtnName; }
            set { _okBtnName = value; RaisePropertyChanged("OkBtnName"); }
        }

        public string DialogTitle
        {
            get { return _dialogTitle; }
            set { _dialogTitle = value; RaisePropertyChanged("DialogTitle"); }
        }

        public string CancelBtnName
        {
            get { return _cancelBtnName; }
            set { _cancelBtnName = value; RaisePropertyChanged("CancelBtnName"); }
        }

        public string RetryBtnName
        {
            get { return _retryBtnName; }
            set { _retryBtnName = value; RaisePropertyChanged("RetryBtnName"); }
        }

        public bool IsOkBtnEnable
        {
            get { return _isOkBtnenable; }
            set { _isOkBtnenable = value; RaisePropertyChanged("IsOkBtnEnable"); }
        }

        /// <summary>
        /// Content view model hosted inside the dialog. Setting it through UpdateState also wires
        /// up the OK-button link for a LocViewModel.
        /// </summary>
        public ViewModelBase State
        {
            get { return _state; }
            set
            {
                _state = value;
                RaisePropertyChanged("State");
            }
        }

        #endregion

        #region commands

        /// <summary>
        /// UpdateView assigns new command instances to these properties for each button layout.
        /// </summary>
        public ICommand OkCommand { get; set; }

        public ICommand RetryCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Enter loc view model property changed method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EnterLOCViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsValidLoc changes matter here; other notifications from the hosted view model
            // leave the OK button alone.
            if (e != null && e.PropertyName == "IsValidLoc")
            {
                var enterLOCViewModel = sender as LocViewModel;

                // A sender that is not a LocViewModel casts to null, so OK is disabled in that
                // case too.
                if (enterLOCViewModel != null && enterLOCViewModel.IsValidLoc)
                {
                    IsOkBtnEnable = true;
                }
                else
                {
                    IsOkBtnEnable = false;
                }
            }
        }

        /// <summary>
        /// Sets the hosted content. For a LocViewModel, a valid code raising IsValidLoc true
        /// re-enables OK, and an invalid one keeps it off. Any other view model leaves
        /// IsOkBtnEnable as it was.
        /// </summary>
        public void UpdateState(ViewModelBase viewModelBase)
        {
            State = viewModelBase;
            var enterLOCViewModel = State as LocViewModel;
            if (enterLOCViewModel == null) return;
            // OK is disabled before subscribing, so it stays off until the hosted code first
            // reports itself valid.
            IsOkBtnEnable = false;
            enterLOCViewModel.PropertyChanged += EnterLOCViewModel_PropertyChanged;
        }

        /// <summary>
        /// Maps an option onto the three slots. Captions come from MessageBoxResult enum names, so
        /// OKCancel shows "OK" and "Cancel" in place of the translated captions set in the
        /// constructor. IsOkBtnEnable is never changed here.
        /// </summary>
        public void UpdateView(MessageBoxOption messageBoxOption)
        {
            switch (messageBoxOption)
            {

                // Only OK is shown, and it now reports OK instead of the constructor's Yes.
                case MessageBoxOption.OK:
                    RetryBtnVisibilty = Visibility.Collapsed;
                    CancelBtnVisibility = Visibility.Collapsed;
                    OkBtnVisbility = Visibility.Visible;
                    OkBtnName = MessageBoxResult.OK.ToString();
                    OkCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.OK)), false);
                    break;
                // The Cancel slot becomes the No button and reports MessageBoxResult.No.
                case MessageBoxOption.YesNo:
                    RetryBtnVisibilty = Visibility.Collapsed;
                    CancelBtnVisibility = Visibility.Visible;
                    OkBtnVisbility = Visibility.Visible;
                    OkBtnName = MessageBoxResult.Yes.ToString();
                    CancelBtnName = MessageBoxResult.No.ToString();
                    OkCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Yes)), false);
                    CancelCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.No)), false);
                    break;
                case MessageBoxOption.OKCancel:
                    RetryBtnVisibilty = Visibility.Collapsed;
                    CancelBtnVisibility = Visibility.Visible;
                    OkBtnVisbility = Visibility.Visible;
                    OkBtnName = MessageBoxResult.OK.ToString();
                    CancelBtnName = MessageBoxResult.Cancel.ToString();
                    OkCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.OK)), false);
                    CancelCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Cancel)), false);
                    break;
                // The OK slot is hidden, but its earlier command is left in place; only the Cancel
                // and Retry commands are rebuilt.
                case MessageBoxOption.CancelRetry:
                    RetryBtnVisibilty = Visibility.Visible;
                    CancelBtnVisibility = Visibility.Visible;
                    OkBtnVisbility = Visibility.Collapsed;
                    RetryBtnName = MessageBoxResult.Retry.ToString();
                    CancelBtnName = MessageBoxResult.Cancel.ToString();
                    CancelCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Cancel)), false);
                    RetryCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Retry)), false);
                    break;
                // The Retry slot serves as the No button here, so clicking it reports
                // MessageBoxResult.No.
                case MessageBoxOption.YesNoCancel:
                    RetryBtnVisibilty = Visibility.Visible;
                    CancelBtnVisibility = Visibility.Visible;
                    OkBtnVisbility = Visibility.Visible;
                    OkBtnName = MessageBoxResult.Yes.ToString();
                    RetryBtnName = MessageBoxResult.No.ToString();
                    CancelBtnName = MessageBoxResult.Cancel.ToString();
                    CancelCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Cancel)), false);
                    RetryCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.No)), false);
                    OkCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Yes)), false);
                    break;
                // The slots map to Continue (OK), TryAgain (Retry) and Cancel (Cancel).
                case MessageBoxOption.CancelTryContinue:
                    RetryBtnVisibilty = Visibility.Visible;
                    CancelBtnVisibility = Visibility.Visible;
                    OkBtnVisbility = Visibility.Visible;
                    OkBtnName = MessageBoxResult.Continue.ToString();
                    RetryBtnName = MessageBoxResult.TryAgain.ToString();
                    CancelBtnName = MessageBoxResult.Cancel.ToString();
                    CancelCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Cancel)), false);
                    RetryCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.TryAgain)), false);
                    OkCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Continue)), false);
                    break;
                // OK reports Abort, Retry reports Retry, and the Cancel slot reports Ignore, so no
                // button in this layout reports Cancel.
                case MessageBoxOption.AbortRetryIgnore:
                    RetryBtnVisibilty = Visibility.Visible;
                    CancelBtnVisibility = Visibility.Visible;
                    OkBtnVisbility = Visibility.Visible;
                    OkBtnName = MessageBoxResult.Abort.ToString();
                    RetryBtnName = MessageBoxResult.Retry.ToString();
                    CancelBtnName = MessageBoxResult.Ignore.ToString();
                    CancelCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Ignore)), false);
                    RetryCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Retry)), false);
                    OkCommand = new RelayCommand<Action>(p => DialogStatus?.Invoke(this, new DialogStatus(MessageBoxResult.Abort)), false);
                    break;
                // Any other option leaves the current captions, visibility and commands unchanged.
                default:
                    break;
            }

        }

        #endregion

        #region Override Methods

        public override void Cleanup()
        {
            // Unregistering and base cleanup happen only while the type is registered, so a second
            // call does nothing.
            if (SimpleIoc.Default.IsRegistered<PopupWindowViewModel>())
            {
                SimpleIoc.Default.Unregister<PopupWindowViewModel>();
                base.Cleanup();
            }
        }

        #endregion
    }
}
