/*
 * Read-only event data telling whether installation completed and whether the process was
 * interrupted.
 */
using System;

namespace JaldeMex.Installer.Engine.Component
{
    public partial class InstallerActionCompletedEventArgs : EventArgs
    {
        public Boolean IsInstallationCompleted { get; }
        public Boolean IsProcessInterrupted { get; }
    }
}
