using System;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Installation start event arguments.
    /// </summary>
    public partial class InstallationStartEventArgs : EventArgs
    {
        /// <summary>
        /// InstallationStartEventArgs constructor
        /// </summary>
        /// <param name="manageStatusManually">Determine if status will be managed automatically or manually.</param>
        /// <param name="totalnumberOfItems">Total number of items that will be installed.</param>
        public InstallationStartEventArgs(bool manageStatusManually, int totalnumberOfItems)
        {
            // The total lets listeners show progress against the item count.
            ManageStatusManually = manageStatusManually;
            this.TotalnumberOfItems = totalnumberOfItems;
            this.IsInstallationStarted = manageStatusManually;
            // Listeners can use this count as the total when showing progress across actions.
            this.ActionsCount = totalnumberOfItems;
        }

        /// <summary>
        /// Gets whether component status will be managed externally.
        /// </summary>
        public bool ManageStatusManually { get; }

        /// <summary>
        /// Gets the total number of items that will be installed.
        /// </summary>
        public int TotalnumberOfItems { get; }
    }
}
