using System;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Event arguments for Offline package completed event
    /// </summary>
    public class OfflineMediumCompletedEventArgs : EventArgs
    {
        public OfflineMediumCompletedEventArgs(bool isCreationSuccessful)
        {
            OfflineMediumCreated = isCreationSuccessful;
        }

        /// <summary>
        /// Holds the constructor flag unchanged; false means the offline medium was not created.
        /// </summary>
        public bool OfflineMediumCreated { get; }
    }
}
