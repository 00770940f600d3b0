/*
 * Option set for the Update-Product verb, implementing IProductDetails. Only productId is
 * required, while source, version and build are optional.
 */
using CommandLine;

namespace JaldeMex.WebInstaller.Cli.Options
{
    [Verb("Update-Product", HelpText = "Update to newer build of specified product")]
    public class UpdateProduct : IProductDetails
    {
        // Override mandatory source option
        [Option("source", Default = "Online", Required = false,
            HelpText =
                "Change preselected installation source (example 1 USB: E:\\ProductList.sepl example 2: C:\\ExampleFolder\\ProductList.sepl)")]
        public string Source { get; set; }

        [Option("productId", Required = true,
            HelpText =
                "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")]
        public string ProductId { get; set; }

        /// <summary>
        /// No Default is set here or on productBuild, so an omitted version or build leaves the
        /// property null. The help text states that the latest is then used.
        /// </summary>
        [Option("productVersion", Required = false,
            HelpText =
                "Version of the product, by default the latest version is used, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)")]
        public string Version { get; set; }

        [Option("productBuild", Required = false,
            HelpText =
                "Build of the version, by default the latest build is used, list of builds is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 18.11.15.01)")]
        public string Build { get; set; }
    }
}
