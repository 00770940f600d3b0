/*
 * Lists source modes, and Online is the only value defined.
 */
namespace JaldeMex.Installer.Cli.Options
{
    public enum SourceMode
    {
        Online,
    }
}
