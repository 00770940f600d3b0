using System;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Installer action completed event arguments.
    /// </summary>
    public partial class InstallerActionCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// InstallerActionCompletedEventArgs constructor.
        /// </summary>
        /// <param name="manageStatusManually">Determine is status will be managed automatically or manually.</param>
        /// <param name="completedWithErrors">Status so if errors occured while completing given action.</param>
        public InstallerActionCompletedEventArgs(bool manageStatusManually, bool completedWithErrors)
        {
            // ManageStatusManually tells listeners that the sender sets the component status
            // itself.
            ManageStatusManually = manageStatusManually;
            // The CDS installers set this from whether all items were processed, so a failure that
            // throws raises no completed event.
            this.CompletedWithErrors = completedWithErrors;
            this.IsInstallationCompleted = manageStatusManually;
            this.IsProcessInterrupted = completedWithErrors;
        }

        /// <summary>
        /// Gets whether component status will be managed externally.
        /// </summary>
        public bool ManageStatusManually { get; }

        /// <summary>
        /// Completetion with errors status, so if errors occured during installation.
        /// </summary>
        public bool CompletedWithErrors { get; }
    }
}
