/*
 * A verb with no options: the name Get-ProductDetailedList alone selects this class.
 */
namespace JaldeMex.Installer.Cli.Options
{
    using CommandLine;

    [Verb(name: "Get-ProductDetailedList", HelpText = "List detailed information about product, components and sets")]
    public class ProductComponentsStatus
    {
    }
}
