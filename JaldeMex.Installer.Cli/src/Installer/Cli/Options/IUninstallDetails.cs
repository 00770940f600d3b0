/*
 * Base options for uninstall commands, holding a required product id and an optional version.
 * Unlike IProductDetails, it has no source and no build option.
 */
using CommandLine;
using JaldeMex.Installer.Utilities.Constants;

namespace JaldeMex.Installer.Cli.Options
{
    public interface IUninstallDetails
    {
        [Option('p', "product-id", Required = true, HelpText = Resources.productIdParameterHelp)]
        string ProductId { get; set; }

        [Option('v', "version", HelpText = Resources.versionParameterHelp)]
        string Version { get; set; }
    }
}
