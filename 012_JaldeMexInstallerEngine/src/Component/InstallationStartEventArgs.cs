using System;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Event data for the start of an installation, with the number of actions to run.
    /// </summary>
    public class InstallationStartEventArgs : EventArgs
    {
        public InstallationStartEventArgs(Boolean isInstallationStarted, Int32 actionsCount)
        {
            this.IsInstallationStarted = isInstallationStarted;
            // Listeners can use this count as the total when showing progress across actions.
            this.ActionsCount = actionsCount;
        }

        public Boolean IsInstallationStarted { get; }
        public Int32 ActionsCount { get; }
    }
}
