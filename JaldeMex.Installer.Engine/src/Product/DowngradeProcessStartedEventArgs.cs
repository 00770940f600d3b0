/*
 * Event data with a single label string, passed to the constructor and read-only after that.
 */
using System;

namespace JaldeMex.Installer.Engine.Product
{
    public class DowngradeProcessStartedEventArgs : EventArgs
    {
        public DowngradeProcessStartedEventArgs(string oldProductLabel)
        {
            OldProductLabel = oldProductLabel;
        }

        public string OldProductLabel { get; }
    }
}
