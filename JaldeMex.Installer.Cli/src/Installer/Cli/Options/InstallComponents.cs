/*
 * Holds the arguments of the Install-Components verb. The command-line parser picks this class
 * when the first argument matches the verb name, then fills each property from the long option of
 * the same spelling. Only productId and components are required, so parsing fails with a
 * missing-option error if either is absent. Source falls back to its declared default, the ignore
 * switches fall back to false, and strings with no default stay unset. List options arrive as one
 * argument that the parser splits on semicolons.
 */
namespace JaldeMex.Installer.Cli.Options
{
    using System.Collections.Generic;
    using CommandLine;

    /// <summary>
    /// Users type the verb name, not the class name, so renaming the verb breaks existing command
    /// lines while renaming the class does not.
    /// </summary>
    [Verb(name: "Install-Components", HelpText = "Install component/s by name")]
    public class InstallComponents : IInstallableComponents, IProductDetails
    {
        /// <summary>
        /// If --source is omitted, the parser stores the literal text Online; any other value is
        /// stored exactly as given.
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
        /// Version and Build have no default, so they stay unset when omitted. The command line
        /// spells them productVersion and productBuild, so renaming these properties does not
        /// change what users type.
        /// </summary>
        [Option(
            longName: "productVersion",
            HelpText = "Version of the product, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)",
            Required = false)]
        public string Version { get; set; }

        [Option(
            longName: "productBuild",
            HelpText = "Build of the version, list of builds is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 18.11.15.01)",
            Required = false)]
        public string Build { get; set; }

        /// <summary>
        /// A single argument such as en;fr;de;ch is split on the semicolon into four entries.
        /// </summary>
        [Option(
            longName: "languages",
            HelpText = "Languages which should be installed, by default all available languages are installed (example: en;fr;de;ch)",
            Required = false,
            Separator = ';')]
        public IEnumerable<string> Languages { get; set; }

        [Option(
            longName: "components",
            HelpText = "Names of components to install (example: LogicBuilder_1.0.0.0_12.4.5.8;Core_1.2.3.1_1.2.8.7;Vijeo_1.0.0.0_98.1.5.3)",
            Required = true,
            Separator = ';')]
        public IEnumerable<string> Components { get; set; }

        /// <summary>
        /// Like ignorePendingActions below, this is a switch: naming it sets true, and leaving it
        /// out keeps the declared false.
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
        /// The long name installationPathHelp differs from the property name; scripts use the long
        /// name.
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

        [Option(
            longName: "offlineHelpLanguages",
            HelpText =
                "Installs help files in specified language to be able to use help offline. Attention: time and disk space consuming! Only recommended if no internet connection available. (example: en;fr;de;ch)",
            Required = false,
            Separator = ';')]
        public IEnumerable<string> OfflineHelpLanguages { get; set; }
    }
}
