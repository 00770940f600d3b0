/*
 * Event data with a product label and a read-only collection of component labels. Both are fixed
 * at construction, and neither is checked for null.
 */
using System;
using System.Collections.Generic;

namespace JaldeMex.Installer.Engine.Product
{
    public class InstallUpgradeComponentsEventArgs : EventArgs
    {
        public InstallUpgradeComponentsEventArgs(string productLabel, IReadOnlyCollection<string> installableComponentsLabels)
        {
            ProductLabel = productLabel;
            InstallableComponentsLabels = installableComponentsLabels;
        }

        public string ProductLabel { get; }

        public IReadOnlyCollection<string> InstallableComponentsLabels { get; }

        /// <summary>
        /// The only mutable member. A handler may set it, and the code that raised the event can
        /// read it after the event returns.
        /// </summary>
        public bool IsInstallCompleted { set; get; }
    }
}
