/*
 * Event data that hands a product label to handlers and lets them set PendingActionResponse, its
 * only writable property, as their answer.
 */
using System;

namespace JaldeMex.Installer.Engine.OfflineMedium
{
    public class PendingComponentsConfirmationEventArgs : EventArgs
    {
        public PendingComponentsConfirmationEventArgs(string productLabel)
        {
            ProductLabel = productLabel;
        }

        public string ProductLabel { get; }

        public bool PendingActionResponse { get; set; }
    }

}
