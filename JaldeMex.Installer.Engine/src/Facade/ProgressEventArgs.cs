/*
 * Event data for a facade operation, holding an integer progress value and a flag telling whether
 * the operation has finished.
 */
using System;

namespace JaldeMex.Installer.Engine.Facade
{
    public sealed class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(int progress, bool operationFinished)
        {
            Progress = progress;
            OperationFinished = operationFinished;
        }

        public bool OperationFinished { get; }
        public int Progress { get; }
    }
}
