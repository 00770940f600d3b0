namespace JaldeMex.Installer.Utilities
{
    /// <summary>
    /// Explicit numbers keep each value fixed even if members are reordered.
    /// </summary>
    public enum InstallationStatus
    {
        Installed = 0,
        PartiallyInstalled = 1,
        NotInstalled = 2,
        // The product status check names the same states by what is left to install.
        Available = NotInstalled,
        AlreadyInstalled = PartiallyInstalled,
        UpToDate = Installed
    }
}
