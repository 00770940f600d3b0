/*
 * Obtains the package file of each installable component for a chosen product and records the
 * outcome on each component, taking it from local repositories or downloading it from a server.
 * StartDownload runs on a task and walks the component service's installable components in order.
 * Non-online source modes look the file up with GetComponentFilePath, while online mode uses
 * DownloadComponent, which reuses a local copy when present and otherwise checks the server and
 * downloads. Container packages have their manifest signature checked against the selected
 * version's public key and are then extracted. The first failing component ends the loop and the
 * task yields false.
 */
using JaldeMex.Installer.Cryptography;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.Extractor;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Utilities;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Handles offline/online download stuff, tests for existing local files,
    /// </summary>
    public class DownloadHandler : IDisposable
    {
        private readonly ComponentService _componentService;
        private readonly IDownloadService _downloadService;
        private readonly IProductHandler _productHandler;
        private readonly IProductService _productService;

        /// <summary>
        /// The handler keeps the services it is given; Dispose later disposes the download service
        /// passed here.
        /// </summary>
        public DownloadHandler
        (ComponentService componentService, IDownloadService downloadService, IProductHandler productHandler, IProductService productService)
        {
            _componentService = componentService;
            _downloadService = downloadService;
            _productHandler = productHandler;
            _productService = productService;
        }

        /// <summary>
        /// To subscribe the events of download service class
        /// </summary>
        public void SubscribeEvents()
        {
            // Forwards download progress to the component service until UnsubscribeEvents removes
            // it; calling this twice without unsubscribing adds the handler twice, so each
            // progress event would be forwarded twice.
            _downloadService.DownloadProgressValueChangedEvent += _componentService.RaiseDownloadProgressStartEvent;
        }

        /// <summary>
        /// To unsubscribe the events of download service class
        /// </summary>
        public void UnsubscribeEvents()
        {
            _downloadService.DownloadProgressValueChangedEvent -= _componentService.RaiseDownloadProgressStartEvent;
        }

        /// <summary>
        /// To reset the cancellation status
        /// </summary>
        public void ResetCancellationStatus()
        {
            _downloadService.ResetCancellationStatus();
        }

        public void Dispose()
        {
            // Only the download service is disposed; the other injected services are left alone.
            _downloadService.Dispose();
        }

        /// <summary>
        /// Start downloading the components
        /// </summary>
        /// <param name="selectedProductLabel">Selected product label for downloading</param>
        /// <returns></returns>
        public Task<bool> StartDownload(string selectedProductLabel)
        {
            try
            {
                // Exceptions thrown inside the delegate, such as the ComponentServiceException
                // below, are stored in the returned task and surface when its result is awaited or
                // read, not in this method's catch.
                return Task<bool>.Factory.StartNew(() =>
                {
                    // Each component's outcome is written to its ComponentFileResponse; components
                    // after the first failure are not touched.
                    for (var index = 0; index < _componentService.InstallableComponents.Count; index++)
                    {
                        InstallerProductConfiguration selectedProduct;
                        // The product is looked up again on every iteration: first among the
                        // handler's available products by label, then among the versions of the
                        // service's selected product. If neither has the label, the task faults
                        // with ComponentServiceException.
                        if (_productHandler.AvailableProducts.Count(x => x.Label.Equals(selectedProductLabel)) > 0)
                        {
                            selectedProduct = _productHandler.AvailableProducts.First(x => x.Label.Equals(selectedProductLabel));
                        }
                        else if (_productService.GetVersionList(_productService.SelectedProduct.Id).Count(x => x.Label.Equals(selectedProductLabel)) > 0)
                        {
                            selectedProduct = _productService.GetVersionList(_productService.SelectedProduct.Id).First(x => x.Label.Equals(selectedProductLabel));
                        }
                        else
                        {
                            throw new ComponentServiceException(Properties.Resources.SelectedProductOrVersionIsNotAvailable);
                        }


                        // Every source mode other than Online takes this local-file branch, and no
                        // download happens in it.
                        if (_productService.SourceMode != SourceMode.Online)
                        {
                            var componentFilePath = GetComponentFilePath(selectedProduct, _componentService.InstallableComponents[index]);
                            // An empty path means neither the local repository nor the global
                            // repository holds the file; the response carries a
                            // FileNotFoundException.
                            if (string.IsNullOrEmpty(componentFilePath))
                            {
                                _componentService.InstallableComponents[index].ComponentFileResponse =
                                    new ComponentFileResponse(false, string.Empty, new FileNotFoundException(Properties.Resources.UnableToFindComponentToProceedFurther));

                                return false;

                            }
                            // Progress is reported as 100 percent and Downloaded at once because
                            // the file is already on disk.
                            _componentService.RaiseDownloadProgressStartEvent(this, new DownloadProgressEventArgs(100, Utility.GetTranslatedComponentNameForCurrentlySelectedLanguage(_componentService.InstallableComponents[index]), 0, DownloadStatus.Downloaded));
                            if (_componentService.InstallableComponents[index].IsContainerValvilia)
                            {
                                var valviliaPackageInformation = JaldeMex.Installer.Data.Structures.ComponentInfo
                                    .ReadManifestFromString(ZipHandler.GetManifest(new FileInfo(componentFilePath)));
                                // The event is raised only when the signature check fails. A
                                // handler returning false rejects the component with a
                                // SignatureException; true accepts it and extraction continues.
                                if (!Signing.ValidateXmlSignatureOfXmlString(valviliaPackageInformation.Manifest, _productService.SelectedVersion.PublicKey) &&
                                    !_componentService.RaiseWrongChecksumOrSignatureEvent(this, new WrongChecksumOrSignatureEventArgs(valviliaPackageInformation.Name)))
                                {
                                    _componentService.InstallableComponents[index].ComponentFileResponse =
                                        new ComponentFileResponse(false, string.Empty, new SignatureException(string.Format(Properties.Resources.SignatureOfCmponentNotCorrect, valviliaPackageInformation.Name)));
                                    return false;
                                }
                                _componentService.ExtractContainerValvilia(componentFilePath);
                                // Deletes the directory under the all-users temp path that carries
                                // the package file's name.
                                Utility.DeleteDirectory(Path.Combine(SpecialFolders.TempPathAllUsers.FullName, Path.GetFileName(componentFilePath)));
                            }

                            _componentService.InstallableComponents[index].ComponentFileResponse =
                                new ComponentFileResponse(true, componentFilePath, null);
                        }
                        else
                        {
                            // Paused is raised before the cancellation check, so a cancelled run
                            // reports Paused then Canceled, and an active one Paused then Running.
                            _componentService.RaiseDownloadAction(index, InstallerAction.Downloading, InstallerStatus.Paused);
                            if (_componentService.IsActionCancelled())
                            {
                                _componentService.RaiseDownloadAction(index, InstallerAction.Downloading, InstallerStatus.Canceled);

                                return false;
                            }

                            _componentService.RaiseDownloadAction(index, InstallerAction.Downloading, InstallerStatus.Running);
                            var componentFileResponse = DownloadComponent(selectedProduct, _componentService.InstallableComponents[index]);
                            // The signature check needs a file; a failed download has an empty
                            // path and goes straight to storing its response.
                            if (_componentService.InstallableComponents[index].IsContainerValvilia && !string.IsNullOrEmpty(componentFileResponse?.Path))
                            {
                                var valviliaPackageInformation = JaldeMex.Installer.Data.Structures.ComponentInfo
                                    .ReadManifestFromString(ZipHandler.GetManifest(new FileInfo(componentFileResponse.Path)));

                                if (!Signing.ValidateXmlSignatureOfXmlString(valviliaPackageInformation.Manifest, _productService.SelectedVersion.PublicKey))
                                {
                                    // The downloaded file is deleted only when the user declines
                                    // the bad signature; a failed delete is only logged and the
                                    // result stays false.
                                    if (!_componentService.RaiseWrongChecksumOrSignatureEvent(this, new WrongChecksumOrSignatureEventArgs(valviliaPackageInformation.Name)))
                                    {
                                        if (_productService.SourceMode == SourceMode.Online)
                                        {
                                            try
                                            {
                                                File.Delete(componentFileResponse.Path);
                                            }
                                            catch (Exception ex)
                                            {
                                                UpdateLog.Info("failed to delete file " + ex.Message + "\n" + ex.StackTrace);
                                            }
                                        }

                                        componentFileResponse =
                                            new ComponentFileResponse(false, string.Empty, new SignatureException(string.Format(Properties.Resources.SignatureOfCmponentNotCorrect, valviliaPackageInformation.Name)));
                                        _componentService.InstallableComponents[index].ComponentFileResponse = componentFileResponse;
                                        return false;
                                    }
                                    // Accepting a wrong signature is logged, and extraction
                                    // proceeds as for a valid one.
                                    UpdateLog.Info("User ignored wrong signature of component " + valviliaPackageInformation.Label);
                                }

                                _componentService.ExtractContainerValvilia(componentFileResponse.Path);
                                // Here the temp directory is looked up under an ESMEI subfolder of
                                // the all-users temp path.
                                Utility.DeleteDirectory(Path.Combine(SpecialFolders.TempPathAllUsers.FullName, "ESMEI", Path.GetFileName(componentFileResponse.Path)));
                            }

                            _componentService.InstallableComponents[index].ComponentFileResponse = componentFileResponse;



                            // A response reporting no existing file ends the whole run with false;
                            // the response is already stored on the component for the caller to
                            // inspect.
                            if (componentFileResponse != null && !componentFileResponse.IsFileExisted)
                            {
                                return false;
                            }
                        }
                    }
                    return true;
                });
            }
            catch (Exception ex)
            {
                // Inner exception details are logged first, and the inner exception is rethrown
                // when present so the caller sees the underlying cause.
                UpdateLog.Error(ex.InnerException?.Message + System.Environment.NewLine + ex.InnerException?.StackTrace);
                UpdateLog.Error(ex.Message + System.Environment.NewLine + ex.StackTrace);
                throw ex.InnerException ?? ex;
            }
        }

        /// <summary>
        /// Download the valvilia container for installation
        /// </summary>
        /// <param name="product">Selected product to download</param>
        /// <param name="componentDto">component to download</param>
        /// <returns></returns>
        private ComponentFileResponse DownloadComponent(InstallerProductConfiguration product, ComponentInfo componentDto)
        {
            // Counts failed server reachability probes.
            var countOfAttempts = 0;
            var componentDisplayName = componentDto.Name;
            string componentRelativeRemotePath;
            // A missing ProductSpecification is filled in on the passed product, so later
            // iterations see it set. In that case the relative path omits the product Id;
            // otherwise it is Id, the specification's directory and ValviliaFile, e.g. p1, specs
            // and a.valvilia combined in that order.
            if (product.ProductSpecification == null)
            {
                product.ProductSpecification = _productHandler.GetProductSpecificationFilePath(product.InstallationPath, product.Label);
                componentRelativeRemotePath = Path.Combine(Path.GetDirectoryName(product.ProductSpecification),
                    componentDto.ValviliaFile);
            }
            else
            {
                componentRelativeRemotePath = Path.Combine(product.Id, Path.GetDirectoryName(product.ProductSpecification),
                                    componentDto.ValviliaFile);
            }

            var componentGlobalRepositoryLocalPath = new Uri(GetComponentGlobalRepositoryPath(componentDto.Label));
            Uri componentLocalPath;
            // Offline installs mirror the remote layout under the local repository; other installs
            // place the file directly in the default path by its file name.
            if (_productService.InstallationType == InstallationType.Offline)
            {
                componentLocalPath = new Uri(Path.Combine(_productService.LocalRepositoryPathUri.LocalPath, componentRelativeRemotePath));
            }
            else
            {
                componentLocalPath = new Uri(Path.Combine(_productService.DefaultPathUri.LocalPath, componentDto.ValviliaFile));
            }
            // The remote address resolves the same relative path against the server URI.
            var componentRemotePath = new Uri(_downloadService.GetServerUri(), componentRelativeRemotePath);

            // An existing file short-circuits the download. The global repository copy counts only
            // for non-offline installs, but whenever it exists it is returned in preference to the
            // local file.
            if (File.Exists(componentLocalPath.LocalPath) ||
                (_productService.InstallationType != InstallationType.Offline && File.Exists(componentGlobalRepositoryLocalPath.LocalPath)))
            {
                return new ComponentFileResponse(true,
                    File.Exists(componentGlobalRepositoryLocalPath.LocalPath)
                        ? componentGlobalRepositoryLocalPath.LocalPath
                        : componentLocalPath.LocalPath,
                    null);

            }
            if (!File.Exists(componentLocalPath.LocalPath))
            {
                // Polls reachability once a second. Cancellation, or more than 120 failed probes,
                // returns a failure carrying a WebException; the counter reaches 121 on the 121st
                // failure, after about 121 seconds.
                while (!_downloadService.GetServerResponse())
                {
                    Thread.Sleep(1000);
                    countOfAttempts++;
                    if (_componentService.IsCancelAction || countOfAttempts > 120)
                    {
                        return new ComponentFileResponse(false, String.Empty,
                            new WebException(Properties.Resources.InternetConnectionNotAvailable));
                    }
                }
                // The specific file must exist on the server before downloading; otherwise the
                // failure names the component and its label.
                if (!_downloadService.GetServerResponse(componentRemotePath))
                {
                    return new ComponentFileResponse(false, String.Empty,
                            new FileNotFoundException(Properties.Resources.FollowingFileIsNotavailableOnServer + componentDisplayName + " (" + componentDto.Label + ")"));
                }
            }
            // The download writes to componentLocalPath, so a successful response points there
            // rather than to the global repository.
            var downloadFileState = _downloadService.StartDownload(componentRemotePath,
                componentLocalPath, Utility.GetTranslatedComponentNameForCurrentlySelectedLanguage(componentDto));

            if (downloadFileState.IsFileReadyToUse)
            {
                return new ComponentFileResponse(true, componentLocalPath.LocalPath, null);
            }

            // A cancelled download gets a TaskCanceledException; any other unfinished state is
            // reported as a network failure.
            if (downloadFileState.IsProcessCanceled)
            {
                return new ComponentFileResponse(false, string.Empty,
                            new TaskCanceledException("Current Action cancelled by user"));
            }

            return new ComponentFileResponse(false, string.Empty,
                new WebException(Properties.Resources.UnableToDownloadTheFileDueToNetworkIssues));
        }

        /// <summary>
        /// Returns the global repository path of the component
        /// </summary>
        /// <param name="componentLabel">Component which needs path</param>
        /// <returns></returns>
        private static string GetComponentGlobalRepositoryPath(string componentLabel)
        {
            // Global repository files are named by component label plus the .valvilia extension,
            // independent of ValviliaFile.
            return Path.Combine(SpecialFolders.GlobalRepositoryPath.FullName, componentLabel + ".valvilia");
        }

        /// <summary>
        ///     Returns the component file path of the given component
        /// </summary>
        /// <param name="selectedProduct">component product info</param>
        /// <param name="component">component for which path needs to retrieve</param>
        private string GetComponentFilePath(InstallerProductConfiguration selectedProduct,
            ComponentInfo component)
        {
            string componentFilePath;
            Uri componentLocalPath = null;
            // Without a ValviliaFile name the local repository is skipped; File.Exists returns
            // false for the null path, so the lookup falls through to the global repository.
            if (!string.IsNullOrEmpty(component.ValviliaFile))
            {
                // Unlike DownloadComponent, this path always includes the product Id after the
                // local repository root.
                componentLocalPath =
                    new Uri(Path.Combine(_productService.LocalRepositoryPathUri.LocalPath,
                        selectedProduct.Id, Path.GetDirectoryName(selectedProduct.ProductSpecification)
                        , component.ValviliaFile));
            }

            var componentGlobalRepositoryLocalPath = new Uri(GetComponentGlobalRepositoryPath(component.Label));

            // The local repository copy takes precedence over the global one; an empty string
            // tells the caller that neither holds the file.
            if (File.Exists(componentLocalPath?.LocalPath))
            {
                componentFilePath = componentLocalPath?.LocalPath;
            }
            else if (File.Exists(componentGlobalRepositoryLocalPath.LocalPath))
            {
                componentFilePath = componentGlobalRepositoryLocalPath.LocalPath;
            }
            else
            {
                componentFilePath = string.Empty;
            }

            return componentFilePath;
        }
    }
}
