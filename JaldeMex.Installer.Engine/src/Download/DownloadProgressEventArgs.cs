/*
 * Reports download progress for one named component, with a speed value and a DownloadStatus. All
 * values are set once by the constructor and are read-only afterward.
 */
using System;

namespace JaldeMex.Installer.Engine.Download
{
    public sealed partial class DownloadProgressEventArgs : EventArgs
    {
        public DownloadProgressEventArgs(int progress, string componentName, double downloadSpeed, DownloadStatus status)
        {
            Progress = progress;
            ComponentName = componentName;
            DownloadSpeed = downloadSpeed;
            Status = status;
        }

        public DownloadStatus Status { get; }

        /// <summary>
        /// Stored exactly as passed; nothing here limits it to a percentage range.
        /// </summary>
        public int Progress { get; }

        public string ComponentName { get; }

        public double DownloadSpeed { get; }
    }
}
