/*
 * Wraps an exception as serializable event data for a failed startup; the exception is set only
 * through the constructor.
 */
using System;

namespace Valvilia.Common.RemotingTypes
{
    [Serializable]
    public sealed class RepositoryServiceStartupFailedEventArgs : EventArgs
    {
        public RepositoryServiceStartupFailedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        private Exception Exception { get; set; }
    }
}
