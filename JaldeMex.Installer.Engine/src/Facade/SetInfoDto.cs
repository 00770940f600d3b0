using System.Collections.Generic;
using JaldeMex.Installer.Utilities;

namespace JaldeMex.Installer.Engine.Facade
{
    /// <summary>
    /// Describes one installation set as shown to the user, including its selection and install
    /// state.
    /// </summary>
    public class SetInfoDto
    {
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// A boolean flag, not a WPF Visibility value; bindings need a converter to hide the set.
        /// </summary>
        public bool Visibility { get; set; }
        public string ShortDescription { get; set; }

        ///<summary>
        /// Gets a list of the set component names.
        /// </summary>
        public List<string> ComponentNameList { get; set; }

        ///<summary>
        /// Gets the list of required components.
        /// </summary>
        public List<ComponentInfoDto> RequiredComponentList { get; set; }

        ///<summary>
        /// Gets or sets the installation status of the set.
        /// </summary>
        public InstallationStatus InstallationStatus { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the license has been accepted per the set.
        /// </summary>
        public bool IsLicenseSet { get; set; }

        ///<summary>
        /// Gets or sets the background color of the set (for UI purpose only).
        /// Held as object (the GUI puts a SolidColorBrush here) so that the engine loads without WPF.
        /// </summary>
        public object BackgroundColor { get; set; }

        public bool Installed { get; set; }

        ///<summary>
        /// Gets or sets a flag indicating if the installation set is for unInstall
        /// </summary>
        public bool IsUnInstall { get; set; }

        /// <summary>
        /// Selection state bound to the set's check box, kept apart from Installed and IsInstall.
        /// </summary>
        public bool IsChecked { get; set; }
        public bool IsInstall { get; set; }
    }
}
