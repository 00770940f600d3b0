using System;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Uninstallation start event arguments.
    /// </summary>
    public partial class UninstallationStartEventArgs : EventArgs
    {
        /// <summary>
        /// UninstallationStartEventArgs constructor
        /// </summary>
        /// <param name="manageStatusManually">Determine if status will be managed automatically or manually.</param>
        public UninstallationStartEventArgs(bool manageStatusManually)
        {
            // True tells listeners that the uninstaller reports status itself.
            ManageStatusManually = manageStatusManually;
            this.IsUninstallationStarted = manageStatusManually;
        }

        /// <summary>
        /// Gets whether component status will be managed externally.
        /// </summary>
        public bool ManageStatusManually { get; }
    }
}
