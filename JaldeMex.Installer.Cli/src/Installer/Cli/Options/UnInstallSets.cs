/*
 * Holds the arguments of the UnInstall-Sets verb. productId, productVersion and a
 * semicolon-separated list of set names are required, so a missing one fails parsing.
 * ignorePendingActions is an optional switch defaulting to false.
 */
namespace JaldeMex.Installer.Cli.Options
{
    using System.Collections.Generic;
    using CommandLine;

    [Verb(name: "UnInstall-Sets", HelpText = "Uninstall set/s")]
    public class UnInstallSets : IUninstallDetails
    {
        [Option(longName: "productId", Required = true, HelpText = "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")]
        public string ProductId { get; set; }

        [Option(longName: "productVersion", Required = true, HelpText = "Version of the product, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)")]
        public string Version { get; set; }

        /// <summary>
        /// Set names contain spaces, so the list is quoted as one shell argument; the parser splits
        /// only at semicolons, so each name keeps its inner spaces.
        /// </summary>
        [Option(longName: "sets", HelpText = "Sets to uninstall (example: \"Great Machine components;Program Machine Safety;Advanced Engineering tools\"", Required = true, Separator = ';')]
        public IEnumerable<string> Sets { get; set; }

        /// <summary>
        /// Stays false unless the switch is named.
        /// </summary>
        [Option(longName: "ignorePendingActions", HelpText = "Ignore and delete Pending Actions of former executions.", Required = false, Default = false)]
        public bool IgnorePendingActions { get; set; }
    }
}
