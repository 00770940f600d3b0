/*
 * Command-line options for uninstalling add-ons. They add a required add-on list and the
 * pending-actions switch to IUninstallDetails. Unlike install, there is no source option and no
 * checksum-ignore switch.
 */
using System.Collections.Generic;
using CommandLine;
using JaldeMex.Installer.Utilities.Constants;

namespace JaldeMex.Installer.Cli.Options
{
    public interface IUnInstallAddOns : IUninstallDetails
    {
        [Option('a', "add-ons", Required = true, HelpText = Resources.uninstallAddOnsVerbParameterHelp)]
        IEnumerable<string> AddOns { get; set; }

        [Option("ignore-pending-actions", HelpText = Resources.ignorePendingActionsParameterHelp)]
        bool IgnorePendingActions { get; set; }
    }
}
