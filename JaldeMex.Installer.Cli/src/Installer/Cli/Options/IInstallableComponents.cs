/*
 * Command-line options for installing components on top of the IProductDetails fields. Languages
 * and components are both required. The optional settings are the two skip switches, install
 * paths, a drive for additional components, and the offline-help languages.
 */
using System.Collections.Generic;
using CommandLine;
using JaldeMex.Installer.Utilities.Constants;

namespace JaldeMex.Installer.Cli.Options
{
    internal interface IInstallableComponents : IProductDetails
    {
        /// <summary>
        /// Languages and Components are both IEnumerable options, so several values can follow one
        /// switch.
        /// </summary>
        [Option('l', "languages", Required = true, HelpText = Resources.installationLanguageHelp)]
        IEnumerable<string> Languages { get; set; }
        
        [Option('c', "components", Required = true, HelpText = Resources.componentsParameterHelp)]
        IEnumerable<string> Components { get; set; }
        
        /// <summary>
        /// Bool options act as switches: they are false unless the flag is given.
        /// </summary>
        [Option("ignore", HelpText = Resources.ignoreParameterHelp)]
        bool IgnoreWrongChecksumOrSignatures { get; set; }

        [Option("ignore-pending-actions", HelpText = Resources.ignorePendingActionsParameterHelp)]
        bool IgnorePendingActions { get; set; }
        
        /// <summary>
        /// Unlike the required lists, these optional string options stay null when omitted, because
        /// no Default is set.
        /// </summary>
        [Option("installpath-application", HelpText = Resources.installationPathMachineExpertApplication)]
        string InstallationPathApplication { get; set; }

        [Option("installpath-olh", HelpText = Resources.installationPathMachineExpertApplication)]
        string InstallationPathOlh { get; set; }
        
        [Option("drive-comp", HelpText = Resources.installationDriveAdditionalComponents)]
        string InstallationDriveAdditionalComponents { get; set; }
        
        [Option("olh-languages", HelpText = Resources.installationLanguageHelp)]
        IEnumerable<string> OfflineHelpLanguages { get; set; }

    }
}
