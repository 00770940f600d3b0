/*
 * Identifies the product and where it comes from, shared by the install option sets. Source and
 * product id must be given. Version and build are optional and stay null when absent.
 */
using CommandLine;
using JaldeMex.Installer.Utilities.Constants;

namespace JaldeMex.Installer.Cli.Options
{
    public interface IProductDetails
    {
        [Option('s', "source", Required = true, HelpText = Resources.sourceParameterOfflineHelp)]
        string Source { get; set; }

        [Option('p', "product-id", Required = true, HelpText = Resources.productIdParameterHelp)]
        string ProductId { get; set; }

        /// <summary>
        /// Neither version nor build is Required, so callers must handle a missing value.
        /// </summary>
        [Option('v', "version", HelpText = Resources.versionParameterHelp)]
        string Version { get; set; }

        [Option('b', "build", HelpText = Resources.buildParameterHelp)]
        string Build { get; set; }
    }
}
