/*
 * Four installer operations; an unset value reads as Install.
 */
namespace JaldeMex.Utilities
{
    public enum InstallerAction
    {
        Install,
        UnInstall,
        Extraction,
        Download
    }
}
