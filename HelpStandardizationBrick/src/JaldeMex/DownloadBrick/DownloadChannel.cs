using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace JaldeMex.DownloadBrick
{
    /// <summary>
    /// Copies one file at a time from a web (http/https) or file URI into a local folder, in the
    /// background. The file keeps the name of the last segment of the URI; it is written as
    /// "name.partial" and renamed when complete. Callers poll IsBusy and read the result flags, or
    /// listen to ProgressEvent and FinishedEvent.
    /// </summary>
    public class DownloadChannel
    {
        private const string PartialSuffix = ".partial";
        private const string SignatureSuffix = ".sig";
        private const int BufferSize = 81920;

        private volatile bool _isBusy;
        private volatile bool _stopDownloadAsap;

        /// <summary>
        /// When set, a download only counts as ready when the signature file (the source URI plus
        /// ".sig") is found and copied beside the file.
        /// </summary>
        public bool MustCheckSignatureAfterDownload { get; set; }

        public NetworkCredential NetworkCredentialToUse { get; set; }

        public ReactOnExistingFileMode HowToReactOnExistingFile { get; set; }

        public bool IsBusy => _isBusy;

        public bool IsLocalFileReadyToUse { get; private set; }

        public Exception ExceptionCaughtDuringLastDownload { get; private set; }

        public Uri DownloadUri { get; private set; }

        public string DestinationFilePath { get; private set; }

        public long DownloadedFileSizeInBytes { get; private set; }

        public long TotalFileSizeInBytes { get; private set; }

        public event EventHandler ProgressEvent;

        public event EventHandler FinishedEvent;

        /// <summary>
        /// Starts copying source into destinationFolder and returns at once; IsBusy is already set
        /// when it returns.
        /// </summary>
        public void StartDownload(Uri source, string destinationFolder)
        {
            if (_isBusy)
            {
                throw new InvalidOperationException("The download channel is busy with " + DownloadUri);
            }

            _isBusy = true;
            _stopDownloadAsap = false;
            IsLocalFileReadyToUse = false;
            ExceptionCaughtDuringLastDownload = null;
            DownloadedFileSizeInBytes = 0;
            TotalFileSizeInBytes = 0;
            DownloadUri = source;
            DestinationFilePath = Path.Combine(destinationFolder, Path.GetFileName(Uri.UnescapeDataString(source.AbsolutePath)));

            Task.Run(() => Download(source, DestinationFilePath));
        }

        /// <summary>
        /// The running copy stops at its next block; the partial file is removed.
        /// </summary>
        public void StopDownloadAsap()
        {
            _stopDownloadAsap = true;
        }

        private void Download(Uri source, string destinationFile)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(destinationFile));
                CopyToFile(source, destinationFile, true);

                if (MustCheckSignatureAfterDownload)
                {
                    CopyToFile(new Uri(source.AbsoluteUri + SignatureSuffix), destinationFile + SignatureSuffix, false);
                }

                IsLocalFileReadyToUse = !_stopDownloadAsap;
            }
            catch (Exception e)
            {
                Logger.Warn("Download of " + source + " failed: " + e.Message);
                ExceptionCaughtDuringLastDownload = e;
                IsLocalFileReadyToUse = false;
            }
            finally
            {
                FinishedEvent?.Invoke(this, EventArgs.Empty);
                _isBusy = false;
            }
        }

        private void CopyToFile(Uri source, string destinationFile, bool reportProgress)
        {
            var request = WebRequest.Create(source);
            if (NetworkCredentialToUse != null)
            {
                request.Credentials = NetworkCredentialToUse;
            }

            using (var response = request.GetResponse())
            {
                var totalSize = response.ContentLength;
                if (reportProgress)
                {
                    TotalFileSizeInBytes = totalSize;
                }

                if (File.Exists(destinationFile)
                    && HowToReactOnExistingFile == ReactOnExistingFileMode.ReuseExistingFileOrOverwrite
                    && new FileInfo(destinationFile).Length == totalSize)
                {
                    Logger.Info("Existing file reused: " + destinationFile);
                    if (reportProgress)
                    {
                        DownloadedFileSizeInBytes = totalSize;
                        ProgressEvent?.Invoke(this, EventArgs.Empty);
                    }
                    return;
                }

                var partialFile = destinationFile + PartialSuffix;
                using (var input = response.GetResponseStream())
                using (var output = new FileStream(partialFile, FileMode.Create, FileAccess.Write))
                {
                    var buffer = new byte[BufferSize];
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (_stopDownloadAsap)
                        {
                            break;
                        }
                        output.Write(buffer, 0, read);
                        if (reportProgress)
                        {
                            DownloadedFileSizeInBytes += read;
                            // Progress is a share of the total, so it is only reported when the source tells its size.
                            if (totalSize > 0) ProgressEvent?.Invoke(this, EventArgs.Empty);
                        }
                    }
                }

                if (_stopDownloadAsap)
                {
                    File.Delete(partialFile);
                    return;
                }

                if (File.Exists(destinationFile))
                {
                    File.Delete(destinationFile);
                }
                File.Move(partialFile, destinationFile);
            }
        }
    }
}
