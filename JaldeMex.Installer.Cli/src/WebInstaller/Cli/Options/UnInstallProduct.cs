/*
 * Option set for the UnInstall-Product verb, which removes a whole product identified by id and
 * version through IUninstallDetails.
 */
using CommandLine;

namespace JaldeMex.WebInstaller.Cli.Options
{
    [Verb("UnInstall-Product", HelpText = "Uninstall full Product with or without Shared Components")]
    public class UnInstallProduct : IUninstallDetails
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
        /// This flag is optional and defaults to false, so the parsed value stays false unless the
        /// switch appears on the command line.
        /// </summary>
        [Option("removeSharedComponents", Required = false, Default = false,
            HelpText = "Option to remove Shared Components like ControllerAssistant, Vijeo")]
        public bool RemoveSharedComponents { get; set; }
    }
}
