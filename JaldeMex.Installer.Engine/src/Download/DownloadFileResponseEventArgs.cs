/*
 * Carries the result of a file download to event handlers: the file name and whether the file is
 * ready to use or the process was canceled, all fixed at construction.
 */
using System;

namespace JaldeMex.Installer.Engine.Download
{
    public partial class DownloadFileResponseEventArgs : EventArgs
    {
        public DownloadFileResponseEventArgs(string fileName, bool isFileReadyToUse, bool isProcessCanceled)
        {
            FileName = fileName;
            IsFileReadyToUse = isFileReadyToUse;
            IsProcessCanceled = isProcessCanceled;
        }

        public string FileName { get; }
        /// <summary>
        /// Set independently of IsProcessCanceled; the constructor does not check the two flags
        /// against each other.
        /// </summary>
        public bool IsFileReadyToUse { get; }
        public bool IsProcessCanceled { get; }
    }
}
