using System;
using System.Collections.Generic;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Installer Local Offer exception event arguments.
    /// </summary>
    public class InstallerLocalOfferExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor that takes the initialisation parameters.
        /// </summary>
        /// <param name="messages">Exception messages that have been raised by system.</param>
        public InstallerLocalOfferExceptionEventArgs(List<String> messages)
        {
            // The list is stored by reference, so changes made by the caller later are seen by
            // handlers.
            this.Messages = messages;
        }

        /// <summary>
        /// The compatibility message.
        /// </summary>
        public List<String> Messages { get; }
    }
}
