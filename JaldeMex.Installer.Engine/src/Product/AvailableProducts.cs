/*
 * Holds product configurations keyed by product label, the dictionary that DiskSpaceService
 * indexes by label. Also defines event data listing shared components whose uninstallation is in
 * question, with a Response that a handler sets as its answer.
 */
using System.Collections.Generic;
using JaldeMex.Installer.Engine.DTOs;

namespace JaldeMex.Installer.Engine.Product
{
    public class AvailableProducts
    {
        public AvailableProducts(Dictionary<string, InstallerProductConfigurationDTO> products)
        {
            this.Products = products;
        }

        public Dictionary<string, InstallerProductConfigurationDTO> Products { get; }
    }

    public sealed class SharedComponentsUninstallationEventArgs : System.EventArgs
    {
        public SharedComponentsUninstallationEventArgs(System.Collections.Generic.IReadOnlyCollection<JaldeMex.Installer.Engine.DTOs.ComponentDTO> sharedComponents)
        {
            SharedComponents = sharedComponents;
        }

        public System.Collections.Generic.IReadOnlyCollection<JaldeMex.Installer.Engine.DTOs.ComponentDTO> SharedComponents { get; }

        /// <summary>
        /// Starts false and stays false unless a handler sets it.
        /// </summary>
        public bool Response { get; set; }
    }
}
