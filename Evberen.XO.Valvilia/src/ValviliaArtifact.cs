/*
 * Wraps one entry of an open zip archive, reporting its path and whether it is a file or a folder,
 * and reading or extracting its content through the archive it was created from.
 * UnpackToFileSystem builds a target path under a base directory, either keeping the archive's
 * folders or keeping only the last path segment. It rejects paths that resolve outside the base,
 * then creates a folder or copies the file in 2 KB chunks.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Evberen.XO.Valvilia
{
    /// <summary>
    ///     An artifact (typically a file) inside a valvilia package.
    /// </summary>
    public class ValviliaArtifact
    {
        /// <summary>
        ///     The type of an artifact.
        /// </summary>
        public enum ValviliaArtifactType
        {
            File,

            Folder
        }

        /// <summary>
        /// The artifact keeps a reference to the owning ZipFile, so GetContentStream works only
        /// until that OpenValviliaFile is disposed.
        /// </summary>
        internal ValviliaArtifact(ZipFile zipFile, ZipEntry zipEntry)
        {
            this.zipFile = zipFile;
            this.zipEntry = zipEntry;
        }

        public string ArtifactPath
        {
            // Zip entry names use '/' as the separator, which the flattening branch of
            // UnpackToFileSystem relies on.
            get { return zipEntry.Name; }
        }

        public ValviliaArtifactType ArtifactType
        {
            get { return zipEntry.IsDirectory ? ValviliaArtifactType.Folder : ValviliaArtifactType.File; }
        }

        public Stream GetContentStream()
        {
            // Each call opens a new stream over the entry, and the caller must dispose it.
            return zipFile.GetInputStream(zipEntry);
        }

        public void UnpackToFileSystem(string basePath, bool recreateArchiveDirectoryStructure)
        {
            string fileSystemPath;
            if (recreateArchiveDirectoryStructure)
            {
                fileSystemPath = Path.Combine(basePath, ArtifactPath);
            }
            else
            {
                // Example: 'Content/Sub/a.msi' keeps only 'a.msi'; a folder entry 'Content/' ends
                // in an empty segment, so the target becomes basePath itself.
                string[] parts = ArtifactPath.Split('/');
                string localPart = parts[parts.Length - 1];
                fileSystemPath = Path.Combine(basePath, localPart);
            }

            if (!IsInsideBasePath(basePath, fileSystemPath))
            {
                throw new IOException("artifact path points outside of the target directory: " + ArtifactPath);
            }

            if (ArtifactType == ValviliaArtifactType.File)
            {
                string directory = Path.GetDirectoryName(fileSystemPath);
                Directory.CreateDirectory(directory);

                // The output is opened with FileMode.Create, so an existing file at the target is
                // overwritten.
                using (Stream inputStream = GetContentStream())
                using (Stream outputStream = new FileStream(fileSystemPath, FileMode.Create))
                {
                    CopyStream(inputStream, outputStream);
                }
            }
            else
            {
                Directory.CreateDirectory(fileSystemPath);
            }
        }

        private static bool IsInsideBasePath(string basePath, string fileSystemPath)
        {
            string separator = Path.DirectorySeparatorChar.ToString();
            // A null or empty base stands for the current directory.
            string fullBasePath = Path.GetFullPath(String.IsNullOrEmpty(basePath) ? "." : basePath);
            // Appending the separator stops 'C:\out' from matching 'C:\outside\x'. The second test
            // below accepts the base directory itself, e.g. 'C:\out' plus the separator equals
            // 'C:\out\'.
            if (!fullBasePath.EndsWith(separator))
            {
                fullBasePath += separator;
            }

            string fullPath = Path.GetFullPath(fileSystemPath);
            return fullPath.StartsWith(fullBasePath, StringComparison.OrdinalIgnoreCase)
                   || String.Equals(fullPath + separator, fullBasePath, StringComparison.OrdinalIgnoreCase);
        }

        private void CopyStream(Stream inputStream, Stream outputStream)
        {
            int bytesRead;
            byte[] buffer = new byte[BUFFER_SIZE];
            do
            {
                bytesRead = inputStream.Read(buffer, 0, buffer.Length);
                if (bytesRead > 0)
                {
                    outputStream.Write(buffer, 0, bytesRead);
                }
            }
            while (bytesRead > 0);
        }

        public override string ToString()
        {
            return ArtifactPath;
        }

        private const int BUFFER_SIZE = 2048; // 2KB
        private ZipFile zipFile;
        private ZipEntry zipEntry;
    } // end of class ValviliaArtifact
}
