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
        Download = 3,
        // Other spellings used by the engine's handlers for the same actions.
        Uninstall = UnInstall,
        Extract = Extraction,
        Downloading = Download
    }
}
