using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Data;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JaldeMex.Installer.Engine.Product
{
    /// <summary>
    /// Fetches an advertisement page and its image files from the download server, or copies them
    /// from offline media, into a local folder, skipping the work when a copy already exists there.
    /// </summary>
    public class AdvertisementHandler
    {
        private readonly IDownloadService _downloadManager;
        
        public AdvertisementHandler(IDownloadService downloadManagerService)
        {
            _downloadManager = downloadManagerService;
        }

        /// <summary>
        /// To download advertisements.
        /// </summary>
        /// <param name="advertisementHtml">The advertisement html.</param>
        /// <param name="advertisementImage">The list of advertisement.</param>
        /// <param name="productId">The product ID.</param>
        /// <returns>True for download advertisements.</returns>
        public bool DownloadAdvertisement(string advertisementHtml, List<string> advertisementImage, string productId, string downloadPath)
        {
            try
            {
                // A null image list throws here and is caught below, so it returns false like an
                // empty one; downloadPath is not checked.
                if (string.IsNullOrEmpty(advertisementHtml) || advertisementImage.Count == 0)
                {
                    return false;
                }
                // Files already present are never refreshed, so a changed advertisement with the
                // same names keeps the old copy.
                if (!CheckIfAdvertisementExist(downloadPath, advertisementHtml, advertisementImage))
                {
                    // Server failures inside this call do not change the result: true means only
                    // that no exception was thrown.
                    DownloadAdvertisementFiles(advertisementHtml, advertisementImage, productId, downloadPath);
                }                
            }
            catch (Exception ex)
            {
                // Every failure is logged and reported as false, so callers never see the
                // exception.
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// To copy offline advertisements.
        /// </summary>
        /// <param name="advertisementHtml">The advertisement html.</param>
        /// <param name="advertisementImage">The advertisement image list.</param>
        /// <param name="productId">The product ID.</param>
        /// <param name="source">The source path.</param>
        /// <param name="destinationPath">The destination path.</param>
        /// <returns>True for copy advertisements.</returns>
        public bool CopyAdvertisement(string advertisementHtml, List<string> advertisementImage, string productId, string source, string destinationPath)
        {
            try
            {
                // Here productId, source and destinationPath are also required, unlike the
                // download path, because all three build file paths.
                if (string.IsNullOrEmpty(advertisementHtml) || advertisementImage.Count == 0 || string.IsNullOrEmpty(productId) || string.IsNullOrEmpty(source) || string.IsNullOrEmpty(destinationPath))
                {
                    return false;
                }

                // Offline media keep each product's files in a subfolder named after its product
                // ID.
                string sourcePath = Path.Combine(source, productId);

                if (!CheckIfAdvertisementExist(destinationPath, advertisementHtml, advertisementImage))
                {
                    CopyOfflineFiles(advertisementHtml, advertisementImage, sourcePath, destinationPath);
                }
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// To get the combined advertisement path.
        /// </summary>
        /// <param name="productId">The product ID.</param>
        /// <returns>Advertisement path.</returns>
        public string GetAdvertisementDataPath(string productId)
        {
            return Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller", "Advertisement", productId);
        }

        /// <summary>
        /// To get the combined advertisement path considering product version.
        /// </summary>
        /// <param name="productId">The product ID.</param>
        /// <param name="advertisementHtml">The advertisement HTML.</param>
        /// <returns>The combined path of product ID and advertisement html</returns>
        public string GetAdvertisementVersionSpecificDataPath(string productId, string advertisementHtml)
        {
            // The HTML name is joined as a relative path, so a name holding folders yields a
            // nested path.
            return Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller", "Advertisement", productId, advertisementHtml);
        }

        /// <summary>
        /// To download the advertisements from server.
        /// </summary>
        /// <param name="advertisementHtml">The advertisement HTML.</param>
        /// <param name="advertisementFiles">The advertisement files</param>
        /// <param name="productId">The product Id.</param>
        /// <param name="advertisementFolder">The destination path.</param>
        private void DownloadAdvertisementFiles(string advertisementHtml, List<string> advertisementFiles, string productId, string advertisementFolder)
        {
            bool isProceedToDownloadingFiles = true;
            Uri serverUri = _downloadManager.GetServerUri();
            // Path.Combine uses a backslash, which Uri resolution treats as a path separator, so
            // "P1" and "ad.html" become "P1/ad.html" under the server URI.
            Uri sourceUri = new Uri(serverUri, Path.Combine(productId, advertisementHtml));
            // When the page is not on the server, no images are fetched, so no folder ends up with
            // images but no page.
            if (_downloadManager.GetServerResponse(sourceUri))
            {
                _downloadManager.StartDownload(sourceUri, new Uri(GetPathInsideFolder(advertisementFolder, advertisementHtml)));
            }
            else
            {
                isProceedToDownloadingFiles = false;
            }

            if (!isProceedToDownloadingFiles)
            {
                return;
            }
            foreach (string image in advertisementFiles)
            {
                Uri sourceImageUri = new Uri(serverUri, Path.Combine(productId, image));
                string destinationImagePath = GetPathInsideFolder(advertisementFolder, image);
                string folderName = Path.GetDirectoryName(destinationImagePath);
                // GetDirectoryName gives null for a root path, and the null check keeps
                // CreateDirectory from being called with it.
                if (!Directory.Exists(folderName) && !string.IsNullOrEmpty(folderName))  
                {
                    Directory.CreateDirectory(folderName);
                }
                // A missing image is skipped without error, so a page may be saved with only some
                // of its images.
                if (_downloadManager.GetServerResponse(sourceImageUri))
                {
                    _downloadManager.StartDownload(sourceImageUri, new Uri(destinationImagePath));
                }
            }
        }

        /// <summary>
        /// To copy the offline advertisement files.
        /// </summary>
        /// <param name="advertisementHtml">The advertisement HTML.</param>
        /// <param name="advertisementFiles">The Advertisement files</param>
        /// <param name="sourcePath">The source path.</param>
        /// <param name="destinationPath">The destination path.</param>
        private void CopyOfflineFiles(string advertisementHtml, List<string> advertisementFiles, string sourcePath, string destinationPath)
        {
            bool isProceedToCopyFiles = true;
            // The destination is created before the source HTML is checked, so a missing source
            // can still leave an empty folder.
            if (!Directory.Exists(destinationPath))
            {
                Directory.CreateDirectory(destinationPath);
            }

            string sourceHtmlpath = Path.Combine(sourcePath, advertisementHtml);
            string destinationHtmlPath = GetPathInsideFolder(destinationPath, advertisementHtml);

            if (File.Exists(sourceHtmlpath))
            {
                if (!Directory.Exists(Path.GetDirectoryName(destinationHtmlPath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(destinationHtmlPath));
                }
                // Overwrite is allowed because this runs only after the existence check failed, so
                // stale partial copies get replaced.
                File.Copy(sourceHtmlpath, destinationHtmlPath, true);
            }
            else
            {
                isProceedToCopyFiles = false;
            }

            if (!isProceedToCopyFiles)
            {
                return;
            }
            foreach (string file in advertisementFiles)
            {
                string sourceImagePath = Path.Combine(sourcePath, file);
                string destinationImagePath = GetPathInsideFolder(destinationPath, file);
                if (!Directory.Exists(Path.GetDirectoryName(destinationImagePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(destinationImagePath));
                }
                // Unlike the HTML, a missing image is not checked first: File.Copy throws, and the
                // caller returns false after the earlier files were copied.
                File.Copy(sourceImagePath, destinationImagePath, true);
            }
        }

        /// <summary>
        /// To Check if advertisement is downloaded already.
        /// </summary>
        /// <param name="path">Download product path.</param>
        /// <param name="advertisementHtml">Advertisement Html.</param>
        /// <param name="advertisementFiles">Advertisement files.</param>
        /// <returns>True if advertisement exist.</returns>
        private bool CheckIfAdvertisementExist(string path, string advertisementHtml, List<string> advertisementFiles)
        {
            // This checks the parent of path, not path itself; a missing path falls through to the
            // file check below.
            if (!Directory.Exists(Path.GetDirectoryName(path)))
            {
                return false;
            }

            if (!File.Exists(Path.Combine(path, advertisementHtml)))
            {
                return false;
            }

            // Only the folder of the first image is checked, so images in other subfolders are
            // never checked; an empty list throws.
            string advertisementFolder = Path.GetDirectoryName(Path.Combine(path, advertisementFiles.First()));

            if (!Directory.Exists(advertisementFolder))
            {
                return false;
            }

            // returns false if the product advertisement folder is empty.
            return Directory.GetFiles(advertisementFolder).Length >= 1;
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
            // GetFullPath resolves ".." segments, so "../x.png" is checked by where it really
            // lands, not by its text.
            string fullPath = Path.GetFullPath(Path.Combine(baseFolder, relativePath));
            // The trailing separator keeps a sibling such as "C:\Ads2" from passing as inside
            // "C:\Ads".
            string prefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFolder : baseFolder + Path.DirectorySeparatorChar;
            // Case is ignored because Windows paths are not case-sensitive.
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("path is outside of folder: " + relativePath);
            }
            return fullPath;
        }
    }
}
