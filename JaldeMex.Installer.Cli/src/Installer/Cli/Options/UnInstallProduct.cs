/*
 * Holds the arguments of the UnInstall-Product verb. productId and productVersion are required.
 * Two optional switches, removeSharedComponents and ignorePendingActions, both default to false,
 * so shared components are kept unless the first switch is named.
 */
namespace JaldeMex.Installer.Cli.Options
{
    using CommandLine;

    [Verb(name: "UnInstall-Product", HelpText = "Uninstall full Product with or without Shared Components")]
    public class UnInstallProduct : IUninstallDetails
    {
        [Option(longName: "productId", Required = true, HelpText = "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")]
        public string ProductId { get; set; }

        [Option(longName: "productVersion", Required = true, HelpText = "Version of the product, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)")]
        public string Version { get; set; }

        /// <summary>
        /// False unless the switch is named, so a plain uninstall command leaves shared components
        /// in place.
        /// </summary>
        [Option(longName: "removeSharedComponents", HelpText = "Option to remove Shared Components like ControllerAssistant, Vijeo", Required = false, Default = false)]
        public bool RemoveSharedComponents { get; set; }

        /// <summary>
        /// Defaults to false; naming the switch sets it true.
        /// </summary>
        [Option(longName: "ignorePendingActions", HelpText = "Ignore and delete Pending Actions of former executions.", Required = false, Default = false)]
        public bool IgnorePendingActions { get; set; }
    }
}
