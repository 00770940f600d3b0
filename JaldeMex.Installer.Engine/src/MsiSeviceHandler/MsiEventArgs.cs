/*
 * An immutable progress value and completion flag, which the handler turns into installer progress
 * events.
 */
using System;

namespace JaldeMex.Installer.Engine.MsiSeviceHandler
{
    class MsiEventArgs : EventArgs
    {
        public MsiEventArgs(int progress, bool isActionCompleted)
        {
            Progress = progress;
            IsActionCompleted = isActionCompleted;
        }

        public bool IsActionCompleted { get; }

        public int Progress { get; }
    }
}
