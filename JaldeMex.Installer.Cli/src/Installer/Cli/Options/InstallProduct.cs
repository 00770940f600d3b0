/*
 * Holds the arguments of the Install-Product verb. It has no component or set list, so only
 * productId is required. Version and build may be omitted and then stay unset, while source falls
 * back to Online and the ignore switches fall back to false. Languages and offline-help languages
 * are given as semicolon-separated lists.
 */
namespace JaldeMex.Installer.Cli.Options
{
    using System.Collections.Generic;
    using CommandLine;

    [Verb(name: "Install-Product", HelpText = "Install Full product")]
    public class InstallProduct : IProductDetails
    {
        /// <summary>
        /// Source is the only string option here with a default: when it is omitted, the parser
        /// stores the text Online.
        /// </summary>
        [Option(
            longName: "source",
            Default = "Online",
            HelpText = "Change preselected installation source (example 1 USB: E:\\ProductList.sepl example 2: C:\\ExampleFolder\\ProductList.sepl)",
            Required = false)]
        public string Source { get; set; }

        [Option(longName: "productId", Required = true, HelpText = "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")]
        public string ProductId { get; set; }

        /// <summary>
        /// Optional and without a default, so the property is unset when the option is omitted.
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
        /// Split on semicolons, so en;fr yields two entries.
        /// </summary>
        [Option(
            longName: "languages",
            HelpText = "Languages which should be installed, by default all available languages are installed (example: en;fr;de;ch)",
            Required = false,
            Separator = ';')]
        public IEnumerable<string> Languages { get; set; }

        /// <summary>
        /// Switches: naming one sets it true, and leaving it out keeps the declared false.
        /// </summary>
        [Option(
            longName: "ignoreWrongChecksumOrSignatures",
            HelpText =
                "Ignore wrong checksum or signature issue of components and continue installation. Using this option could be a security issue and is only recommended if installation package was received from trusted source.",
            Required = false,
            Default = false)]
        public bool IgnoreWrongChecksumOrSignatures { get; set; }

        [Option(
            longName: "ignorePendingActions",
            HelpText = "Ignore and delete Pending Actions of former executions.",
            Required = false,
            Default = false)]
        public bool IgnorePendingActions { get; set; }

        [Option(
            longName: "installationPathApplication",
            HelpText = "Set the applications installation path (example: \"C:\\NewApplicationPath\") ",
            Required = false)]
        public string InstallationPathApplication { get; set; }

        /// <summary>
        /// The command-line spelling is installationPathHelp, not the property name below.
        /// </summary>
        [Option(
            longName: "installationPathHelp",
            HelpText = "Set the installation path for help (example: \"C:\\NewHelpFilePath\") ",
            Required = false)]
        public string InstallationPathOlh { get; set; }

        [Option(
            longName: "installationDriveAdditionalComponents",
            HelpText = "Set the installation drive for additional components (example: \"D:\\\") ",
            Required = false)]
        public string InstallationDriveAdditionalComponents { get; set; }

        /// <summary>
        /// A separate list from languages above; each semicolon-delimited entry becomes one string.
        /// </summary>
        [Option(
            longName: "offlineHelpLanguages",
            HelpText =
                "Installs help files in specified language to be able to use help offline. Attention: time and disk space consuming! Only recommended if no internet connection available. (example: en;fr;de;ch)",
            Required = false,
            Separator = ';')]
        public IEnumerable<string> OfflineHelpLanguages { get; set; }
    }
}
