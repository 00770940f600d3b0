namespace JaldeMex.Installer.Cli.Options
{
    using CommandLine;

    /// <summary>
    /// List of available versions for a product
    /// </summary>
    [Verb("Get-AvailableVersions", HelpText = "Get available version list")]
    public class AvailableVersions
    {
        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        [Option("source", Default = "Online", Required = false, HelpText = "Change preselected installation source (example 1 USB: E:\\ProductList.sepl example 2: C:\\ExampleFolder\\ProductList.sepl)")]
        public string Source { get; set; }

        /// <summary>
        /// Gets or sets the product identifier.
        /// </summary>
        /// <value>
        /// The product identifier.
        /// </value>
        [Option("productId", Required = true, HelpText = "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")]
        public string ProductId { get; set; }
    }
}
