/*
 * Unpacks a zip archive to a folder with DotNetZip and reports percent progress through
 * ExtractionStartEvent, which fires for every progress update, not only at the start. UnpackZip
 * wraps any failure in ExtractorServiceException naming the source path. ExtractFile attaches
 * ExtractProgress to the archive before ExtractAll. The handler first totals the uncompressed
 * sizes, then counts bytes per entry and raises an event only when the whole-number percent
 * changes, ending with a completion event at 100. The three counters belong to the instance and
 * are reset when each extraction begins.
 */
using Ionic.Zip;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Utilities;
using System;

namespace JaldeMex.Installer.Engine.Extractor
{
    /// <summary>
    /// Use to extract the zip file.
    /// </summary>
    public class ExtractorService
    {
        /// <summary>
        /// Event will trigger the on starting of the extraction.
        /// </summary>
        public event EventHandler<InstallerProgressEventArgs> ExtractionStartEvent;

        /// <summary>
        /// Last percent reported, kept so the same value is not raised twice.
        /// </summary>
        private long _extractProgress;
        /// <summary>
        /// Sum of every entry's uncompressed size, set before extraction begins; it is the percent
        /// denominator.
        /// </summary>
        private long _totalBytesToWrite;
        /// <summary>
        /// Uncompressed bytes of entries already finished; the current entry's partial bytes are
        /// added on top of it.
        /// </summary>
        private long _totalBytesWritten;

        /// <summary>
        /// To extract the zip file to the provided location.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <exception cref="ExtractorServiceException"></exception>
        public void UnpackZip(string source, string destination)
        {
            try
            {
                ExtractFile(source, destination);
            }
            catch (Exception ex)
            {
                // The caught exception is kept as InnerException; the message names only the
                // source, not the destination.
                throw new ExtractorServiceException($"Error Occured while Extracting :{source}", ex);
            }
        }

        /// <summary>
        /// To Extract the File.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <exception cref="Exception"></exception>
        private void ExtractFile(string source, string destination)
        {
            using (ZipFile zip = ZipFile.Read(source))
            {
                zip.ExtractProgress += ExtractProgress;
                zip.ExtractAll(destination, ExtractExistingFileAction.DoNotOverwrite);
            }
        }

        /// <summary>
        /// Handles the event to update the extract progress.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            var zip = (ZipFile)sender;
            switch (e.EventType)
            {
                case ZipProgressEventType.Extracting_BeforeExtractAll:
                    _totalBytesWritten = 0;
                    _totalBytesToWrite = 0;
                    _extractProgress = 0;
                    foreach (ZipEntry entry in zip)
                    {
                        _totalBytesToWrite += entry.UncompressedSize;
                    }

                    break;

                case ZipProgressEventType.Extracting_ExtractEntryWouldOverwrite:
                    // Marks the entry to be replaced silently instead of stopping, so an existing
                    // file at the destination is overwritten.
                    e.CurrentEntry.ExtractExistingFile = ExtractExistingFileAction.OverwriteSilently;
                    e.Cancel = false;
                    break;

                case ZipProgressEventType.Extracting_EntryBytesWritten:
                    // Example: total 2000 bytes, 500 finished and 300 of the current entry written
                    // gives (500+300)*100/2000 = 40. A zero total, as for an archive of empty
                    // entries, reports 0 instead of dividing by zero.
                    int progress =
                        (_totalBytesToWrite != 0) ?
                        (int)((_totalBytesWritten + e.BytesTransferred) * 100 / _totalBytesToWrite) :
                        0;
                    // Only a change in the whole percent raises an event, which limits how often
                    // listeners run.
                    if (progress != _extractProgress)
                    {
                        _extractProgress = progress;
                        RaiseProgressValueChanged(this, new InstallerProgressEventArgs(progress, InstallerAction.Extract, false));
                    }

                    break;

                case ZipProgressEventType.Extracting_AfterExtractEntry:
                    // Adds the finished entry's full size, so the next entry's byte counts build
                    // on this new base.
                    _totalBytesWritten += e.CurrentEntry.UncompressedSize;
                    break;

                case ZipProgressEventType.Extracting_AfterExtractAll:
                    // The final event carries 100 and true, marking completion even when the last
                    // byte-based percent was lower.
                    RaiseProgressValueChanged(this, new InstallerProgressEventArgs(100, InstallerAction.Extract, true));
                    break;
            }
        }

        private void RaiseProgressValueChanged(object sender, InstallerProgressEventArgs installerProgressEventArgs)
        {
            // Nothing is raised when no handler is subscribed.
            ExtractionStartEvent?.Invoke(sender, installerProgressEventArgs);
        }
    }
}
