/*
 * Product details plus the list of add-ons an install verb targets.
 */
using System.Collections.Generic;

namespace JaldeMex.WebInstaller.Cli.Options
{
    public interface IInstallAddOns : IProductDetails
    {
        IEnumerable<string> AddOns { get; set; }
    }
}
