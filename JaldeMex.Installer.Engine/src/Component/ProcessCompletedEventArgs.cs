/*
 * Immutable event data with one flag reporting whether the process completed.
 */
using System;

namespace JaldeMex.Installer.Engine.Component
{
    public class ProcessCompletedEventArgs : EventArgs
    {
        public ProcessCompletedEventArgs(Boolean isPendingActionsCompleted)
        {
            // The pending-actions argument becomes IsProcessCompleted unchanged.
            this.IsProcessCompleted = isPendingActionsCompleted;
        }

        public Boolean IsProcessCompleted { get; }
    }
}
