using JaldeMex.Installer.Logging;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

namespace JaldeMex.Installer.Engine.Download
{
    /// <summary>
    /// Fetches files from the download server. The server's address is the program's setting
    /// <c>DownloadServerUri</c> (App.config appSettings); without it there is no server to answer.
    /// </summary>
    public class DownloadService : IBaseService, IDownloadService
    {
        private const string ServerUriSetting = "DownloadServerUri";
        private readonly ManualResetEvent _resumeEvent = new ManualResetEvent(true);
        private bool _isCancelled;

        public event EventHandler<DownloadProgressEventArgs> DownloadProgressValueChangedEvent;

        public Uri GetServerUri()
        {
            string serverUri = ConfigurationManager.AppSettings[ServerUriSetting];
            return string.IsNullOrEmpty(serverUri) ? null : new Uri(serverUri.EndsWith("/") ? serverUri : serverUri + "/");
        }

        public bool GetServerResponse() => GetServerResponse(GetServerUri());

        public bool GetServerResponse(Uri fileUri)
        {
            if (fileUri == null)
            {
                return false;
            }

            try
            {
                var request = WebRequest.Create(fileUri);
                request.Method = fileUri.IsFile ? WebRequestMethods.File.DownloadFile : WebRequestMethods.Http.Head;
                request.Timeout = 10000;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (Exception exception) when (exception is WebException || exception is IOException || exception is NotSupportedException)
            {
                UpdateLog.Info("No answer for " + fileUri + ": " + exception.Message);
                return false;
            }
        }

        /// <summary>
        /// Downloads <paramref name="serverUri"/> to the local file, or into the local folder when the local path
        /// ends with a separator. The file is written beside its place first and moved there when complete.
        /// </summary>
        public DownloadFileResponseEventArgs StartDownload(Uri serverUri, Uri localRepositoryUri, string fileName = null)
        {
            string destination = localRepositoryUri.LocalPath;
            if (destination.EndsWith("\\") || destination.EndsWith("/") || Directory.Exists(destination))
            {
                destination = Path.Combine(destination.TrimEnd('\\'), Path.GetFileName(serverUri.LocalPath));
            }

            string partialFile = destination + ".part";
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                using (var response = WebRequest.Create(serverUri).GetResponse())
                using (var input = response.GetResponseStream())
                using (var output = File.Create(partialFile))
                {
                    var buffer = new byte[81920];
                    var watch = Stopwatch.StartNew();
                    long total = response.ContentLength;
                    long done = 0;
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        _resumeEvent.WaitOne();
                        if (_isCancelled)
                        {
                            output.Close();
                            File.Delete(partialFile);
                            return new DownloadFileResponseEventArgs(fileName, false, true);
                        }

                        output.Write(buffer, 0, read);
                        done += read;
                        DownloadProgressValueChangedEvent?.Invoke(this, new DownloadProgressEventArgs(
                            total > 0 ? (int)(done * 100 / total) : 0, fileName, done / Math.Max(watch.Elapsed.TotalSeconds, 0.001),
                            DownloadStatus.Downloading));
                    }
                }

                if (File.Exists(destination))
                {
                    File.Delete(destination);
                }

                File.Move(partialFile, destination);
                DownloadProgressValueChangedEvent?.Invoke(this, new DownloadProgressEventArgs(100, fileName, 0, DownloadStatus.Downloaded));
                return new DownloadFileResponseEventArgs(fileName, true, false);
            }
            catch (Exception exception) when (exception is WebException || exception is IOException || exception is UnauthorizedAccessException)
            {
                UpdateLog.Error("Download of " + serverUri + " failed: " + exception.Message);
                return new DownloadFileResponseEventArgs(fileName, false, false);
            }
        }

        public void Pause() => _resumeEvent.Reset();

        public void Resume() => _resumeEvent.Set();

        public void CancelCurrentProcess()
        {
            _isCancelled = true;
            _resumeEvent.Set();
        }

        public void ResetCancellationStatus() => _isCancelled = false;

        public void Dispose() => _resumeEvent.Dispose();
    }
}
