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
        None = 3,
        // Kinds of local repository the engine's XmlManager.GetSourceMode tells apart.
        Local = 4,
        Network = 5,
        File = 6,
        // The desktop installer's names for the sources it offers: Cloud for the drives the engine lists, WebDeploymentServer
        // and NotSet for the download server; Custom and Internet are shown or matched by name, so they have values of their own.
        Offline = BrowseFromLocalOrNetworkFolder,
        Custom = 7,
        SOURCE_MODE_ONLINE = Online,
        Internet = 8,
        Cloud = Drive,
        WebDeploymentServer = Online,
        NotSet = Online
    }
}
