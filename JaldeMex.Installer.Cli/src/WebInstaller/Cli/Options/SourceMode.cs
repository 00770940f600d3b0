/*
 * Lists installation source modes; Online is its single member.
 */
namespace JaldeMex.WebInstaller.Cli.Options
{
    public enum SourceMode
    {
        Online
    }
}
