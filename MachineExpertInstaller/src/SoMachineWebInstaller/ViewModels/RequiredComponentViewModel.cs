/*
 * Lists software that must be present before installing, with a download link for each. The list
 * holds one fixed entry for .NET Framework 3.5 SP1. The OpenUrl command hands its parameter to
 * Process.Start, and Cleanup unregisters the view model only if it is still registered.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace SoMachineWebInstaller.ViewModels
{
    public class RequiredComponentViewModel : ViewModelBase
    {
        private ObservableCollection<RequiredComponent> _components;
        private RelayCommand<object> _openUrl;
        /// <summary>
        /// The view model provides methods to view and interact with the model.
        /// In this case the model is <see cref="RequiredComponent"/>.
        /// </summary>
        /// <summary>
        /// Initializes a new instance of the <see cref="RequiredComponentViewModel"/> class.
        /// </summary>
        public RequiredComponentViewModel()
        {
            // RegistryKey and Id are set here but not read anywhere in this class.
            var framework = new RequiredComponent
            {
                Name = "Microsoft.NET Framework 3.5 SP1",
                Description = "You can download from Microsoft website or activate it in Windows features(Windows 7, Windows 8.1 and Windows 10)",
                Url = "https://www.microsoft.com/en-US/download/details.aspx?id=22",
                RegistryKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v3.5",
                Id = "v3.5"
            };
            Components = new ObservableCollection<RequiredComponent> {framework};
            
        }

        public RelayCommand<object> OpenUrl
        {
            get { return _openUrl ?? (_openUrl = new RelayCommand<object>(Open)); }
            set { _openUrl = value; }
        }

        /// <summary>
        /// Gets or sets the Components.
        /// </summary>
        /// <value>
        /// The Components.
        /// </value>
        public ObservableCollection<RequiredComponent> Components
        {
            get { return _components; }
            set { _components = value; RaisePropertyChanged(nameof(Components)); }
        }

        private void Open(object obj)
        {
            // The parameter is converted with ToString, so a null argument throws before
            // Process.Start is reached.
            Process.Start(obj.ToString());
        }

        public override void Cleanup()
        {
            // The guard lets Cleanup run more than once; base.Cleanup runs only when a
            // registration was actually removed.
            if (SimpleIoc.Default.IsRegistered<RequiredComponentViewModel>())
            {
                SimpleIoc.Default.Unregister<RequiredComponentViewModel>();
                base.Cleanup();
            }
            
        }


    }

    /// <summary>
    /// Plain data holder with no change notification, so editing a property after binding does not
    /// refresh the view.
    /// </summary>
    public class RequiredComponent
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public string RegistryKey { get; set; }
        public string Id { get; set; }
    }
}
