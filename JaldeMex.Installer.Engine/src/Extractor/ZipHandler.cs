using Ionic.Zip;
using JaldeMex.Installer.Logging;
using System.IO;
using System.Text;

namespace JaldeMex.Installer.Engine.Extractor
{
    /// <summary>
    /// Use to handle the zipprd in momery, to unzip 
    /// </summary>
    public static class ZipHandler
    {
        /// <summary>
        /// To get the file from the zip folder.
        /// </summary>
        /// <param name="zipFile"></param>
        /// <param name="filePath"></param>
        /// <param name="encoding"></param>
        /// <returns>File as string</returns>
        public static string GetSingleFile(FileInfo zipFile, string filePath, Encoding encoding = null)
        {
            string result = null;
            try
            {
                using (ZipFile zip = ZipFile.Read(zipFile.FullName))
                {
                    using (var file = GetSingleFileStream(zipFile, filePath, encoding))
                    {
                        // Reads with the given encoding, or UTF-8 when none is passed; the same
                        // encoding argument is passed on but the stream lookup does not use it.
                        using (var streamReader = new StreamReader(file, encoding ?? Encoding.UTF8))
                        {
                            result = streamReader.ReadToEnd();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Logs message and stack trace, then rethrows unchanged so callers still see the
                // original exception.
                UpdateLog.Error($"{ex.Message}\n{ex.StackTrace}");
                throw;
            }

            return result;
        }

        /// <summary>
        /// To get the file from the zip folder.
        /// </summary>
        /// <param name="zipFile"></param>
        /// <param name="filePath"></param>
        /// <param name="encoding"></param>
        /// <returns>File as MemoryStream</returns>
        public static MemoryStream GetSingleFileStream(FileInfo zipFile, string filePath, Encoding encoding = null)
        {
            // A null zipFile yields an empty stream at position zero rather than an exception;
            // callers reading it get no content.
            MemoryStream stream = new MemoryStream();
            if (zipFile == null)
            {
                return stream;
            }

            using (ZipFile zip = ZipFile.Read(zipFile.FullName))
            {
                // Entry lookup uses the path as stored in the archive; a missing entry throws with
                // only the file name in the message.
                ZipEntry entry = zip[filePath];
                if (entry == null)
                {
                    throw new System.Exception(Path.GetFileName(filePath) + " not valid.");
                }

                // The whole entry is buffered in memory, then rewound so readers start at the
                // first byte; the caller owns and must dispose the returned stream.
                entry.Extract(stream);
                stream.Position = 0;
                return stream;
            }
        }

        /// <summary>
        /// To get the manifest from the zip folder.
        /// </summary>
        /// <param name="componentFileInfo"></param>
        /// <returns>File as string</returns>
        public static string GetManifest(FileInfo componentFileInfo)
        {
            // The manifest must sit at this exact entry path inside every component archive.
            return GetSingleFile(componentFileInfo, "meta-inf/Manifest.xml");
        }

        /// <summary>
        /// Fetches the uncompressed size - total including all folders and all files.
        /// </summary>
        /// <param name="componentFileName"></param>
        /// <returns>Uncompressed size</returns>
        public static long GetUncompressedSize(string componentFileName)
        {
            long totalUnCompressedSize = 0;

            try
            {
                using (var archive = new ZipFile(componentFileName))
                {
                    foreach (ZipEntry entry in archive)
                    {
                        // Directory entries are skipped so only file bytes count; an archive of
                        // only folders yields zero.
                        if (!entry.IsDirectory)
                        {
                            totalUnCompressedSize += entry.UncompressedSize;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                UpdateLog.Error($"{ex.Message}\n{ex.StackTrace}");
                throw;
            }

            return totalUnCompressedSize;
        }
    }
}
