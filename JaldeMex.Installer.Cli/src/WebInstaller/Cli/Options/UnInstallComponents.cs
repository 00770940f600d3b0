/*
 * Option set for the UnInstall-Components verb, which removes components by label. The CommandLine
 * parser fills it, and it reaches the handler as IUnInstallComponents.
 */
using System.Collections.Generic;
using CommandLine;

namespace JaldeMex.WebInstaller.Cli.Options
{
    [Verb("UnInstall-Components", HelpText = "Uninstall component/s by label")]
    public class UnInstallComponents : IUnInstallComponents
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
        /// This option is required and semicolon-separated, so "LogicBuilder;Core" yields two
        /// entries. Omitting it makes parsing fail.
        /// </summary>
        [Option("components", Separator = ';', Required = true,
            HelpText = "Components to uninstall (example: LogicBuilder;Core;Vijeo)")]
        public IEnumerable<string> Components { get; set; }
    }
}
