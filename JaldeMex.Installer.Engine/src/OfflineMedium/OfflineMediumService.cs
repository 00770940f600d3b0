using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Engine.OnlineHelp;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Utilities;
using System;
using System.IO;
using System.Threading.Tasks;

namespace JaldeMex.Installer.Engine.OfflineMedium
{
    /// <summary>
    /// Lays the selected product version down in a folder as a source of its own: the catalogue files, every
    /// component of the version, its release notes and, when asked, the installer's own setup files and the help.
    /// </summary>
    public class OfflineMediumService : IBaseService
    {
        private readonly ComponentService _componentService;
        private readonly IProductService _productService;
        private readonly IOnlineHelpService _onlineHelpService;
        private readonly ReleaseNotesHandler _releaseNotesHandler;
        private readonly MEInstallerAndDotNetOfflineMediumHandler _installerOfflineMediumHandler;

        public OfflineMediumService(ComponentService componentService, IProductService productService, IDownloadService downloadService,
            IOnlineHelpService onlineHelpService)
        {
            _componentService = componentService;
            _productService = productService;
            _onlineHelpService = onlineHelpService;
            _releaseNotesHandler = new ReleaseNotesHandler(downloadService);
            _installerOfflineMediumHandler = new MEInstallerAndDotNetOfflineMediumHandler(downloadService);
        }

        public event EventHandler OfflineMediumCreationStarted;

        public event EventHandler<ActionCompletedEventArgs> OfflineMediumCreationCompleted;

        /// <summary>
        /// Components already in the folder are kept, so a second run only fetches what is missing.
        /// </summary>
        public Task<bool> CreateOfflineMedium(string destinationPath, bool includeInstallerSetup = false)
        {
            return Task.Run(() =>
            {
                // The programs show their progress page on the execution start, then follow the medium's own events.
                _componentService.RaiseExecutionStartedEvent();
                OfflineMediumCreationStarted?.Invoke(this, EventArgs.Empty);
                var product = _productService.SelectedProduct;
                var version = _productService.SelectedVersion;
                var sourcePath = _productService.LocalRepositoryPathUri.LocalPath;
                bool isCompleted = false;
                try
                {
                    foreach (var catalogueFile in new[]
                             {
                                 Constants.ProductListName, Path.Combine(product.Id, Constants.ProductVersionName),
                                 Path.Combine(product.Id, version.ProductSpecification)
                             })
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(destinationPath, catalogueFile)));
                        File.Copy(Path.Combine(sourcePath, catalogueFile), Path.Combine(destinationPath, catalogueFile), true);
                    }

                    _productService.UpdateServiceBasicRequirements(destinationPath, InstallationType.Offline);
                    _componentService.InstallableComponents = _productService.ProductComponentList.ComponentList;
                    _componentService.StartDownload(version.Label).Wait();
                    _releaseNotesHandler.DownloadReleaseNotesToOfflineMedium(version.ReleaseInformation, new Version(version.Version),
                        product.Name, product.Id, destinationPath);
                    if (includeInstallerSetup)
                    {
                        _installerOfflineMediumHandler.DownloadMEInstallerAndDotNetFramework(destinationPath);
                    }

                    if (_onlineHelpService.IncludeHelpFilesOfflineMediumCreation && version.OnlineHelpAvailable)
                    {
                        _onlineHelpService.DownloadCompleteHelpToOfflineMedium(destinationPath);
                    }

                    isCompleted = Utility.IsDestinationPathContainsAllComponents(version.ProductSpecification, destinationPath, product.Id);
                    if (!isCompleted)
                    {
                        throw new OfflineMediumServiceException(Properties.Resources.UnableToFindComponentToProceedFurther);
                    }

                    return true;
                }
                catch (Exception exception)
                {
                    UpdateLog.Error(exception.Message + System.Environment.NewLine + exception.StackTrace);
                    throw new OfflineMediumServiceException(exception.Message, exception);
                }
                finally
                {
                    _componentService.ClearInstallComponents();
                    OfflineMediumCreationCompleted?.Invoke(this, new ActionCompletedEventArgs(isCompleted));
                }
            });
        }

        public void Dispose()
        {
        }
    }
}
