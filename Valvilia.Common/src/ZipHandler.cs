using Logging;
using Manifest;
using System;
using System.IO;
using System.Text;
using Valvilia.Common.Compression.Zip;

namespace Valvilia.Common
{
    /// <summary>
    /// Reads entries from component packages; read failures are logged and then rethrown to the
    /// caller.
    /// </summary>
    public static class ZipHandler
    {
        /// <summary>
        /// Retrieve one file from a compressed archive.
        /// </summary>
        /// <param name="zipFile">FileInfo describing the compressed archive</param>
        /// <param name="filePath">path to the file in the archive to extract</param>
        /// <param name="encoding">Define the encoding to use for reading the file (let it to null to read it as UTF-8)</param>
        /// <returns>The string content of the file</returns>
        public static string GetSingleFile(FileInfo zipFile, string filePath, Encoding encoding = null)
        {
            try
            {
                using (ZipFile file = ZipFile.Read(zipFile.FullName))
                using (MemoryStream outputStream = GetSingleFileStream(zipFile, filePath, encoding))
                using (var sr = new StreamReader(outputStream, encoding ?? Encoding.UTF8))
                {
                    return sr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }

        /// <summary>
        /// Returns the entry's content in a new stream that the caller must dispose.
        /// </summary>
        public static MemoryStream GetSingleFileStream(FileInfo zipFile, string filePath, Encoding encoding = null)
        {
            var memoryStream = new MemoryStream();

            // A null archive gives an empty stream instead of an exception.
            if (zipFile == null)
            {
                return memoryStream;
            }

            using (ZipFile file = ZipFile.Read(zipFile.FullName))
            {
                ZipEntry fileZipEntry = file[filePath];

                // A missing entry throws, and the message names only the file, not its folder.
                if (fileZipEntry == null)
                {
                    throw new Exception(string.Format("{0} not valid.", Path.GetFileName(filePath)));
                }

                fileZipEntry.Extract(memoryStream);

                // Rewind after extracting, otherwise a reader would start at the end and read
                // nothing.
                memoryStream.Position = 0;
                return memoryStream;
            }
        }

        /// <summary>
        /// Retrieve the manifest file from the component package
        /// </summary>
        /// <param name="componentFileInfo">Component package</param>
        /// <returns>xml manifest content</returns>
        public static string GetManifest(FileInfo componentFileInfo)
        {
            // Every package is expected to hold its manifest at this fixed path.
            return GetSingleFile(componentFileInfo, "meta-inf/Manifest.xml");
        }

        public static long GetUncompressedSize(string componentFileName)
        {
            long size = 0;
            try
            {
                using (ZipFile zipFile = new ZipFile(componentFileName))
                {
                    foreach (ZipEntry zipEntry in zipFile)
                    {
                        // Directory entries are skipped; only file sizes count, e.g. files of 100
                        // and 250 bytes give 350.
                        if (!zipEntry.IsDirectory)
                        {
                            size += zipEntry.UncompressedSize;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                throw;
            }

            return size;
        }
    }
}
