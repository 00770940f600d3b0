/*
 * Holds the arguments of the loc verb. All three options are required, so parsing fails unless the
 * code, productId and productVersion are all given. The verb name is a short lowercase word,
 * unlike the dashed names of the other verbs.
 */
namespace JaldeMex.Installer.Cli.Options
{
    using CommandLine;

    [Verb(name: "loc", HelpText = "Activate local offer code")]
    public class LocalOfferCode : IUninstallDetails
    {
        /// <summary>
        /// The code is taken as a single string and is never split.
        /// </summary>
        [Option(longName: "code", Required = true, HelpText = "Valid Local Offer Code")]
        public string Code { get; set; }

        [Option(longName: "productId", Required = true, HelpText = "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")]
        public string ProductId { get; set; }

        [Option(longName: "productVersion", Required = true, HelpText = "Version of the product, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)")]
        public string Version { get; set; }
    }
}
