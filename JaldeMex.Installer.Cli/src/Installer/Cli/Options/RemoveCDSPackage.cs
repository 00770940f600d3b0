/*
 * Holds the arguments of the Remove-CDSPackage verb. All three options are required: package
 * label, productId and productVersion, so leaving out any one of them makes parsing fail.
 */
namespace JaldeMex.Installer.Cli.Options
{
    using CommandLine;

    [Verb(name: "Remove-CDSPackage", HelpText = "Remove CoDeSys Package from product")]
    public class RemoveCDSPackage
    {
        /// <summary>
        /// Taken as one unsplit string; a label containing spaces, like the help example, must be
        /// quoted on the command line.
        /// </summary>
        [Option(longName: "cdsPackageLabel", Required = true, HelpText = "Label of CDSPackage to uninstall (example: CODESYS Profiler_1.2.0.0), list of CDSPackage labels is available by command Get-AvailableCDSPackages")]
        public string CDSPackageLabel { get; set; }

        [Option(longName: "productId", Required = true, HelpText = "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")]
        public string ProductId { get; set; }

        /// <summary>
        /// Required here, unlike the optional productVersion of most install verbs.
        /// </summary>
        [Option(longName: "productVersion", Required = true, HelpText = "Version of the product, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)")]
        public string Version { get; set; }
    }
}
