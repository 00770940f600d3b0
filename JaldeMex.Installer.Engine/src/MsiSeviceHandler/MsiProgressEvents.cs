/*
 * Publishes a separate event for each Windows Installer message category that the external UI
 * handler routes. Every event carries a mutable MsiInstallerEventArgs, so a subscriber answers the
 * installer by setting its MessageBoxResult. The Raise methods are internal, so only this assembly
 * can fire the events, while any code may subscribe.
 */
using System;

namespace JaldeMex.Installer.Engine.MsiSeviceHandler
{
    public class MsiProgressEvents
    {
        public event EventHandler<MsiInstallerEventArgs> InstallerMessageFatalExitEvent;

        public event EventHandler<MsiInstallerEventArgs> InstallerMessageErrorEvent;

        public event EventHandler<MsiInstallerEventArgs> InstallerMessageUserEvent;

        public event EventHandler<MsiInstallerEventArgs> InstallerMessageInfoEvent;

        public event EventHandler<MsiInstallerEventArgs> InstallerMessageWarningEvent;

        public event EventHandler<MsiInstallerEventArgs> InstallerMessageFileIsInUseEvent;

        public event EventHandler<MsiInstallerEventArgs> InstallerMessageRestartManagerActionEvent;

        public event EventHandler<MsiInstallerEventArgs> InstallerMessageOutOfDiskSpaceEvent;

        /// <summary>
        /// Each Raise method invokes through a null-conditional, so raising with no subscribers
        /// does nothing and leaves the args unchanged. When there are several subscribers they
        /// share one args instance, and the last one to set MessageBoxResult decides the answer.
        /// </summary>
        internal void RaiseInstallerMessageFatalExitEvent(object sender, MsiInstallerEventArgs e)
        {
            InstallerMessageFatalExitEvent?.Invoke(sender, e);
        }

        internal void RaiseInstallerMessageErrorEvent(object sender, MsiInstallerEventArgs e)
        {
            InstallerMessageErrorEvent?.Invoke(sender, e);
        }

        internal void RaiseInstallerMessageUserEvent(object sender, MsiInstallerEventArgs e)
        {
            InstallerMessageUserEvent?.Invoke(sender, e);
        }

        internal void RaiseInstallerMessageInfoEvent(object sender, MsiInstallerEventArgs e)
        {
            InstallerMessageInfoEvent?.Invoke(sender, e);
        }

        internal void RaiseInstallerMessageWarningEvent(object sender, MsiInstallerEventArgs e)
        {
            InstallerMessageWarningEvent?.Invoke(sender, e);
        }

        internal void RaiseInstallerMessageFileIsInUseEvent(object sender, MsiInstallerEventArgs e)
        {
            InstallerMessageFileIsInUseEvent?.Invoke(sender, e);
        }

        internal void RaiseInstallerMessageRestartManagerActionEvent(object sender, MsiInstallerEventArgs e)
        {
            InstallerMessageRestartManagerActionEvent?.Invoke(sender, e);
        }

        internal void RaiseInstallerMessageOutOfDiskSpaceEvent(object sender, MsiInstallerEventArgs e)
        {
            InstallerMessageOutOfDiskSpaceEvent?.Invoke(sender, e);
        }
    }
}
