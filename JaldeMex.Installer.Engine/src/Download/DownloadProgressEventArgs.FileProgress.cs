using System;

namespace JaldeMex.Installer.Engine.Download
{
    /// <summary>
    /// Download progress event arguments.
    /// </summary>
    public partial class DownloadProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor that takes the initialisation parameters.
        /// </summary>
        /// <param name="progressValue">Progress value.</param>
        /// <param name="fileSize">File size.</param>
        /// <param name="downloadStatus">Download status.</param>
        public DownloadProgressEventArgs(long progressValue, long fileSize, DownloadStatus downloadStatus)
        {
            // Both values are longs, so files over 2 GB are reported correctly.
            ProgressValue = progressValue;
            FileSize = fileSize;
            DownloadStatus = downloadStatus;
        }

        /// <summary>
        /// Gets download progress value.
        /// </summary>
        public long ProgressValue { get; }

        /// <summary>
        /// Gets download file size.
        /// </summary>
        public long FileSize { get; }

        /// <summary>
        /// Gets download status.
        /// </summary>
        public DownloadStatus DownloadStatus { get; }
    }
}
