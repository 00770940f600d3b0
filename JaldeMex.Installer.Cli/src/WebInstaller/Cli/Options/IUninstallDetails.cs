/*
 * Product id and version identifying the installed product that uninstall verbs target.
 */
namespace JaldeMex.WebInstaller.Cli.Options
{
    public interface IUninstallDetails
    {
        string ProductId { get; set; }
        string Version { get; set; }
    }
}
