/*
 * Base class for view models that raise PropertyChanged through OnPropertyChanged, which takes the
 * calling member's name through CallerMemberName when no name is passed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace HelpStandardizationBrick
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
