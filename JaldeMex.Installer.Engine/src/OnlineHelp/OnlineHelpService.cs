using HelpStandardizationBrick;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JaldeMex.Installer.Engine.OnlineHelp
{
    /// <summary>
    /// Installs and removes the chosen help languages of the selected product through the help brick. The help
    /// source is the version's help server (relative to the download server unless it is absolute), the help is
    /// installed into the product's help download path.
    /// </summary>
    public class OnlineHelpService : IBaseService, IOnlineHelpService
    {
        private readonly IProductService _productService;
        private readonly IProductHandler _productHandler;
        private readonly IDownloadService _downloadService;
        private HelpStandardization _helpStandardization;

        public OnlineHelpService(IProductService productService, IProductHandler productHandler, IDownloadService downloadService)
        {
            _productService = productService;
            _productHandler = productHandler;
            _downloadService = downloadService;
        }

        public event EventHandler<HelpProgressEventArgs> HelpProgressEvent;

        public List<string> SelectedLanguagesForInstallation { get; set; }

        public List<string> SelectedLanguagesForUninstallation { get; set; }

        public bool IncludeHelpFilesOfflineMediumCreation { get; set; }

        public bool IsHelpInstallationRunning { get; set; }

        /// <summary>
        /// A version without online help has no help path and no help languages.
        /// </summary>
        public List<string> GetAvailableLanguages() => GetHelpDownloadPath(_productService.SelectedVersion?.Label) == null
            ? new List<string>() : GetHelpStandardizationInstance().GetAvailableHelpLanguages();

        public List<string> GetInstalledHelpLanguages(string helpInstallationPath)
        {
            if (helpInstallationPath == null)
            {
                return new List<string>();
            }

            var helpStandardization = GetHelpStandardizationInstance(helpInstallationPath);
            return helpStandardization.GetInfoAboutInstalledHelp().Where(state => state.InstallationStatus != false)
                .Select(state => state.Language).ToList();
        }

        public void UpdateHelpDownloadPath(string newPath, string productLabel) =>
            GetProduct(productLabel).OnlineHelpDownloadPath = newPath;

        public string GetHelpDownloadPath(string productLabel)
        {
            var product = GetProduct(productLabel) ?? _productService.SelectedVersion;
            if (product == null || !product.OnlineHelpAvailable)
            {
                return null;
            }

            return string.IsNullOrEmpty(product.OnlineHelpDownloadPath)
                ? Path.Combine(SpecialFolders.SoMachineInstallationPath.FullName, "OnlineHelp")
                : product.OnlineHelpDownloadPath;
        }

        public HelpStandardization GetHelpStandardizationInstance() =>
            GetHelpStandardizationInstance(GetHelpDownloadPath(_productService.SelectedVersion?.Label));

        public void InstallLanguageSpecificHelp(List<string> languages) =>
            RunHelpAction(languages, helpStandardization => helpStandardization.InstallLanguageSpecificHelp(languages));

        public void DeleteHelpFiles(List<string> languages) =>
            RunHelpAction(languages, helpStandardization => helpStandardization.DeleteLanguageSpecificLocalHelp(languages));

        /// <summary>
        /// Runs a help action on these languages, if any, and tells meanwhile that the help is being worked on.
        /// </summary>
        private void RunHelpAction(List<string> languages, Action<HelpStandardization> action)
        {
            if (languages == null || languages.Count == 0)
            {
                return;
            }

            IsHelpInstallationRunning = true;
            try
            {
                action(GetHelpStandardizationInstance());
            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.Message + System.Environment.NewLine + exception.StackTrace);
            }
            finally
            {
                IsHelpInstallationRunning = false;
            }
        }

        /// <summary>
        /// Records the product's help folder under the registry key that the version names, or deletes it.
        /// </summary>
        public bool UpdateRegistryKey(string productLabel, bool delete = false)
        {
            var product = GetProduct(productLabel);
            if (string.IsNullOrEmpty(product?.HelpDownloadPathRegistryKey))
            {
                return false;
            }

            try
            {
                if (delete)
                {
                    Registry.CurrentUser.DeleteSubKeyTree(product.HelpDownloadPathRegistryKey, false);
                    return true;
                }

                using (var key = Registry.CurrentUser.CreateSubKey(product.HelpDownloadPathRegistryKey))
                {
                    key.SetValue("HelpDownloadPath", GetHelpDownloadPath(productLabel));
                }

                return true;
            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.Message + System.Environment.NewLine + exception.StackTrace);
                return false;
            }
        }

        public void DownloadCompleteHelpToOfflineMedium(string pathOfflineMedium)
        {
            var helpStandardization = GetHelpStandardizationInstance();
            helpStandardization.OfflineHelpDestinationPath = new Uri(Path.Combine(pathOfflineMedium, "OnlineHelp"));
            helpStandardization.CreateFullOfflineHelp();
        }

        public double GetHelpSizeForOfflineMedium() => GetHelpStandardizationInstance().GetCompressedHelpSize();

        public double GetHelpSize(List<string> languages) => GetHelpStandardizationInstance().GetExpectedHelpSize(languages);

        public void CancelHelpAction() => _helpStandardization?.StopProgressAsap();

        public void Dispose()
        {
            if (_helpStandardization != null)
            {
                _helpStandardization.HelpProgressingEventHandler -= HelpStandardization_HelpProgressingEventHandler;
            }
        }

        private HelpStandardization GetHelpStandardizationInstance(string helpInstallationPath)
        {
            var version = _productService.SelectedVersion;
            Dispose();
            _helpStandardization = new HelpStandardization(new Uri(Path.GetFullPath(helpInstallationPath)),
                version.OnlineHelpProduct ?? version.Name, version.OnlineHelpVersion ?? version.Version)
            {
                OfflineHelpManagement = true,
                OfflineHelpSourcePath = new Uri(_downloadService.GetServerUri() ?? _productService.LocalRepositoryPathUri, version.OnlineHelpServer),
                OfflineHelpDestinationPath = new Uri(Path.GetFullPath(helpInstallationPath))
            };
            _helpStandardization.HelpProgressingEventHandler += HelpStandardization_HelpProgressingEventHandler;
            return _helpStandardization;
        }

        private void HelpStandardization_HelpProgressingEventHandler(object sender, HelpProgressEventArgs e) =>
            HelpProgressEvent?.Invoke(sender, e);

        private InstallerProductConfiguration GetProduct(string productLabel) =>
            _productHandler.AvailableProducts.FirstOrDefault(p => p.Label == productLabel);
    }
}
