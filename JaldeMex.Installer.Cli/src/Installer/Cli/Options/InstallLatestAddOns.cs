/*
 * Holds the arguments of the Install-LatestAddOns verb. Unlike Install-LatestComponents,
 * productVersion is required here alongside productId and addOns, so a command missing any of the
 * three fails to parse. productBuild may be left out and then stays unset. The add-on list is
 * split on semicolons, and its help example gives bare names with no version or build parts.
 */
namespace JaldeMex.Installer.Cli.Options
{
    using System.Collections.Generic;
    using CommandLine;

    [Verb(name: "Install-LatestAddOns", HelpText = "Install latest AddOns by names")]
    public class InstallLatestAddOns : IInstallAddOns, IProductDetails
    {
        [Option(longName: "productId", Required = true, HelpText = "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList")]
        public string ProductId { get; set; }

        /// <summary>
        /// Required, so the version cannot be left for later resolution the way the optional
        /// productVersion of other install verbs can.
        /// </summary>
        [Option(longName: "productVersion", Required = true, HelpText = "Version of the product, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)")]
        public string Version { get; set; }

        [Option(
            longName: "productBuild",
            HelpText = "Build of the version, list of builds is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 18.11.15.01)",
            Required = false)]
        public string Build { get; set; }

        /// <summary>
        /// Source is the only option here with a string default, the text Online, so it is never
        /// unset after parsing.
        /// </summary>
        [Option(
            longName: "source",
            Default = "Online",
            HelpText = "Change preselected installation source (example 1 USB: E:\\ProductList.sepl example 2: C:\\ExampleFolder\\ProductList.sepl)",
            Required = false)]
        public string Source { get; set; }

        /// <summary>
        /// Required; an argument such as a;b yields two entries.
        /// </summary>
        [Option(
            longName: "addOns",
            HelpText = "AddOns to install (example: LogicBuilder;Vijeo)",
            Required = true,
            Separator = ';')]
        public IEnumerable<string> AddOns { get; set; }

        /// <summary>
        /// Both ignore switches default to false and turn true only when named on the command line.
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
    }
}
