/*
 * Holds a message string for binding. Cleanup acts only when the type is registered in SimpleIoc;
 * it then unregisters it and runs the base cleanup, and otherwise does nothing.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;

namespace JaldeMex.Installer.ViewModels
{
    public class MessageViewModel : ViewModelBase
    {
        private string _message;

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        public override void Cleanup()
        {
            if (SimpleIoc.Default.IsRegistered<MessageViewModel>())
            {
                SimpleIoc.Default.Unregister<MessageViewModel>();
                base.Cleanup();
            }
        }
    }
}
