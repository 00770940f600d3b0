/*
 * Read-only event data: whether installation started and its action count.
 */
using System;

namespace JaldeMex.Installer.Engine.Component
{
    public partial class InstallationStartEventArgs : EventArgs
    {
        public Boolean IsInstallationStarted { get; }
        public Int32 ActionsCount { get; }
    }
}
