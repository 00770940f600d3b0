/*
 * Uninstall details plus the add-ons an uninstall verb should remove.
 */
using System.Collections.Generic;

namespace JaldeMex.WebInstaller.Cli.Options
{
    public interface IUnInstallAddOns : IUninstallDetails
    {
        IEnumerable<string> AddOns { get; set; }
    }
}
