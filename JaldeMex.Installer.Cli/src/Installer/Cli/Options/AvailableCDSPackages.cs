namespace JaldeMex.Installer.Cli.Options
{
    using CommandLine;

    /// <summary>
    /// List available CDS Packages for particular product and product version
    /// </summary>
    [Verb("Get-AvailableCDSPackages", HelpText = "List available CDS Packages")]
    public class AvailableCDSPackages
    {
        /// <summary>
        /// Gets or sets the product identifier.
        /// </summary>
        /// <value>
        /// The product identifier.
        /// </value>
        [Option("productId", Required = true, HelpText = "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")]
        public string ProductId { get; set; }

        /// <summary>
        /// Gets or sets the product version.
        /// </summary>
        /// <value>
        /// The product version.
        /// </value>
        [Option("productVersion", Required = true, HelpText = "Version of the product, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)")]
        public string Version { get; set; }
    }
}
