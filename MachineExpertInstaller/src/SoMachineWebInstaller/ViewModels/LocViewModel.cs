/*
 * Holds the result of checking a local offer code. When the hosting control loads, it passes a
 * value through ControlLoaded, and the local offer code service validates it. The outcome is
 * published through ValidLoc and IsValidLoc, whose change notifications a hosting dialog can
 * follow.
 */
using JaldeMex.Installer.Engine.LocalOfferCode;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace SoMachineWebInstaller.ViewModels
{
    public class LocViewModel : ViewModelBase
    {
        private readonly ILocalOfferCodeService _localOfferCodeService;
        private bool _isValidLoc;

        private RelayCommand<object> _userControlLoaded;

        private string _validLoc;

        public LocViewModel(ILocalOfferCodeService localOfferCodeService)
        {
            _localOfferCodeService = localOfferCodeService;
        }
        public string ValidLoc
        {
            get { return _validLoc; }
            set
            {
                _validLoc = value;
                RaisePropertyChanged("ValidLoc");
            }
        }

        public bool IsValidLoc
        {
            get { return _isValidLoc; }
            set
            {
                _isValidLoc = value;
                // PopupWindowViewModel matches this exact property name to enable or disable its
                // OK button, so renaming it breaks that link.
                RaisePropertyChanged("IsValidLoc");
            }
        }

        #region Commands

        public RelayCommand<object> ControlLoaded
        {
            // The command is created on first read and then reused, so the view binds the same
            // instance unless the setter replaces it.
            get { return _userControlLoaded ?? (_userControlLoaded = new RelayCommand<object>(UserControlLoaded)); }
            set { _userControlLoaded = value; }
        }

        #endregion

        #region Private Methods

        private void UserControlLoaded(object obj)
        {
            // A non-string parameter becomes null and is still passed to the service.
            var loc = obj as string;
            if (_localOfferCodeService.ValidateLocalOfferCode(loc))
            {
                // ValidLoc changes only on success. A failed check keeps the last valid code and
                // only clears IsValidLoc.
                ValidLoc = loc;
                IsValidLoc = true;
            }
            else
            {
                IsValidLoc = false;
            }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Clean up view model
        /// </summary>
        public override void Cleanup()
        {
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Unregister<LocViewModel>();
        }

        #endregion
    }
}
