namespace JaldeMex.Installer.Cli.Options
{
    using CommandLine;

    /// <summary>
    /// List of available products
    /// </summary>
    [Verb("Get-AvailableProducts", HelpText = "List available products")]
    public class AvailableProducts
    {
        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        [Option("source", Default = "Online", Required = false, HelpText = "Change preselected installation source (example 1 USB: E:\\ProductList.sepl example 2: C:\\ExampleFolder\\ProductList.sepl)")]
        public string Source { get; set; }
    }
}
