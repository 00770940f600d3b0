/*
 * Holds the arguments of the UnInstall-Components verb. productId, productVersion and the
 * semicolon-separated components list are required, so any missing one fails parsing.
 * ignorePendingActions is an optional switch defaulting to false.
 */
namespace JaldeMex.Installer.Cli.Options
{
    using System.Collections.Generic;
    using CommandLine;

    [Verb(name: "UnInstall-Components", HelpText = "Uninstall component/s by label")]
    public class UnInstallComponents : IUnInstallComponents, IUninstallDetails
    {
        [Option(longName: "productId", Required = true, HelpText = "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")]
        public string ProductId { get; set; }

        [Option(longName: "productVersion", Required = true, HelpText = "Version of the product, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)")]
        public string Version { get; set; }

        /// <summary>
        /// Required; an argument such as a;b;c becomes three entries, and text between semicolons
        /// is kept whole.
        /// </summary>
        [Option(longName: "components", HelpText = "Components to uninstall (example: LogicBuilder;Core;Vijeo)", Required = true, Separator = ';')]
        public IEnumerable<string> Components { get; set; }

        /// <summary>
        /// Naming the switch sets it true; otherwise it keeps the declared false.
        /// </summary>
        [Option(longName: "ignorePendingActions", HelpText = "Ignore and delete Pending Actions of former executions.", Required = false, Default = false)]
        public bool IgnorePendingActions { get; set; }
    }
}
