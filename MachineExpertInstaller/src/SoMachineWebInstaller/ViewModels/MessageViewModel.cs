/*
 * Exposes one change-notifying Message string for a view, and on cleanup removes its own SimpleIoc
 * registration.
 */
using GalaSoft.MvvmLight.Ioc;

namespace SoMachineWebInstaller.ViewModels
{
    using GalaSoft.MvvmLight;

    public class MessageViewModel : ViewModelBase
    {
        #region Private Variables

        private string _message;

        #endregion

        #region Observable Properties

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                RaisePropertyChanged("Message");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clean up view model
        /// </summary>
        public override void Cleanup()
        {
            // When the type is not registered, cleanup does nothing at all, including skipping
            // base.Cleanup.
            if (SimpleIoc.Default.IsRegistered<MessageViewModel>())
            {
                SimpleIoc.Default.Unregister<MessageViewModel>();
                base.Cleanup();
            }
        }

        #endregion
    }
}
