/*
 * Describes one selectable feature set, and the components it contains or depends on, for display
 * in the installer UI. Only IsUnInstall raises a change notification. Every other property is a
 * plain auto-property, so a value set after binding does not refresh the view from this class.
 * ComponentStatus is an immutable record of one component's name, label and installed flag.
 */
using SoMachineWebInstaller.ViewModels;
using JaldeMex.Utilities;
using System.Collections.Generic;
using System.Windows.Media;

namespace SoMachineWebInstaller.Models
{
    public class FeatureSetModel : ViewModelBase
    {
        private bool _isUninstall;
        public string Description { get; set; }

        public string ShortDescription { get; set; }

        public InstallationStatus InstallationStatus { get; set; }

        public IReadOnlyCollection<ComponentStatus> ComponentList { get; set; }

        public IReadOnlyCollection<ComponentStatus> DependencyComponentList { get; set; }

        public bool SetVisibilty { get; set; }

        public bool IsLicenseInfoRequired { get; set; }
        public string LicensePath { get; set; }
        public string Name { get; set; }
        public bool Ischecked { get; set; }

        public bool Installed { get; set; }

        /// <summary>
        /// Setting this property raises PropertyChanged on every assignment, including when the
        /// value is unchanged. Bound controls therefore pick up install/uninstall toggles made
        /// after the list is shown.
        /// </summary>
        public bool IsUnInstall
        {
            get => _isUninstall;
            set
            {
                _isUninstall = value;
                RaisePropertyChanged("IsUnInstall");
            }
        }

        public bool IsInstall { get; set; }

        public SolidColorBrush BackgroundColor { get; set; }
    }

    /// <summary>
    /// All three values are fixed in the constructor and have no setters, so a changed installation
    /// state needs a new ComponentStatus instance.
    /// </summary>
    public class ComponentStatus
    {

        public ComponentStatus(string componentName, string componentLabel, bool isInstalled)
        {
            IsInstalled = isInstalled;
            ComponentName = componentName;
            ComponentLabel = componentLabel;
        }
        public bool IsInstalled { get; }

        public string ComponentName { get; }

        public string ComponentLabel { get; }
    }
}
