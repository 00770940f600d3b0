/*
 * Holds the arguments of the Update-Product verb. Only productId is required. Version and build
 * stay unset when omitted, and their help text says the latest ones are then used. Source falls
 * back to the text Online, and both ignore switches fall back to false. There are no language or
 * path options, so an update command cannot set them.
 */
namespace JaldeMex.Installer.Cli.Options
{
    using CommandLine;

    [Verb(name: "Update-Product", HelpText = "Update to newer build of specified product")]
    public class UpdateProduct : IProductDetails
    {
        /// <summary>
        /// When omitted, the parser stores the literal text Online rather than leaving the property
        /// unset.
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
        /// Optional and without a default, so the property stays unset when the option is left out.
        /// </summary>
        [Option(
            longName: "productVersion",
            HelpText = "Version of the product, by default the latest version is used, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)",
            Required = false)]
        public string Version { get; set; }

        /// <summary>
        /// Like productVersion above, this stays unset when omitted.
        /// </summary>
        [Option(
            longName: "productBuild",
            HelpText = "Build of the version, by default the latest build is used, list of builds is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 18.11.15.01)",
            Required = false)]
        public string Build { get; set; }

        /// <summary>
        /// A switch defaulting to false; naming it on the command line sets it true.
        /// </summary>
        [Option(
            longName: "ignoreWrongChecksumOrSignatures",
            HelpText =
                "Ignore wrong checksum or signature issue of components and continue installation. Using this option could be a security issue and is only recommended if installation package was received from trusted source.",
            Required = false,
            Default = false)]
        public bool IgnoreWrongChecksumOrSignatures { get; set; }

        /// <summary>
        /// Defaults to false, like the checksum switch above.
        /// </summary>
        [Option(
            longName: "ignorePendingActions",
            HelpText = "Ignore and delete Pending Actions of former executions.",
            Required = false,
            Default = false)]
        public bool IgnorePendingActions { get; set; }
    }
}
