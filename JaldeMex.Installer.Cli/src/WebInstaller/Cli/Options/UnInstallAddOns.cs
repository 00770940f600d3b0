/*
 * Option set for the UnInstall-AddOns verb, filled by the CommandLine parser and handed on as
 * IUnInstallAddOns. All three options are required, so parsing fails when any is missing.
 */
using System.Collections.Generic;
using CommandLine;

namespace JaldeMex.WebInstaller.Cli.Options
{
    [Verb("UnInstall-AddOns", HelpText = "Uninstall AddOns by label")]
    public class UnInstallAddOns : IUnInstallAddOns
    {
        [Option("productId", Required = true,
            HelpText = "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")]
        public string ProductId { get; set; }

        [Option("productVersion", Required = true,
            HelpText = "Version of the product, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)")]
        public string Version { get; set; }

        /// <summary>
        /// The separator splits one argument into several entries at each semicolon. Unlike
        /// UnInstall-LatestAddOns, the help text asks for full labels rather than bare names.
        /// </summary>
        [Option("addOns", Required = true, Separator = ';',
            HelpText =
                "AddOns to uninstall (example: LogicBuilder_5.0.0.0_12.4.5.8;Core_5.2.3.1_1.2.8.7;Vijeo_5.0.0.0_98.1.5.3)")]
        public IEnumerable<string> AddOns { get; set; }
    }
}
