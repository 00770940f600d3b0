/*
 * Carries one Windows Installer UI message to subscribers together with a reply slot. The
 * constructor turns the raw message-box flags into an option set and a default answer, based on
 * which buttons are shown and which button is the default. MessageBoxResult starts at that
 * default, and handlers overwrite it to answer the installer.
 */
using System;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.WindowsApi;
using InstallMessage = JaldeMex.Installer.WindowsApi.WindowsApi.Msi.INSTALLMESSAGE;
using static JaldeMex.Installer.WindowsApi.WindowsApi.User32;
using MessageBoxResult = JaldeMex.Installer.Engine.Component.MessageBoxResult;

namespace JaldeMex.Installer.Engine.MsiSeviceHandler
{
    public class MsiInstallerEventArgs : EventArgs
    {
        public MsiInstallerEventArgs(IntPtr context, InstallMessage messageType, MessageBoxFlags flags, string message)
        {
            Context = context;
            MessageType = messageType;
            Message = message;

            MessageBoxOption =
                MessageBoxConverter.GetMessageOptions(MessageBoxConverter.GetWindowsApiOptions(flags));

            // Example: OkCancel with DefButton2 gives Cancel, and YesNoCancel with neither
            // DefButton1 nor DefButton2 gives Cancel. If no button-set flag matches, the default
            // stays at the enum's default value.
            if (flags.Ok)
                DefaultMessageBoxResult = MessageBoxResult.Ok;
            else if (flags.OkCancel)
                DefaultMessageBoxResult = flags.DefButton1 ? MessageBoxResult.Ok : MessageBoxResult.Cancel;
            else if (flags.AbortRetryIgnore || flags.CancelTryContinue)
            {
                if (flags.DefButton1)
                    DefaultMessageBoxResult = MessageBoxResult.Abort;
                else if (flags.DefButton2)
                    DefaultMessageBoxResult = MessageBoxResult.Retry;
                else
                    DefaultMessageBoxResult = MessageBoxResult.Ignore;
            }
            else if (flags.YesNoCancel)
            {
                if (flags.DefButton1)
                    DefaultMessageBoxResult = MessageBoxResult.Yes;
                else if (flags.DefButton2)
                    DefaultMessageBoxResult = MessageBoxResult.No;
                else
                    DefaultMessageBoxResult = MessageBoxResult.Cancel;
            }
            else if (flags.YesNo)
            {
                DefaultMessageBoxResult = flags.DefButton1 ? MessageBoxResult.Yes : MessageBoxResult.No;
            }
            else if (flags.RetryCancel)
            {
                DefaultMessageBoxResult = flags.DefButton1 ? MessageBoxResult.Retry : MessageBoxResult.Cancel;
            }

            // This is a writable copy of the default. The sender reads it back after raising the
            // event, so a handler that leaves it alone accepts the default.
            MessageBoxResult = DefaultMessageBoxResult;
        }

        /// <summary>
        /// Internal, so code outside the assembly cannot reach the installer context handle.
        /// </summary>
        internal IntPtr Context { get; set; }

        public InstallMessage MessageType { get; }

        public MessageBoxOption MessageBoxOption { get; }

        public string Message { get; }

        public MessageBoxResult MessageBoxResult { get; set; }

        public MessageBoxResult DefaultMessageBoxResult { get; }
    }
}
