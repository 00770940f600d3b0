/*
 * Holds the arguments of the UnInstall-CDSPackage verb. Like Remove-CDSPackage, it requires a
 * package label, productId and productVersion, so leaving out any of them fails parsing. It also
 * accepts a hidden, optional languages list.
 */
namespace JaldeMex.Installer.Cli.Options
{
    using System.Collections.Generic;
    using CommandLine;

    [Verb(name: "UnInstall-CDSPackage", HelpText = "Uninstalls CoDeSys Package")]
    public class UnInstallCDSPackage
    {
        /// <summary>
        /// A single unsplit string; quote it if the label contains spaces.
        /// </summary>
        [Option(longName: "cdsPackageLabel", Required = true, HelpText = "Label of the CDS Package, list of CDSPackages labels is available by command Get-AvailableCDSPackages")]
        public string CDSPackageLabel { get; set; }

        [Option(longName: "productId", Required = true, HelpText = "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")]
        public string ProductId { get; set; }

        /// <summary>
        /// Required, so there is no fallback to a latest version.
        /// </summary>
        [Option(longName: "productVersion", Required = true, HelpText = "Version of the product, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)")]
        public string Version { get; set; }

        /// <summary>
        /// Hidden keeps --languages off the help screen, yet the parser still accepts it and splits
        /// a value such as en;fr into two entries.
        /// </summary>
        [Option(
            longName: "languages",
            HelpText = "Languages which should be installed, by default all available languages are installed (example: en;fr;de;ch)",
            Required = false,
            Hidden = true,
            Separator = ';')]
        public IEnumerable<string> Languages { get; set; }
    }
}
