using System;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Event data for the start of an uninstallation; the flag is fixed when the event is raised.
    /// </summary>
    public class UninstallationStartEventArgs : EventArgs
    {
        public UninstallationStartEventArgs(Boolean isUninstallationStarted)
        {
            this.IsUninstallationStarted = isUninstallationStarted;
        }

        public Boolean IsUninstallationStarted { get; }
    }
}
