/*
 * Product details plus the language and component lists for component installation verbs.
 */
using System.Collections.Generic;

namespace JaldeMex.WebInstaller.Cli.Options
{
    internal interface IInstallableComponents : IProductDetails
    {
        IEnumerable<string> Languages { get; set; }
        IEnumerable<string> Components { get; set; }
    }
}
