namespace JaldeMex.Installer.Utilities
{
    /// <summary>
    /// Explicit numbers keep integer casts stable across reordering.
    /// </summary>
    public enum InstallerAction
    {
        Install = 0,
        UnInstall = 1,
        Extraction = 2,
        Download = 3
    }
}
