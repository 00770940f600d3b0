/*
 * Event data holding one string label, set once in the constructor and read-only afterwards.
 */
using System;

namespace JaldeMex.Installer.Engine.Product
{
    public class UpgradeProcessStartedEventArgs : EventArgs
    {
        public UpgradeProcessStartedEventArgs(string newProductLabel)
        {
            NewProductLabel = newProductLabel;
        }

        public string NewProductLabel { get; }
    }
}
