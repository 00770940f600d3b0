/*
 * Carries one message raised by the installer's external UI: its text, its event type and its
 * message box options. Result is the only settable property, so a subscriber can write its answer
 * back into the same object.
 */
using System;
using JaldeMex.Installer.Engine.Component;

namespace JaldeMex.Installer.Engine.MsiSeviceHandler
{
    public class MsiProgressEventArgs : EventArgs
    {
        public MsiProgressEventArgs(string message, MsiProgressEventType progressEventType,MessageBoxOption option)
        {
            Message = message;
            ProgressEventType = progressEventType;
            Option = option;
        }

        public MessageBoxOption Option { get; }

        public string Message { get; }

        public MsiProgressEventType ProgressEventType { get;  }

        public MessageBoxResult Result { get; set; }
    }


}
