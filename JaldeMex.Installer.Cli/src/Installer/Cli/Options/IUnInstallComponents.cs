/*
 * Command-line options for uninstalling components. They add a required component list and the
 * pending-actions switch to IUninstallDetails. This interface is internal, whereas
 * IUnInstallAddOns is public.
 */
using System.Collections.Generic;
using CommandLine;
using JaldeMex.Installer.Utilities.Constants;

namespace JaldeMex.Installer.Cli.Options
{
    internal interface IUnInstallComponents : IUninstallDetails
    {
        [Option('c', "components", Required = true, HelpText = Resources.uninstallComponentVerbParameterHelp)]
        IEnumerable<string> Components { get; set; }

        [Option("ignore-pending-actions", HelpText = Resources.ignorePendingActionsParameterHelp)]
        bool IgnorePendingActions { get; set; }
    }
}
