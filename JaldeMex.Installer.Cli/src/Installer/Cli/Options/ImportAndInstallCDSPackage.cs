namespace JaldeMex.Installer.Cli.Options
{
    using CommandLine;

    /// <summary>
    /// Import and install coeSys package option
    /// </summary>
    [Verb("ImportAndInstall-CDSPackage", HelpText = "Imports and installs CoDeSys Package")]
    public class ImportAndInstallCDSPackage
    {
        /// <summary>
        /// Gets or sets the CDS package path.
        /// </summary>
        /// <value>
        /// The CDS package path.
        /// </value>
        [Option("cdsPackagePath", Required = true, HelpText = "Path to the locally stored CoDeSys package which should be installed (example: C:\\ExampleFolder\\CODESYS Profiler 1.2.0.0.package)")]
        public string CDSPackagePath { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        [Option("productId", Required = true, HelpText = "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")]
        public string ProductId { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        [Option("productVersion", Required = false, HelpText = "Version of the product, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)")]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the languages.
        /// </summary>
        /// <value>
        /// The languages.
        /// </value>
        [Option("languages", Required = false, Separator = ';', HelpText = "Languages which should be installed, by default all available languages are installed (example: en;fr;de;ch)")]
        public System.Collections.Generic.IEnumerable<string> Languages { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [ignore wrong checksum or signatures].
        /// </summary>
        /// <value>
        /// <c>true</c> if [ignore wrong checksum or signatures]; otherwise, <c>false</c>.
        /// </value>
        [Option("ignoreWrongChecksumOrSignatures", Required = false, Default = false, HelpText = "Ignore wrong checksum or signature issue of components and continue installation. Using this option could be a security issue and is only recommended if installation package was received from trusted source.")]
        public bool IgnoreWrongChecksumOrSignatures { get; set; }
    }
}
