/*
 * Option set for the UnInstall-LatestComponents verb, which removes components by name. Like
 * UnInstall-Components, it implements IUnInstallComponents, so both verbs reach the handler
 * through the same interface.
 */
using System.Collections.Generic;
using CommandLine;

namespace JaldeMex.WebInstaller.Cli.Options
{
    [Verb("UnInstall-LatestComponents", HelpText = "Uninstall component/s by name")]
    public class UnInstallLatestComponents : IUnInstallComponents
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
        /// All three options are required, and the semicolon separator turns
        /// "LogicBuilder;Core;Vijeo" into three entries.
        /// </summary>
        [Option("components", Required = true, Separator = ';',
            HelpText = "Components to install (example: LogicBuilder;Core;Vijeo)")]
        public IEnumerable<string> Components { get; set; }
    }
}
