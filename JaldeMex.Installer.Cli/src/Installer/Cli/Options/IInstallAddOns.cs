/*
 * Command-line options for installing add-ons. They add a required add-on list and two opt-in
 * switches to the source, product, version and build fields inherited from IProductDetails.
 */
using System.Collections.Generic;
using CommandLine;
using JaldeMex.Installer.Utilities.Constants;

namespace JaldeMex.Installer.Cli.Options
{
    public interface IInstallAddOns : IProductDetails
    {
        /// <summary>
        /// Through CommandLineParser, every value after -a is collected into this sequence, so one
        /// switch can name several add-ons.
        /// </summary>
        [Option('a', "add-ons", Required = true, HelpText = Resources.installAddOnParameterHelp)]
        IEnumerable<string> AddOns { get; set; }

        [Option("ignore", HelpText = Resources.ignoreParameterHelp)]
        bool IgnoreWrongChecksumOrSignatures { get; set; }

        [Option("ignore-pending-actions", HelpText = Resources.ignorePendingActionsParameterHelp)]
        bool IgnorePendingActions { get; set; }
    }
}
