using System;

namespace JaldeMex.Installer.Engine.Product
{
    /// <summary>
    ///     Event args for user request for a product upgrade.
    /// </summary>
    public sealed class UpgradeEventArgs : EventArgs
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        public UpgradeEventArgs(bool isUpgradeRequired)
        {
            // The flag is fixed at construction; handlers can read it but not change it.
            IsUpgradeRequired = isUpgradeRequired;
        }

        /// <summary>
        ///     Is upgrade required?
        /// </summary>
        public bool IsUpgradeRequired { get; }
    }
}
