/*
 * Checks a local offer code passed as the parameter of the control-loaded command. A string that
 * the service accepts is stored in ValidLoc and IsValidLoc is set true. Anything else, including a
 * non-string parameter, which reaches the service as null, only sets IsValidLoc false and leaves
 * ValidLoc at its previous value.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using JaldeMex.Installer.Engine.LocalOfferCode;

namespace JaldeMex.Installer.ViewModels
{
    public class LocViewModel : ViewModelBase
    {
        private readonly ILocalOfferCodeService _localOfferCodeService;

        private bool _isValidLoc;
        private RelayCommand<object> _userControlLoaded;
        private string _validLoc;

        public LocViewModel

            (ILocalOfferCodeService localOfferCodeService)

        {
            _localOfferCodeService = localOfferCodeService;
        }

        public string ValidLoc
        {
            get => _validLoc;
            set
            {
                _validLoc = value;
                RaisePropertyChanged("ValidLoc");
            }
        }

        public bool IsValidLoc
        {
            get => _isValidLoc;
            set
            {
                _isValidLoc = value;
                RaisePropertyChanged("IsValidLoc");
            }
        }

        public RelayCommand<object> ControlLoaded
        {
            // The command is created on first read, and a set replaces it.
            get => _userControlLoaded ?? (_userControlLoaded = new RelayCommand<object>(UserControlLoaded));
            set => _userControlLoaded = value;
        }

        private void UserControlLoaded(object obj)
        {
            if (_localOfferCodeService.ValidateLocalOfferCode(obj as string))
            {
                ValidLoc = obj as string;
                IsValidLoc = true;
                return;
            }

            IsValidLoc = false;
        }

        /// <summary>
        /// Only drops the SimpleIoc registration and does not call the base Cleanup.
        /// </summary>
        public override void Cleanup()

        {
            SimpleIoc.Default.Unregister<LocViewModel>();
        }
    }
}
