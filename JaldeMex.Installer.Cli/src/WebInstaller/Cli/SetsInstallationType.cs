/*
 * Chooses whether a sets operation installs or uninstalls the named sets.
 */
namespace JaldeMex.WebInstaller.Cli
{
    public enum SetsInstallationType
    {
        Install,
        Uninstall
    }
}
