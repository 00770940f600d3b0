/*
 * Shared base for the installer's view models. It holds navigation-bar state (button captions,
 * enabled flags, visibility) and a wait label, and each setter raises a property change with its
 * own name so bound controls update. Buttons start enabled, the navigation view starts hidden, and
 * captions start from the translated shared strings. It also defines the default close behavior.
 */
using JaldeMex.Installer.Translations;

using System.Windows;

namespace JaldeMex.Installer.ViewModels
{
    public class ViewModelBase : GalaSoft.MvvmLight.ViewModelBase
    {
        private bool _enableNextBtn = true;
        private bool _enableBackBtn = true;
        private bool _enableCancelBtn = true;
        private string _nextBtnContent = SharedStrings.NextButtonText;

        /// <summary>
        /// The Cancel and Back captions are plain auto-properties, so changing them after binding
        /// raises no notification, unlike NextBtnContent.
        /// </summary>
        public string CancelBtnContent { get; set; } = SharedStrings.CancelButtonText;

        public string BackBtnContent { get; set; } = SharedStrings.Back;

        public bool ShowNavigationView
        {
            get => _showNavigationView;
            set
            {
                // This setter is the only one that skips the notification when the value is
                // unchanged; the others always raise it.
                if (_showNavigationView == value)
                {
                    return;
                }
                _showNavigationView = value;
                RaisePropertyChanged("ShowNavigationView");
            }
        }

        private bool _showNavigationView;

        public string WaitLabelStatus
        {
            get => _labelStatus;
            set
            {
                _labelStatus = value;
                RaisePropertyChanged("WaitLabelStatus");
            }
        }

        private string _labelStatus;

        public string NextBtnContent
        {
            get => _nextBtnContent;
            set
            {
                _nextBtnContent = value;
                RaisePropertyChanged("NextBtnContent");
            }
        }

        /// <summary>
        /// MainViewModel.GoToLastState turns this off on the page it is returning to and turns it
        /// back on once the switch finishes.
        /// </summary>
        public bool EnableNextBtn
        {
            get => _enableNextBtn;
            set
            {
                _enableNextBtn = value;
                RaisePropertyChanged("EnableNextBtn");
            }
        }

        public bool EnableBackBtn
        {
            get => _enableBackBtn;
            set
            {
                _enableBackBtn = value;
                RaisePropertyChanged("EnableBackBtn");
            }
        }

        public bool EnableCancelBtn
        {
            get => _enableCancelBtn;
            set
            {
                _enableCancelBtn = value;
                RaisePropertyChanged("EnableCancelBtn");
            }
        }


        /// <summary>
        /// MainViewModel calls this after the user confirms closing the window. The default ends
        /// the whole application, and an override replaces that shutdown with the page's own close
        /// handling.
        /// </summary>
        public virtual void CloseCurrentState()
        {
            Application.Current.Shutdown();
        }

        public ViewModelBase()
        {
        }
    }
}
