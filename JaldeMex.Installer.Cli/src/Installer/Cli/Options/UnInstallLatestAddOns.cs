/*
 * Holds the arguments of the UnInstall-LatestAddOns verb. The add-on list takes bare names, unlike
 * the underscore-joined labels of UnInstall-AddOns. productId, productVersion and addOns are
 * required, and ignorePendingActions defaults to false.
 */
namespace JaldeMex.Installer.Cli.Options
{
    using System.Collections.Generic;
    using CommandLine;

    [Verb(name: "UnInstall-LatestAddOns", HelpText = "Uninstall AddOns by names")]
    public class UnInstallLatestAddOns : IUnInstallAddOns, IUninstallDetails
    {
        [Option(longName: "productId", Required = true, HelpText = "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")]
        public string ProductId { get; set; }

        /// <summary>
        /// Required, so parsing fails without a version even though the add-ons are given only by
        /// name.
        /// </summary>
        [Option(longName: "productVersion", Required = true, HelpText = "Version of the product, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)")]
        public string Version { get; set; }

        /// <summary>
        /// Split on semicolons; the example yields two entries.
        /// </summary>
        [Option(
            longName: "addOns",
            HelpText = "AddOns to uninstall (example: LogicBuilder;Vijeo)",
            Required = true,
            Separator = ';')]
        public IEnumerable<string> AddOns { get; set; }

        /// <summary>
        /// Stays false unless the switch is named.
        /// </summary>
        [Option(
            longName: "ignorePendingActions",
            HelpText = "Ignore and delete Pending Actions of former executions.",
            Required = false,
            Default = false)]
        public bool IgnorePendingActions { get; set; }
    }
}
