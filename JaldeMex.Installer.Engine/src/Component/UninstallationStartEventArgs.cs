/*
 * Read-only event data telling whether uninstallation has started.
 */
using System;

namespace JaldeMex.Installer.Engine.Component
{
    public partial class UninstallationStartEventArgs : EventArgs
    {
        public Boolean IsUninstallationStarted { get; }
    }
}
