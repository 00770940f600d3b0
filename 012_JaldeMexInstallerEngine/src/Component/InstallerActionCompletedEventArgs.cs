using System;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Event data for the end of an action run, holding both completion and interruption flags.
    /// </summary>
    public class InstallerActionCompletedEventArgs : EventArgs
    {
        public InstallerActionCompletedEventArgs(Boolean isInstallationCompleted, Boolean isProcessInterrupted)
        {
            this.IsInstallationCompleted = isInstallationCompleted;
            this.IsProcessInterrupted = isProcessInterrupted;
        }

        public Boolean IsInstallationCompleted { get; }
        /// <summary>
        /// This flag is stored separately from IsInstallationCompleted, so listeners read both.
        /// </summary>
        public Boolean IsProcessInterrupted { get; }
    }
}
