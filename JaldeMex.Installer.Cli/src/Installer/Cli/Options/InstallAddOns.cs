namespace JaldeMex.Installer.Cli.Options
{
    using CommandLine;

    /// <summary>
    /// InstallAddOns option
    /// </summary>
    /// <seealso cref="JaldeMex.Installer.Cli.Options.IInstallAddOns" />
    [Verb("Install-AddOns", HelpText = "Install AddOns by label")]
    public class InstallAddOns : IInstallAddOns, IProductDetails
    {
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
        [Option("productVersion", Required = true, HelpText = "Version of the product, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)")]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the build.
        /// </summary>
        /// <value>
        /// The build.
        /// </value>
        [Option("productBuild", Required = false, HelpText = "Build of the version, by default the latest build is used, list of builds is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 18.11.15.01)")]
        public string Build { get; set; }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        [Option("source", Default = "Online", Required = false, HelpText = "Change preselected installation source (example 1 USB: E:\\ProductList.sepl example 2: C:\\ExampleFolder\\ProductList.sepl)")]
        public string Source { get; set; }

        /// <summary>
        /// Gets or sets the add ons.
        /// </summary>
        /// <value>
        /// The add ons.
        /// </value>
        [Option("addOns", Required = true, Separator = ';', HelpText = "AddOns to install (example: LogicBuilder_1.0.0.0_12.4.5.8;Core_1.2.3.1_1.2.8.7;Vijeo_1.0.0.0_98.1.5.3)")]
        public System.Collections.Generic.IEnumerable<string> AddOns { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [ignore wrong checksum or signatures].
        /// </summary>
        /// <value>
        /// <c>true</c> if [ignore wrong checksum or signatures]; otherwise, <c>false</c>.
        /// </value>
        [Option("ignoreWrongChecksumOrSignatures", Required = false, Default = false, HelpText = "Ignore wrong checksum or signature issue of components and continue installation. Using this option could be a security issue and is only recommended if installation package was received from trusted source.")]
        public bool IgnoreWrongChecksumOrSignatures { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [ignore pending actions].
        /// </summary>
        /// <value>
        /// <c>true</c> if [ignore pending actions]; otherwise, <c>false</c>.
        /// </value>
        [Option("ignorePendingActions", Required = false, Default = false, HelpText = "Ignore and delete Pending Actions of former executions.")]
        public bool IgnorePendingActions { get; set; }
    }
}
