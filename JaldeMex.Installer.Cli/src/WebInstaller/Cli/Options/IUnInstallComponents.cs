/*
 * Uninstall details plus the components an uninstall verb should remove.
 */
using System.Collections.Generic;

namespace JaldeMex.WebInstaller.Cli.Options
{
    internal interface IUnInstallComponents : IUninstallDetails
    {
        IEnumerable<string> Components { get; set; }
    }
}
