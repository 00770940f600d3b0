namespace JaldeMex.Installer.Engine.Download
{
    /// <summary>
    /// Download status.
    /// </summary>
    public enum DownloadStatus
    {
        /// <summary>
        /// Download is paused.
        /// </summary>
        Paused,
        /// <summary>
        /// Download is running.
        /// </summary>
        Downloading,
        /// <summary>
        /// Download is finished.
        /// </summary>
        Downloaded
    }
}
