/*
 * A verb with no options: supplying the name Get-MEIVersionNumber alone selects this class.
 */
namespace JaldeMex.Installer.Cli.Options
{
    using CommandLine;

    [Verb(name: "Get-MEIVersionNumber", HelpText = "Get installed Machine Expert Installer version")]
    public class MeiVersion
    {
    }
}
