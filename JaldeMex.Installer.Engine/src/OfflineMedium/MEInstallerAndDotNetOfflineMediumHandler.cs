/*
 * Downloads two setup files, the installer setup and the .NET setup, from an "offlineMedium"
 * folder on the download service's server into an "offlineMedium" subfolder of the given
 * destination. Each file is probed with GetServerResponse and downloaded only when that returns
 * true. The public method logs any exception and returns false, but a file with no server response
 * is only logged, so the method still returns true.
 */
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Logging;
using System;
using System.IO;

namespace JaldeMex.Installer.Engine.OfflineMedium
{
    public class MEInstallerAndDotNetOfflineMediumHandler
    {
        private readonly IDownloadService _downloadManager;
        public const string MachineExpertInstallerSetupFileName = "MachineExpertInstallerSetup.exe";
        public const string MicrosoftDotNetSetupFileName = "Microsoft.net.exe";
        public const string OfflineMediumFolderName = "offlineMedium";

        public MEInstallerAndDotNetOfflineMediumHandler(IDownloadService downloadManagerService)
        {
            _downloadManager = downloadManagerService;
        }

        public bool DownloadMEInstallerAndDotNetFramework(string downloadPath)
        {
            try
            {
                DownloadMEInstallerAndDotNetFrameworkFiles(downloadPath);
            }
            catch (Exception ex)
            {
                UpdateLog.Error($"{ex.Message}\n{ex.StackTrace}");
                // Exceptions from the worker end here as false, such as a UriFormatException when
                // destinationPath is relative.
                return false;
            }

            return true;
        }

        private void DownloadMEInstallerAndDotNetFrameworkFiles(string destinationPath)
        {

            // The folder name is appended to the server root URI, and each file name is then
            // appended to that to form its source address.
            var serverBasePath = Path.Combine(_downloadManager.GetServerUri().AbsoluteUri, OfflineMediumFolderName);

            var meInstallerPath = Path.Combine(serverBasePath, MachineExpertInstallerSetupFileName);
            var dotNetinstallerPath = Path.Combine(serverBasePath, MicrosoftDotNetSetupFileName);

            if (_downloadManager.GetServerResponse(new Uri(meInstallerPath)))
            {
                _downloadManager.StartDownload(new Uri(meInstallerPath), new Uri(Path.Combine(destinationPath, OfflineMediumFolderName, MachineExpertInstallerSetupFileName)), null);
            }
            else
            {
                UpdateLog.Error($"No Server response for file: {meInstallerPath}");
            }
            // The .NET file is checked whether or not the installer file was found.
            if (_downloadManager.GetServerResponse(new Uri(dotNetinstallerPath)))
            {
                _downloadManager.StartDownload(new Uri(dotNetinstallerPath), new Uri(Path.Combine(destinationPath, OfflineMediumFolderName, MicrosoftDotNetSetupFileName)), null);
            }
            else
            {
                UpdateLog.Error($"No Server response for file: {dotNetinstallerPath}");
            }
        }
    }
}
