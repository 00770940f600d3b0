/*
 * Immutable event data carrying one flag that says whether a product uninstallation finished; the
 * flag is set once by the constructor.
 */
using System;

namespace JaldeMex.Installer.Engine.Product
{
    public class ProductUninstallationCompletedEventArgs : EventArgs
    {
        public ProductUninstallationCompletedEventArgs(bool isUninstallationCompleted)
        {
            IsUninstallationCompleted = isUninstallationCompleted;
        }

        public bool IsUninstallationCompleted { get; }
    }
}
