using System;

namespace JaldeMex.Installer.Engine.Download
{
    /// <summary>
    /// Download file response event arguments.
    /// </summary>
    public partial class DownloadFileResponseEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor that takes the initialisation parameters.
        /// </summary>
        /// <param name="isDownloadCompleted">If download has been completed.</param>
        /// <param name="checkSumMatch">Check sum match result.</param>
        public DownloadFileResponseEventArgs(bool isDownloadCompleted, bool checkSumMatch)
        {
            // The checksum result matters only if the download completed.
            IsDownloadCompleted = isDownloadCompleted;
            CheckSumMatch = checkSumMatch;
        }

        /// <summary>
        /// Gets a value indicating whether is download completed.
        /// </summary>
        public bool IsDownloadCompleted { get; }

        /// <summary>
        /// Gets a value indicating whether is checksum match.
        /// </summary>
        public bool CheckSumMatch { get; }
    }
}
