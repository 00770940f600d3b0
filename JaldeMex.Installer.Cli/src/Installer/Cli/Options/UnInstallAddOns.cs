/*
 * Holds the arguments of the UnInstall-AddOns verb. productId, productVersion and addOns are all
 * required, while ignorePendingActions is an optional switch that defaults to false.
 */
namespace JaldeMex.Installer.Cli.Options
{
    using System.Collections.Generic;
    using CommandLine;

    [Verb(name: "UnInstall-AddOns", HelpText = "Uninstall AddOns by label")]
    public class UnInstallAddOns : IUnInstallAddOns, IUninstallDetails
    {
        [Option(longName: "productId", Required = true, HelpText = "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")]
        public string ProductId { get; set; }

        [Option(longName: "productVersion", Required = true, HelpText = "Version of the product, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)")]
        public string Version { get; set; }

        /// <summary>
        /// Entries take the labelled form of the help example, with name, version and build joined
        /// by underscores, whereas UnInstall-LatestAddOns takes bare names. In both verbs, the
        /// parser keeps each semicolon-delimited entry whole.
        /// </summary>
        [Option(
            longName: "addOns",
            HelpText = "AddOns to uninstall (example: LogicBuilder_5.0.0.0_12.4.5.8;Core_5.2.3.1_1.2.8.7;Vijeo_5.0.0.0_98.1.5.3)",
            Required = true,
            Separator = ';')]
        public IEnumerable<string> AddOns { get; set; }

        /// <summary>
        /// Naming the switch sets it true; leaving it out keeps false.
        /// </summary>
        [Option(
            longName: "ignorePendingActions",
            HelpText = "Ignore and delete Pending Actions of former executions.",
            Required = false,
            Default = false)]
        public bool IgnorePendingActions { get; set; }
    }
}
