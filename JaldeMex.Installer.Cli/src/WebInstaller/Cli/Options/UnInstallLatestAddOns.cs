/*
 * Option set for the UnInstall-LatestAddOns verb, which takes add-on names rather than labels. It
 * still shares IUnInstallAddOns with the UnInstall-AddOns verb.
 */
using System.Collections.Generic;
using CommandLine;

namespace JaldeMex.WebInstaller.Cli.Options
{
    [Verb("UnInstall-LatestAddOns", HelpText = "Uninstall AddOns by names")]
    public class UnInstallLatestAddOns : IUnInstallAddOns
    {
        [Option("productId", Required = true,
            HelpText =
                "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")]
        public string ProductId { get; set; }

        [Option("productVersion", Required = true,
            HelpText =
                "Version of the product, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)")]
        public string Version { get; set; }

        /// <summary>
        /// Bare names separated by semicolons; the example "LogicBuilder;Vijeo" parses into two
        /// entries.
        /// </summary>
        [Option("addOns", Required = true, Separator = ';',
            HelpText = "AddOns to uninstall (example: LogicBuilder;Vijeo)")]
        public IEnumerable<string> AddOns { get; set; }
    }
}
