namespace JaldeMex.Installer.Utilities
{
    /// <summary>
    /// Explicit numbers keep integer casts stable across reordering.
    /// </summary>
    public enum InstallationType
    {
        CompleteInstallation = 0,
        CustomInstallation = 1,
        CreateOfflineMedium = 2,
        AddOnInstallOrUpdate = 3
    }
}
