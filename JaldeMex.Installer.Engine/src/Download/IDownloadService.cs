using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Utilities;
using System;

namespace JaldeMex.Installer.Engine.Download
{
    /// <summary>
    /// Download service interface.
    /// </summary>
    public interface IDownloadService
    {
        /// <summary>
        /// Event indicating that download value has been changed
        /// </summary>
        event EventHandler<DownloadProgressEventArgs> DownloadProgressValueChangedEvent;

        /// <summary>
        /// Cancel current downloading process.
        /// </summary>
        void CancelCurrentProcess();

        /// <summary>
        /// Dispose this download service.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Get server response.
        /// </summary>
        /// <returns>Returns true if connected to server, false otherwise.</returns>
        bool GetServerResponse();

        /// <summary>
        /// Get server response.
        /// </summary>
        /// <param name="fileUri">Path to the file whose existence is checked on server.</param>
        /// <returns>Returns true if connected to server, false otherwise.</returns>
        bool GetServerResponse(Uri fileUri);

        /// <summary>
        /// Get server URI.
        /// </summary>
        /// <returns>Server URI.</returns>
        Uri GetServerUri();

        /// <summary>
        /// Pause download process.
        /// </summary>
        void Pause();

        /// <summary>
        /// Reset cancellation status flag.
        /// </summary>
        void ResetCancellationStatus();

        /// <summary>
        /// Resume download process.
        /// </summary>
        void Resume();

        /// <summary>
        /// Start download process.
        /// </summary>
        /// <param name="serverUri">Server URI.</param>
        /// <param name="localRepositoryUri">Local repository URI.</param>
        /// <param name="fileName">File to be downloaded.</param>
        /// <returns>Returns download response.</returns>
        DownloadFileResponseEventArgs StartDownload(Uri serverUri, Uri localRepositoryUri, string fileName = null);
    }
}
