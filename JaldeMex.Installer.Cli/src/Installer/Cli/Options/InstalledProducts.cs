/*
 * A verb with no options: matching the name Get-InstalledProductList is all that parsing does.
 */
namespace JaldeMex.Installer.Cli.Options
{
    using CommandLine;

    [Verb(name: "Get-InstalledProductList", HelpText = "List installed products")]
    public class InstalledProducts
    {
    }
}
