/*
 * Holds the arguments of the CreateOfflineMedium verb. Only productId is required. Version and
 * build may be omitted and then stay unset, and a hidden source option falls back to Online. The
 * includeHelpFiles switch stays false unless named.
 */
namespace JaldeMex.Installer.Cli.Options
{
    using CommandLine;

    [Verb(name: "CreateOfflineMedium", HelpText = "Create an offline medium")]
    public class OfflineMediumCreator : IProductDetails
    {
        /// <summary>
        /// The default folder appears only in the help text; the parser's declared default is null,
        /// so the property stays null when the option is omitted.
        /// </summary>
        [Option(longName: "destinationPath", Required = false, Default = null, HelpText = "(Default: C:\\Users\\User\\Downloads\\OfflineMedium) Change preselected destination folder")]
        public string DestinationPath { get; set; }

        /// <summary>
        /// Hidden keeps --source off the help screen, yet the parser still accepts it and stores
        /// Online when it is absent.
        /// </summary>
        [Option(longName: "source", Required = false, Default = "Online", HelpText = "Only Online", Hidden = true)]
        public string Source { get; set; }

        [Option(longName: "productId", Required = true, HelpText = "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")]
        public string ProductId { get; set; }

        /// <summary>
        /// Optional; when omitted, the property stays unset, and productBuild below behaves the
        /// same way.
        /// </summary>
        [Option(
            longName: "productVersion",
            HelpText = "Version of the product, by default the latest version is used, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)",
            Required = false)]
        public string Version { get; set; }

        [Option(
            longName: "productBuild",
            HelpText = "Build of the version, by default the latest build is used, list of builds is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 18.11.15.01)",
            Required = false)]
        public string Build { get; set; }

        /// <summary>
        /// A switch defaulting to false; naming --includeHelpFiles sets it true.
        /// </summary>
        [Option(
            longName: "includeHelpFiles",
            HelpText = "Downloads help files to be able to use help offline. Attention: time and disk space consuming! Only recommended if no internet connection available.",
            Required = false,
            Default = false)]
        public bool IncludeHelpFiles { get; set; }
    }
}
