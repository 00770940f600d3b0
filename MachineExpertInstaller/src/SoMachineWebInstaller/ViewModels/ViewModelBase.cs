/*
 * Base for installer pages that holds the navigation button labels, the enable flags and a wait
 * status text bound by the views. Button labels come from translated strings when the object is
 * created and raise no change notification afterwards. The three enable flags start true and
 * notify on every assignment. CloseCurrentState shuts down the whole application unless a page
 * overrides it; MainViewModel calls it when the user confirms closing.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace SoMachineWebInstaller.ViewModels
{
    public class ViewModelBase : GalaSoft.MvvmLight.ViewModelBase
    {
        private bool _showNavigationView;
        private string _labelStatus;

        #region Properties

        public bool ShowNavigationView
        {

            get => _showNavigationView;
            set
            {
                // Only this property skips the notification when the value is unchanged;
                // WaitLabelStatus and the enable flags notify on every assignment.
                if (_showNavigationView == value)
                {
                    return;
                }
                _showNavigationView = value;
                RaisePropertyChanged("ShowNavigationView");
            }
        }

        public string NextBtnContent { get; set; } = Translations.SharedStrings.NextButtonText;

        public string CancelBtnContent { get; set; } = Translations.SharedStrings.CancelButtonText;

        public string BackBtnContent { get; set; } = Translations.SharedStrings.Back;

        public string WaitLabelStatus
        {
            get => _labelStatus;

            set
            {
                _labelStatus = value;
                RaisePropertyChanged("WaitLabelStatus");
            }
        }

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
        /// All three buttons start enabled; pages must turn them off explicitly, as GoToLastState
        /// does for Next.
        /// </summary>
        private bool _enableNextBtn = true;
        private bool _enableBackBtn = true;
        private bool _enableCancelBtn = true;
        #endregion

        #region Method

        /// <summary>
        /// Called from the main window's close confirmation. The default ends the application, so a
        /// page that needs to stop running work first must override this.
        /// </summary>
        public virtual void CloseCurrentState()
        {
            Application.Current.Shutdown();
        }
        #endregion
    }
}
