/*
 * Event data for uninstalling a product: the label and the component list are fixed at
 * construction, with the list held by reference, not copied.
 */
using JaldeMex.Installer.Data.Structures;
using System;
using System.Collections.Generic;

namespace JaldeMex.Installer.Engine.Product
{
    public sealed class UninstallProductEventArgs : EventArgs
    {
        public UninstallProductEventArgs(string productLabel, List<ComponentInfo> uninstallProducts)
        {
            ProductLabel = productLabel;
            UninstallProducts = uninstallProducts;
        }

        public string ProductLabel { get; }
        public List<ComponentInfo> UninstallProducts { get; }
        /// <summary>
        /// Writable so the handler can report afterwards whether the uninstall of these components
        /// completed.
        /// </summary>
        public bool IsUninstallCompleted { get; set; }
    }
}
