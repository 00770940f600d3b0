namespace JaldeMex.Installer.Engine
{
    /// <summary>
    /// Disc space type.
    /// </summary>
    public enum DiscSpaceType
    {
        /// <summary>
        /// Installation destination directory type.
        /// </summary>
        InstallDir,
        /// <summary>
        /// Compressed help files destination directory type.
        /// </summary>
        OnlineHelpDir,
        /// <summary>
        /// Additional components installation destination directory type.
        /// </summary>
        AdditionalComponentsDrive,
        /// <summary>
        /// Downloaded installer temporary directory type.
        /// </summary>
        TempDownloadAndExtractionCache
    }
}
