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
        AddOnInstallOrUpdate = 3,
        // Kinds the engine's product service is prepared for (UpdateServiceBasicRequirements);
        // Offline downloads the components into the offline medium folder.
        Offline = CreateOfflineMedium,
        Local = 4,
        Admin = 5,
        CustomEdition = 6,
        Install = 7,
        Upgrade = 8,
        // The desktop installer's names for its kinds of run.
        NewInstallation = CompleteInstallation,
        FreshInstallation = CompleteInstallation,
        ModifySoftware = CustomInstallation,
        Customize = CustomInstallation,
        OfflineMedium = CreateOfflineMedium,
        AddOnsPatches = AddOnInstallOrUpdate,
        Downgrade = 9,
        RmoMode = 10
    }
}
