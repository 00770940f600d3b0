using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Data;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Logging;
using System;
using System.Collections.Generic;
using System.IO;

namespace JaldeMex.Installer.Engine.Product
{
    using Environment = System.Environment;

    /// <summary>
    /// Downloads release notes from the download server, or copies them from the product folder,
    /// into a shared documents folder for each version.
    /// </summary>
    public class ReleaseNotesHandler
    {
        private readonly IDownloadService _downloadManager;
        /// <summary>
        /// Shared field written on each call, so concurrent calls on one instance would overwrite
        /// each other's path.
        /// </summary>
        private string _offlineReleaseNotesPath;
        
        public ReleaseNotesHandler(IDownloadService downloadManagerService)
        {
            _downloadManager = downloadManagerService;
        }

        /// <summary>
        /// To download the release notes from web.
        /// </summary>
        /// <param name="releaseInformation">The release information collection.</param>
        /// <param name="version">The product version.</param>
        /// <param name="productName">The product name.</param>
        /// <param name="productId">The product ID.</param>
        /// <returns>True if all the release notes are downloaded.</returns>
        public bool DownloadReleaseNotes(Dictionary<string, string> releaseInformation, Version version, string productName, string productId)
        {
            bool isAllReleaseNotesDownloaded = true;
            try
            {
                // productId is not checked; a null ID makes Path.Combine throw, which ends as
                // false.
                if (releaseInformation.Count == 0 || version == null || string.IsNullOrEmpty(productName))
                {
                    return false;
                }
                Uri serverUri = _downloadManager.GetServerUri();
                // Only the dictionary values are used as file names; the keys are ignored.
                foreach (string releaseNoteName in releaseInformation.Values)
                {
                    Uri source = new Uri(serverUri, Path.Combine(productId, releaseNoteName));
                    _offlineReleaseNotesPath = Path.Combine(GetOfflineReleaseNotesPath(version, productName), Path.GetFileName(releaseNoteName));
                    if (_downloadManager.GetServerResponse(source))
                    {
                        _downloadManager.StartDownload(source, new Uri(_offlineReleaseNotesPath));
                    }
                    else
                    {
                        // A missing note does not stop the loop, so the others are still fetched
                        // and the result is false.
                        isAllReleaseNotesDownloaded = false;
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                return false;
            }
            return isAllReleaseNotesDownloaded;
        }

        /// <summary>
        ///  To download the release notes to offline medium.
        /// </summary>
        /// <param name="releaseInformation">The release information collection.</param>
        /// <param name="version">The product version.</param>
        /// <param name="productName">The product name.</param>
        /// <param name="productId">The product ID.</param>
        /// <param name="offlineMediumPath">The offline medium path.</param>
        /// <returns>True id all the release notes are downloaded.</returns>
        public bool DownloadReleaseNotesToOfflineMedium(Dictionary<string, string> releaseInformation, Version version, string productName, string productId, string offlineMediumPath)
        {
            bool isAllReleaseNotesDownloaded = true;
            try
            {
                if (releaseInformation.Count == 0 || version == null || string.IsNullOrEmpty(productName))
                {
                    return false;
                }

                Uri serverUri = _downloadManager.GetServerUri();
                foreach (string releaseNoteName in releaseInformation.Values)
                {
                    Uri source = new Uri(serverUri, Path.Combine(productId, releaseNoteName));
                    if (_downloadManager.GetServerResponse(source))
                    {
                        // The note keeps its name and extension under
                        // "<offlineMediumPath>\<productId>", and a name that leaves that folder
                        // throws, which makes the whole call return false.
                        _downloadManager.StartDownload(source, new Uri(GetPathInsideFolder(Path.Combine(offlineMediumPath, productId), releaseNoteName)));
                    }
                    else
                    {
                        isAllReleaseNotesDownloaded = false;
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                return false;
            }
            return isAllReleaseNotesDownloaded;
        }

        /// <summary>
        /// To get the offline release notes path.
        /// </summary>
        /// <param name="version">The product version.</param>
        /// <param name="productName">The product name.</param>
        /// <returns>The offline release notes path.</returns>
        public string GetOfflineReleaseNotesPath(Version version, string productName)
        {
            if (version == null || string.IsNullOrEmpty(productName))
            {
                return string.Empty;
            }

            // Only major and minor are used, so 2.3.1 and 2.3.7 share the folder "V2.3".
            string productVersion = "V" + version.Major + "." + version.Minor;
            string filePath = Path.Combine(SpecialFolders.DocumentsPathAllUsers.FullName, productName, productVersion, "Documents", "ReleaseNotes");

            if (!Directory.Exists(filePath))
            {
                // Callers get a folder that always exists, except with the empty string for bad
                // input.
                Directory.CreateDirectory(filePath);
            }
            return filePath;
        }

        /// <summary>
        /// To copy the release notes from source to destination.
        /// </summary>
        /// <param name="productPath">The product path.</param>
        /// <param name="releaseInformation">The release information collection.</param>
        /// <param name="version">The product version.</param>
        /// <param name="productName">The product name.</param>
        /// <returns>True if all the release notes are copied.</returns>
        public bool CopyReleaseNotes(string productPath, Dictionary<string, string> releaseInformation, Version version, string productName)
        {
            bool isAllReleaseNotesCopied = true; 
            try
            {
                if (string.IsNullOrEmpty(productPath) || releaseInformation.Count == 0 || version == null || string.IsNullOrEmpty(productName))
                {
                    return false;
                }

                _offlineReleaseNotesPath  = GetOfflineReleaseNotesPath(version, productName);

                foreach (string releaseNoteName in releaseInformation.Values)
                {
                    string source = Path.Combine(productPath, releaseNoteName);
                    if (File.Exists(source))
                    {
                        // Any subfolders in the note name are dropped, so the copy lands directly
                        // in the release notes folder.
                        string destination = Path.Combine(_offlineReleaseNotesPath, Path.GetFileName(releaseNoteName));

                        if (File.Exists(destination))
                        {
                            // Deleting first stands in for overwrite, since the copy below does
                            // not overwrite.
                            File.Delete(destination);
                        }

                        File.Copy(source, Path.Combine(_offlineReleaseNotesPath, Path.GetFileName(releaseNoteName)));
                    }
                    else
                    {
                        isAllReleaseNotesCopied = false;
                    }
                }
            }            
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                return false;
            }
            return isAllReleaseNotesCopied;            
        }

        /// <summary>
        /// Combines a folder with a relative file name and ensures the result lies within that folder.
        /// </summary>
        /// <param name="folder">The base folder.</param>
        /// <param name="relativePath">The relative file name.</param>
        /// <returns>The full path of the file inside the folder.</returns>
        private static string GetPathInsideFolder(string folder, string relativePath)
        {
            string baseFolder = Path.GetFullPath(folder);
            string fullPath = Path.GetFullPath(Path.Combine(baseFolder, relativePath));
            string prefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFolder : baseFolder + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("path is outside of folder: " + relativePath);
            }
            return fullPath;
        }
    }
}
