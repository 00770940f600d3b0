namespace JaldeMex.Installer.Utilities
{
    /// <summary>
    /// None is 3, not 0, so default(SourceMode) is BrowseFromLocalOrNetworkFolder.
    /// </summary>
    public enum SourceMode
    {
        BrowseFromLocalOrNetworkFolder = 0,
        Online = 1,
        Drive = 2,
        None = 3
    }
}
