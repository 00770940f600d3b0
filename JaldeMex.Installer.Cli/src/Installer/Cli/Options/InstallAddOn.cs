namespace JaldeMex.Installer.Cli.Options
{
    using CommandLine;

    /// <summary>
    /// Install addon locally
    /// </summary>
    [Verb("Install-AddOn", HelpText = "Install AddOn from local folder")]
    public class InstallAddOn : IUninstallDetails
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
        /// Gets or sets the component path.
        /// </summary>
        /// <value>
        /// The component path.
        /// </value>
        [Option("componentPath", Required = true, HelpText = "Path to the AddOn which should be installed (example: C:\\ExampleFolder\\ExampleAddOn.valvilia)")]
        public string ComponentPath { get; set; }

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
