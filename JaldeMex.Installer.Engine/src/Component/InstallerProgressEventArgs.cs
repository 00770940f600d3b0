/*
 * Immutable event data for installation progress: the constructor sets a progress value, the
 * current action and whether that action finished.
 */
using System;
using JaldeMex.Installer.Utilities;

namespace JaldeMex.Installer.Engine.Component
{
    public sealed class InstallerProgressEventArgs : EventArgs
    {
        public InstallerProgressEventArgs(Int32 progressValue, InstallerAction currentAction,
                                          Boolean isActionCompleted)
        {
            this.ProgressValue = progressValue;
            this.CurrentAction = currentAction;
            this.IsActionCompleted = isActionCompleted;
        }

        public Boolean IsActionCompleted { get; }
        /// <summary>
        /// Stored as given, since the constructor applies no range check.
        /// </summary>
        public Int32 ProgressValue { get; }
        public InstallerAction CurrentAction { get; }
    }
}
