/*
 * Drives the removal and installation of a product's components, with progress and cancellation
 * reported through the shared ComponentService. Callers pick components by label or name, or take
 * every eligible one for a full install. ExecuteComponents then checks architecture, the .NET 3.5
 * need and disk space, records pending actions, and runs uninstallation before installation.
 * StartInstallation waits for each component's download result, checks its SHA-256, extracts it
 * and installs it through the MSI handler or the basic handler, while help for the selected
 * languages installs on a parallel task. Product state is kept both in the in-memory product list
 * and in the database, and SubscribeEvents must run first for handler progress to reach the
 * component service.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using JaldeMex.Installer.Cryptography;
using JaldeMex.Installer.Data;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.DiskSpace;
using JaldeMex.Installer.Engine.MsiSeviceHandler;
using JaldeMex.Installer.Engine.OnlineHelp;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Engine.Properties;
using JaldeMex.Installer.Engine.RequiredComponents;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Utilities;
using JaldeMex.Installer.WindowsApi;
using MsiError = JaldeMex.Installer.WindowsApi.WindowsApi.Msi.MSI_ERROR;

#endregion

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    ///     Called in order to install or uninstall components of a given product
    /// </summary>
    public class InstallUninstallHandler : IDisposable
    {
        /// <summary>
        /// Every collaborator except _installComponentHandler is injected. The component service
        /// holds the shared InstallableComponents and UnInstallableComponents lists, the cancel
        /// state and the events that every method here raises.
        /// </summary>
        private readonly ComponentService _componentService;
        private readonly DatabaseService _databaseService;
        private readonly IProductHandler _productHandler;
        private readonly IProductService _productService;
        private readonly BasicComponentHandler _basicComponentHandler;
        private readonly IOnlineHelpService _onlineHelpService;
        /// <summary>
        /// Built in the constructor rather than injected. MSI installs and uninstalls go through
        /// it, while components without an upgrade code or product code use _basicComponentHandler.
        /// </summary>
        private readonly MsiInstallerComponentHandler _installComponentHandler;
        private readonly AddOnHandler _addOnHandler;

        public InstallUninstallHandler(ComponentService componentService, IProductHandler productHandler,
            IProductService productService, DatabaseService databaseService, BasicComponentHandler basicComponentHandler,
            IOnlineHelpService onlineHelpService, AddOnHandler addOnHandler)
        {
            _componentService = componentService;
            _productHandler = productHandler;
            _productService = productService;
            _databaseService = databaseService;
            _basicComponentHandler = basicComponentHandler;
            _installComponentHandler = new MsiInstallerComponentHandler();
            _onlineHelpService = onlineHelpService;
            _addOnHandler = addOnHandler;
        }

        /// <summary>
        ///     Called to subscribe the event handler for the msi installer progress
        /// </summary>
        public void SubscribeEvents()
        {
            // Forwards MSI and basic-handler progress to the component service. Adding with += on
            // an event does not skip duplicates, so calling this twice without UnsubscribeEvents
            // reports each progress step twice.
            _installComponentHandler.MsiInstallerProgressStartEvent +=
                _componentService.MsiInstallerProgressStartEvent;
            _installComponentHandler.MsiProgressEvent += _componentService.InstallComponentHandler_MsiProgressEvent;
            _basicComponentHandler.InstallerProgressStartEvent +=
                _componentService.BasicComponentHandler_InstallerProgressStartEvent;
        }

        /// <summary>
        ///     Called to unsubscribe the event handler for the msi installer progress
        /// </summary>
        public void UnsubscribeEvents()
        {
            // Removes the same three handlers that SubscribeEvents adds. Removing a handler that
            // was never added has no effect on a C# event.
            _installComponentHandler.MsiInstallerProgressStartEvent -=
                _componentService.MsiInstallerProgressStartEvent;
            _installComponentHandler.MsiProgressEvent -= _componentService.InstallComponentHandler_MsiProgressEvent;
            _basicComponentHandler.InstallerProgressStartEvent -=
                _componentService.BasicComponentHandler_InstallerProgressStartEvent;
        }

        /// <summary>
        ///     Called in order to perform the full installation of a given product
        /// </summary>
        /// <param name="label"></param>
        public void InstallFullProduct(string label)
        {
            //select all the components
            foreach (var component in _productHandler.AvailableProducts.First(x => x.Label.Equals(label))
                .Components)
                if (!component.IsInstalled)
                    if (component.LocalOfferId == null || component.IsLocalOfferCodeUnlocked)
                        if (!component.IsAddOn)
                            _componentService.SelectComponent(label, component.Label, true);

            //install the selected components
            ExecuteComponents(label);
        }

        /// <summary>
        ///     Called in order to perform the installation of a components of a given product
        /// </summary>
        /// <param name="productLabel"></param>
        /// <param name="latestComponentsToInstall"></param>
        public void InstallLatestComponents(string productLabel,
            IEnumerable<string> latestComponentsToInstall, SortType sortType)
        {
            // Selection runs first with the latest-version flag set. The count check then reads
            // the recomputed installable list, so a null list, or a request whose components are
            // all installed already, ends in the exception below instead of an empty run.
            // Exceptions from selection, such as an unknown or locked component, propagate
            // unwrapped.
            AddLatestComponentsToInstallationList(productLabel, latestComponentsToInstall, sortType,
                true);
            //install the selected components
            if (_componentService.GetInstallableComponents(productLabel).Count > 0)
                ExecuteComponents(productLabel);
            else
                throw new ComponentServiceException(Resources.InstallationNotPossibleMaybeAlreadyInstalled);
        }

        /// <summary>
        /// Marks each requested component for installation on the component service. With
        /// SortType.Name the entry is matched against trimmed names and the newest wins by Version,
        /// then Build, e.g. 2.0 build 5 and 2.1 build 1 yield 2.1. Otherwise it is matched against
        /// labels and the first match is used. An unknown entry throws, and an installed best match
        /// is skipped without error.
        /// </summary>
        private void AddLatestComponentsToInstallationList(string productLabel,
            IEnumerable<string> latestComponentsToInstall, SortType sortType, bool useLatestVersionComponents)
        {
            //select all the components
            var availableComponents = _productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel))
                .Components;

            // A null list selects nothing; InstallLatestComponents then fails on its count check.
            if (latestComponentsToInstall != null)
                foreach (var component in latestComponentsToInstall)
                {
                    var availableComponent = (sortType.Equals(SortType.Name)
                        ? availableComponents.Where(c => c.Name.Trim() == component.Trim())
                            .OrderByDescending(c => c.Version).ThenByDescending(c => c.Build)
                            .Select(c => c)
                            .ToList()
                        : availableComponents.Where(c => c.Label.Trim() == component.Trim()).Select(c => c)
                            .ToList());
                    if (availableComponent.Count > 0)
                    {
                        // A match tied to a local offer code that is not unlocked gets the same
                        // does-not-exist message as a name with no match at all. One such entry
                        // among several versions is enough to reject the request.
                        if (availableComponent.Count(c => c.LocalOfferId != null && !c.IsLocalOfferCodeUnlocked) > 0)
                            throw new ComponentServiceException(Resources.FollowingComponentDoesNotExist + component);
                        // Only the best-ranked match is considered. If it is already installed,
                        // older versions in the list are not selected either.
                        if (!availableComponent[0].IsInstalled)
                            _componentService.SelectComponent(productLabel, availableComponent[0].Label,
                                useLatestVersionComponents);
                    }
                    else
                    {
                        throw new ComponentServiceException(Resources.FollowingComponentDoesNotExist + component);
                    }
                }
        }
        
        /// <summary>
        ///     Called in order to install a single components of a given product using msiexec
        /// </summary>
        /// <param name="productLabel"></param>
        /// <param name="component"></param>
        public void InstallSingleComponent(string productLabel, ComponentInfo component)
        {
            // First throws InvalidOperationException when no product has this label.
            var selectedProduct = _productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel));

            UpdateLog.Info("Installation started: " + component.Label);

            // A component without an upgrade code is not installed through MSI. It goes to the
            // basic handler, which needs the repository service running.
            if (component.UpgradeCode == null)
            {
                StartRepositoryService(selectedProduct);
                // One retry only: on any exception the unpacked files are removed and extracted
                // again before a second attempt. An exception from the second attempt propagates
                // to the caller.
                try
                {
                    _basicComponentHandler.Install(selectedProduct, component);
                }
                catch (Exception)
                {
                    UpdateLog.Error("Retrying installation process: " + component.Name);
                    //unpacked files are deleted
                    Utility.DeleteDirectory(component.UnpackedDirectoryPath);
                    //unpacked files are prepared again
                    _componentService.StartExtraction(component);
                    _basicComponentHandler.Install(selectedProduct, component);
                }
            }
            else
            {
                // The MSI path reports failure through the returned error code rather than by
                // throwing.
                var result = _installComponentHandler.Install(selectedProduct, component);

                // The retry runs when the first result is not a success code, and also when the
                // component service has set RetryInstallation even though the first result
                // succeeded. Both retry settings are reset after the second attempt.
                if (_componentService.RetryInstallation == false &&
                    (result == MsiError.ErrorSuccess
                    || result == MsiError.ErrorSuccessRebootRequired))
                {
                    //Success
                }
                else
                {
                    UpdateLog.Error("Retrying installation process: " + component.Name);
                    //unpacked files are deleted
                    Utility.DeleteDirectory(component.UnpackedDirectoryPath);
                    //unpacked files are prepared again
                    _componentService.StartExtraction(component);

                    result = _installComponentHandler.Install(selectedProduct, component);
                    _componentService.RetryInstallation = false;
                    _componentService.RetryInstallationCount = 0;
                }

                // Only the last attempt's result counts. Success with reboot sets
                // IsRebootRequired, which InstallComponents later gathers into one event, and any
                // other non-success code is logged and thrown.
                component.IsRebootRequired = result == MsiError.ErrorSuccessRebootRequired;
                // In the case of reboot required = true and product gets installed successfully 
                if (result == MsiError.ErrorSuccessRebootRequired ||
                    result == MsiError.ErrorSuccess)
                {
                }
                else
                {
                    UpdateLog.Error("Msi error result: " + result);
                    throw new MsiInstallerException(result);
                }
            }

            // Marks the entry with the same label in the product's own list, which First requires
            // to exist. The pending Install action recorded by ExecuteComponents is deleted last,
            // so it stays in the database if any step above throws.
            selectedProduct.Components.First(x => x.Label == component.Label).IsInstalled = true;
            _databaseService.DeletePendingAction(component.Label, InstallerAction.Install);
        }

        /// <summary>
        ///     Called in order to install the currently selected components of a given product.
        ///     Dependencies are added.
        /// </summary>
        /// <param name="productLabel"></param>
        /// <param name="installerActionType"></param>
        public void InstallComponents(string productLabel, ProductInstallerActionType installerActionType)
        {
            // The started event carries the current count of the installable list, so that list
            // must already be filled, as ExecuteComponents does, before this runs.
            _componentService.InstallationStarted(this,
                new InstallationStartEventArgs(true, _componentService.InstallableComponents.Count));

            try
            {
                var selectedProduct = _productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel));

                // Logging only. A failure here, e.g. string.Join throwing on a null
                // SelectedLanguages, must not stop the installation.
                try
                {
                    UpdateLog.Info("selected installation path application (x64): " + selectedProduct.InstallDirX64);
                    UpdateLog.Info("selected installation path application (x86): " + selectedProduct.InstallDirX86);
                    UpdateLog.Info("selected installation path help: " + selectedProduct.OnlineHelpDownloadPath);
                    UpdateLog.Info("selected installation drive additional components: " +
                                   selectedProduct.InstallationDriveAdditionalComponents);
                    UpdateLog.Info("selected languages: " +
                                   string.Join(", ", selectedProduct.SelectedLanguages));
                    UpdateLog.Info("Installer version: " + MsiHandlerUtilityMethods.GetMeiInstalledVersion());
                }
                catch (Exception)
                {
                    // Ignored.
                }

                try
                {
                    // Downloads are started before the install loop, which waits for each
                    // component's file in turn, so downloading and installing overlap.
                    _componentService.StartDownload(selectedProduct.Label);
                    StartInstallation(selectedProduct, installerActionType);
                }
                catch (Exception e)
                {
                    // GetBaseException walks to the innermost exception, so the message reported
                    // is the root cause rather than the AggregateException or wrapper above it.
                    e = e.GetBaseException();
                    UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                    throw new ComponentServiceException(e.Message, e);
                }

                // Reports in one event every installable component whose last install asked for a
                // reboot.
                if (_componentService.InstallableComponents.Any(c => c.IsRebootRequired))
                    _componentService.RaiseRebootRequiredComponentEvent(_componentService,
                        new RebootRequiredEventArgs(
                            _componentService.InstallableComponents.Where(c => c.IsRebootRequired)
                                .Select(component => component).ToList()));
            }
            catch (Exception e)
            {
                // Every failure leaves as ComponentServiceException; those from the inner try
                // arrive already wrapped and are wrapped a second time.
                UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                throw new ComponentServiceException(e.Message, e);
            }
            finally
            {
                // Version information is written even when installation fails, so it reflects what
                // did get installed. Errors here are only logged so they cannot replace an
                // exception already propagating.
                try
                {
                    _productHandler.WriteVersionInstallationInformationForSesu();
                    _basicComponentHandler.Dispose();
                }
                catch (Exception e)
                {
                    UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                }
            }
        }

        /// <summary>
        ///     Called to install components
        /// </summary>
        /// <param name="productLabel"></param>
        private void StartInstallation(string productLabel)
        {
            // Installation after the uninstall pass always counts as a change to an existing
            // product, which makes StartInstallation raise the completed event.
            InstallComponents(productLabel, ProductInstallerActionType.ModifyingExistedProduct);
        }

        /// <summary>
        ///     Called to install components
        /// </summary>
        /// <param name="selectedProduct"></param>
        /// <param name="installerActionType"></param>
        private void StartInstallation(InstallerProductConfiguration selectedProduct,
            ProductInstallerActionType installerActionType)
        {
            // Help for the selected languages installs on a separate task alongside the components
            // and is joined in the finally of the component task.
            Task helpInstallation;
            try
            {
                helpInstallation = Task.Factory.StartNew(() =>
                {
                    _onlineHelpService.InstallLanguageSpecificHelp(_onlineHelpService
                        .SelectedLanguagesForInstallation);
                });
            }
            catch (Exception e)
            {
                // This catch only covers starting the task. Exceptions thrown inside the task
                // surface later, when it is waited on.
                throw e.InnerException ?? e;
            }

            try
            {
                // The component loop runs on a task, but Wait blocks until it ends, so the call
                // stays synchronous for callers. Wait wraps failures in AggregateException, which
                // the final catch unwraps.
                Task.Factory.StartNew(() =>
                {
                    // Holds the name of the component in progress for error messages. It stays
                    // empty if the list is empty or the failure comes before the first component.
                    var currentInstallComponent = string.Empty;
                    try
                    {
                        // Count is read on every pass, so the loop follows the current contents of
                        // the shared installable list.
                        for (var index = 0; index < _componentService.InstallableComponents.Count; index++)
                        {
                            // The first listed component is handled as the product's base. Before
                            // it, a product not yet installed gets the local repository as
                            // installation path and status false in the database; after it
                            // completes, the product is marked installed.
                            if (index == 0)
                            {
                                if (!selectedProduct.IsInstalled)
                                {
                                    _productHandler.AvailableProducts.First(x => x.Label.Equals(selectedProduct.Label))
                                            .InstallationPath =
                                        _productService.LocalRepositoryPathUri.LocalPath;
                                    _databaseService.UpdateProductStatus(selectedProduct, false,
                                        _productService.LocalRepositoryPathUri.LocalPath);
                                }
                            }

                            currentInstallComponent = _componentService.InstallableComponents[index].Name;
                            // Blocks until this component's download has produced either a file or
                            // an error.
                            WaitUntilComponentIsReadyToUse(index);

                            // A cancelled download ends the whole loop. Return still runs the
                            // finally, which waits for help and may raise the completed event.
                            if (_componentService.InstallableComponents[index].ComponentFileResponse?.Exception
                                    ?.GetType() ==
                                typeof(TaskCanceledException))
                            {
                                _componentService.RaiseInstallAction(index, InstallerAction.Extract,
                                    InstallerStatus.Canceled);
                                return;
                            }

                            // Paused is raised before Running so the step shows as pending while
                            // the cancel flag is checked.
                            _componentService.RaiseInstallAction(index, InstallerAction.Extract,
                                InstallerStatus.Paused);

                            if (_componentService.IsActionCancelled())
                            {
                                _componentService.RaiseInstallAction(index, InstallerAction.Extract,
                                    InstallerStatus.Canceled);
                                return;
                            }

                            // Components flagged IsContainerValvilia have no file verified,
                            // extracted or installed here; only their status is updated.
                            if (_componentService.InstallableComponents[index].IsContainerValvilia)
                            {
                                UpdateContainerValviliaInstallationStatus(_componentService.InstallableComponents[index]
                                    .Label);
                            }
                            else
                            {
                                _componentService.RaiseInstallAction(index, InstallerAction.Extract,
                                    InstallerStatus.Running);

                                //verify certificate for the file which is going to be installed (only for msi installers)
                                var component = _componentService.InstallableComponents[index];
                                // A missing checksum is copied from the product component list
                                // entry with the same label, if there is one. Otherwise Sha256
                                // stays null and is passed to validation as is.
                                if (component.Sha256 == null && _productService.ProductComponentList.ComponentList
                                        .Count(x => x.Label.Equals(component.Label)) > 0)
                                    component.Sha256 = _productService.ProductComponentList.ComponentList
                                        .First(x => x.Label.Equals(component.Label)).Sha256;
                                if (!Signing.ValidateComponentChecksum(
                                    component.ComponentFileResponse
                                        .Path, component.Sha256))
                                {
                                    UpdateLog.Error("Expected checksum of " +
                                                    component.ComponentFileResponse.Path + " is : " +
                                                    component.Sha256 + "; actual checksum is: " +
                                                    Signing.GetComponentChecksum(component.ComponentFileResponse.Path));
                                    // Listeners decide whether a checksum mismatch is accepted. A
                                    // false result stops the installation, while a true one is
                                    // logged and the file is installed anyway.
                                    if (!_componentService.RaiseWrongChecksumOrSignatureEvent(this,
                                        new WrongChecksumOrSignatureEventArgs(
                                            _componentService.InstallableComponents[index]
                                                .Name)))
                                    {
                                        //delete component
                                        if (_productService.SourceMode == SourceMode.File && !component.IsAddOn &&
                                            File.Exists(_componentService.InstallableComponents[index]
                                                .ComponentFileResponse
                                                .Path))
                                        {
                                            // The file is deleted only in file source mode and
                                            // only for non-add-on components. A failed delete is
                                            // ignored so that the checksum exception below is
                                            // still the one thrown.
                                            try
                                            {
                                                File.Delete(_componentService.InstallableComponents[index]
                                                    .ComponentFileResponse.Path);
                                            }
                                            catch (Exception)
                                            {
                                                // ignored
                                            }
                                        }

                                        throw new ComponentServiceException(string.Format(Resources
                                                                                .SignatureOfCmponentNotCorrect,
                                                                            _componentService
                                                                                .InstallableComponents[index].Name));
                                    }

                                    UpdateLog.Info("User ignored wrong signature of component " +
                                                   _componentService.InstallableComponents[index].Label);
                                }

                                // prepare the file to be installed
                                _componentService.StartExtraction(index);

                                //Unpack the file
                                _componentService.InstallableComponents[index].UnpackedDirectoryPath = Path.Combine(
                                    _productService.DefaultPathUri.LocalPath,
                                    _componentService.InstallableComponents[index].Label);

                                // The install step repeats the Paused, cancel check, Running
                                // sequence of the extract step.
                                _componentService.RaiseInstallAction(index, InstallerAction.Install,
                                    InstallerStatus.Paused);

                                if (_componentService.IsActionCancelled())
                                {
                                    _componentService.RaiseInstallAction(index, InstallerAction.Install,
                                        InstallerStatus.Canceled);
                                    return;
                                }

                                // InstallSingleComponent relies on the UnpackedDirectoryPath set
                                // just above, because its retry deletes that directory and
                                // extracts into it again.
                                _componentService.RaiseInstallAction(index, InstallerAction.Install,
                                    InstallerStatus.Running);

                                //Install the File using MsiInstaller
                                InstallSingleComponent(selectedProduct.Label,
                                    _componentService.InstallableComponents[index]);

                                // A cancel seen here returns before this list marks the component
                                // installed, although InstallSingleComponent has already marked it
                                // in the product's list.
                                if (_componentService.IsActionCancelled())
                                {
                                    _componentService.RaiseInstallAction(index, InstallerAction.Install,
                                        InstallerStatus.Canceled);
                                    return;
                                }
                            }

                            // Runs once, after the first component finished without cancellation.
                            // It marks the product installed in memory and in the database, copies
                            // the basic product files locally and updates the help registry key
                            // for the selected version with false.
                            if (index == 0)
                            {
                                _productHandler.AvailableProducts.First(x => x.Label.Equals(selectedProduct.Label))
                                    .IsInstalled = true;
                                _databaseService.UpdateProductStatus(selectedProduct, true,
                                    _productService.LocalRepositoryPathUri.LocalPath);
                                _productHandler.ExtraBasicProductFilesToLocalDirectory();
                                _onlineHelpService.UpdateRegistryKey(_productService.SelectedVersion.Label,
                                    false);
                            }

                            // The entry is marked installed here, and the completed event counts
                            // these flags to decide whether everything succeeded.
                            _componentService.InstallableComponents[index].IsInstalled = true;
                            _componentService.InstallableComponents[index].IsInstall = false;
                        }

                        // Cleanup.
                        try
                        {
                            // Cleanup failures are only logged, because the components are already
                            // installed at this point.
                            if (_productService.SourceMode == SourceMode.File)
                            {
                                // After installation files from sesos can be deleted.
                                Utility.DeleteDirectory(Path.Combine(_productService.DefaultPathUri.LocalPath,
                                    "secos"));
                            }
                        }
                        catch (Exception deleteException)
                        {
                            UpdateLog.Error(deleteException.Message + "\n" + deleteException.StackTrace);
                        }
                    }
                    catch (WebException webException)
                    {
                        // Download errors get the current component name appended, so the message
                        // shows which file failed.
                        UpdateLog.Error(webException.Message + "\n" + webException.StackTrace);
                        throw new ComponentServiceException(webException.Message + ": " + currentInstallComponent,
                            webException);
                    }
                    catch (ComponentServiceException componentException)
                    {
                        // ComponentServiceException and SignatureException pass through unchanged;
                        // every other exception type is wrapped with the component name.
                        UpdateLog.Error(componentException.Message + "\n" + componentException.StackTrace);
                        throw;
                    }
                    catch (Cryptography.SignatureException signException)
                    {
                        UpdateLog.Error(signException.Message + "\n" + signException.StackTrace);
                        throw;
                    }
                    catch (Exception exception)
                    {
                        UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
                        throw new ComponentServiceException(
                            string.Format(Resources.InstallationWasNotSuccessfulForTheComponent, currentInstallComponent),
                            exception);
                    }
                    finally
                    {
                        // The help languages are installed beside the components; the action ends with both.
                        helpInstallation.Wait();
                        // The second flag is true when any installable component is not marked
                        // installed, e.g. 2 of 3 installed gives true. For other action types no
                        // completed event is sent here.
                        if (installerActionType == ProductInstallerActionType.ModifyingExistedProduct)
                            // Send UpdateCompleted event only in case of user requests manually
                            _componentService.InstallationCompleted(this, new InstallerActionCompletedEventArgs(true,
                                !(_componentService.InstallableComponents
                                      .Count(c => c.IsInstalled) ==
                                  _componentService.InstallableComponents.Count)));
                    }
                }).Wait();
            }
            catch (Exception e)
            {
                // Unwraps the AggregateException from Wait so callers receive the exception thrown
                // inside the task. Only the first inner exception is kept.
                throw e.InnerException ?? e;
            }
        }

        /// <summary>
        /// Takes the place of extract and install for a component flagged IsContainerValvilia. It
        /// reports extraction at 100, deletes the pending Install action and records the component
        /// as installed in the database.
        /// </summary>
        private void UpdateContainerValviliaInstallationStatus(string containerValviliaLabel)
        {
            _componentService.ExtractionStartEvent(this, new InstallerProgressEventArgs(100,
                InstallerAction.Extract, true));
            _databaseService.DeletePendingAction(containerValviliaLabel, InstallerAction.Install);
            _databaseService.UpdateContainerValviliaInstallationStatus(containerValviliaLabel, true);
        }

        private void WaitUntilComponentIsReadyToUse(int componentIndex)
        {
            // The download side fills ComponentFileResponse. This polls every 100 ms, first until
            // the response exists, then until it reports either a file or an exception.
            while (_componentService.InstallableComponents[componentIndex].ComponentFileResponse == null)
                Thread.Sleep(100);

            if (!_componentService.InstallableComponents[componentIndex].ComponentFileResponse.IsFileExisted &&
                _componentService.InstallableComponents[componentIndex].ComponentFileResponse.Exception == null)
                while (!_componentService.InstallableComponents[componentIndex].ComponentFileResponse.IsFileExisted &&
                       _componentService.InstallableComponents[componentIndex]
                           .ComponentFileResponse.Exception == null)
                    Thread.Sleep(100);

            // After the wait, a download that ended in an error is handled like one that had
            // already failed: a cancel returns, any other error is thrown.
            if (_componentService.InstallableComponents[componentIndex].ComponentFileResponse.IsFileExisted)
                return;
            else
            {
                // A cancelled download returns normally. The caller then finds the same
                // TaskCanceledException on the response and reports the cancel itself.
                if (_componentService.InstallableComponents[componentIndex].ComponentFileResponse.Exception.GetType() ==
                    typeof(TaskCanceledException)) return;
                // Any other download error is thrown as is and reaches the WebException or general
                // handler in StartInstallation.
                throw _componentService.InstallableComponents[componentIndex].ComponentFileResponse.Exception;
            }
        }

        /// <summary>
        ///     Called in order to uninstall a single components of a given product using msiexec or external uninstaller
        /// </summary>
        /// <param name="productLabel"></param>
        /// <param name="component"></param>
        public void UninstallSingleComponent(string productLabel, ComponentInfo component)
        {
            UpdateLog.Info("Uninstallation started: " + component.Label);

            var selectedProduct = _productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel));
            // The MSI uninstall receives this property string, built from the product's custom
            // install folder.
            var customInstallationFolder = "CUSTOMINSTALLATIONFOLDER =" + selectedProduct.CustomInstallFolder;
            // There are three kinds. IsContainerValvilia ones only change database status and may
            // remove an add-on, ones without a product code go to the basic handler, and the rest
            // are removed through MSI by product code.
            if (component.IsContainerValvilia)
            {
                _databaseService.UpdateContainerValviliaInstallationStatus(component.Label, false);
                //delete addon in the control panel to avoid detached files issue
                if (_productService.AddOnComponentList.Count(x => x.Label == component.Label) > 0 &&
                    _addOnHandler.IsAddOnDeletionPossible(productLabel, component.Label))
                {
                    // The add-on is deleted only if it appears in the add-on list and the add-on
                    // handler reports that deletion is possible.
                    _addOnHandler.DeleteAddOn(productLabel, component.Label);
                }
            }
            else if (component.ProductCode == null)
            {
                // Returns early when the database does not list this base component as installed.
                // The pending Uninstall action and the IsInstalled flag are then left unchanged.
                if (!_databaseService.IsBaseComponentInstalled(component.Label, selectedProduct.Label))
                    return;
                StartRepositoryService(selectedProduct);
                _basicComponentHandler.UnInstall(selectedProduct, component);
            }
            else
            {
                // Returns early in the same way when MSI finds no installed version for the
                // product code.
                if (!MsiHandler.GetInstalledVersion(component.ProductCode, out var installedVersion)) return;
                
                var result = _installComponentHandler.Uninstall(component, customInstallationFolder);
                // Handled like install: reboot-needed counts as success and sets IsRebootRequired,
                // while any other non-success code throws.
                component.IsRebootRequired = result == MsiError.ErrorSuccessRebootRequired;
                if (result == MsiError.ErrorSuccess ||
                    result == MsiError.ErrorSuccessRebootRequired)
                {
                }
                else
                {
                    throw new MsiInstallerException(result);
                }
            }

            // Unlike the install path, a component missing from the product's list is tolerated
            // here.
            if (selectedProduct.Components.Count(x => x.Label == component.Label) != 0)
                selectedProduct.Components.First(x => x.Label == component.Label)
                    .IsInstalled = false;
            // The pending Uninstall action is removed only after a successful uninstall.
            _databaseService.DeletePendingAction(component.Label, InstallerAction.Uninstall);
        }

        /// <summary>
        ///     Called in order to uninstall a given list of components of a given product.
        /// </summary>
        /// <param name="productLabel"></param>
        /// <param name="components"></param>
        /// <param name="sortType"></param>
        public void UninstallComponents(string productLabel,
            IEnumerable<string> components, SortType sortType)
        {
            // First throws if the product label is unknown.
            var availableComponents = _productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel))
                .Components;

            // A null list does nothing at all: no selection, no execution and no exception.
            if (components != null)
            {
                foreach (var component in components)
                {
                    // Matching works as for installation, except that names and labels are
                    // compared without trimming. By name, the newest version and build is taken.
                    var matchingComponents = (sortType.Equals(SortType.Name)
                        ? availableComponents.Where(c => c.Name == component).OrderByDescending(c => c.Version)
                            .ThenByDescending(c => c.Build)
                            .Select(c => c).ToList()
                        : availableComponents.Where(c => c.Label == component).Select(c => c)
                            .ToList());
                    if (matchingComponents.Count > 0)
                    {
                        // Only an installed best match is unselected, and an unknown entry throws
                        // before anything has run.
                        if (matchingComponents[0].IsInstalled)
                            _componentService.UnselectComponent(productLabel, matchingComponents[0].Label);
                    }
                    else
                    {
                        throw new ComponentServiceException(Resources.FollowingComponentDoesNotExist + component);
                    }
                }

                // Fails when nothing is left to remove, e.g. every requested component was already
                // uninstalled.
                if (_componentService.GetUnInstallableComponents(productLabel).Count > 0)
                    ExecuteComponents(productLabel);
                else
                    throw new ComponentServiceException(Resources.UninstallationIsNotPossibleReasons);
            }
        }

        /// <summary>
        ///     Called to uninstall components
        /// </summary>
        /// <param name="productLabel"></param>
        private void StartUninstallation(string productLabel)
        {
            // Skips when there are no components and the help list is empty. A null help list
            // makes the lifted comparison false, so the pass still runs in that case.
            if (_componentService.UnInstallableComponents.Count < 1 &&
                _onlineHelpService.SelectedLanguagesForUninstallation?.Count < 1)
                return;
            UninstallComponents(productLabel, ProductInstallerActionType.ModifyingExistedProduct);
        }

        /// <summary>
        ///     Called to remove components.
        /// </summary>
        /// <param name="productLabel"> product label to be processed for un-installation of its components</param>
        /// <param name="installerActionType"></param>
        public void UninstallComponents(string productLabel, ProductInstallerActionType installerActionType)
        {
            // Help deletion starts at once on its own task and is joined in the finally, after the
            // component loop.
            _componentService.UninstallationStarted(this, new UninstallationStartEventArgs(true));
            var helpDeletion = Task.Factory.StartNew(() => { _onlineHelpService.DeleteHelpFiles(_onlineHelpService
                .SelectedLanguagesForUninstallation); });

            var selectedProduct = _productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel));
            ComponentInfo currentComponent = null;

            try
            {
                UpdateLog.Info("selected components for uninstallation: " +
                               string.Join(", ", _componentService.UnInstallableComponents.Select(x => x.Label)
                                   .ToList()));
                UpdateLog.Info("Installer version: " + MsiHandlerUtilityMethods.GetMeiInstalledVersion());
            }
            catch (Exception)
            {
                // Ignored.
            }

            try
            {
                // Each component goes through Paused, a cancel check, Running, the uninstall and a
                // second cancel check. Its position is reported 1-based together with the list
                // count.
                for (var index = 0; index < _componentService.UnInstallableComponents.Count; index++)
                {
                    currentComponent = _componentService.UnInstallableComponents[index];
                    _componentService.RaiseUninstallActionStartEvent(this,
                        new InstallerActionEventArgs(
                            Utility.GetTranslatedComponentNameForCurrentlySelectedLanguage(currentComponent),
                            index + 1, _componentService.UnInstallableComponents.Count,
                            InstallerAction.Uninstall,
                            InstallerStatus.Paused));

                    if (_componentService.IsActionCancelled())
                    {
                        _componentService.RaiseUninstallActionStartEvent(this,
                            new InstallerActionEventArgs(
                                Utility.GetTranslatedComponentNameForCurrentlySelectedLanguage(currentComponent),
                                index + 1, _componentService.UnInstallableComponents.Count,
                                InstallerAction.Uninstall,
                                InstallerStatus.Canceled));
                        // Break rather than return, so the finally still updates product status
                        // and raises the completed event.
                        break;
                    }

                    _componentService.RaiseUninstallActionStartEvent(this,
                        new InstallerActionEventArgs(
                            Utility.GetTranslatedComponentNameForCurrentlySelectedLanguage(currentComponent),
                            index + 1, _componentService.UnInstallableComponents.Count,
                            InstallerAction.Uninstall,
                            InstallerStatus.Running));

                    UninstallSingleComponent(productLabel, currentComponent);

                    _componentService.UnInstallableComponents[index].IsInstalled = false;
                    _componentService.UnInstallableComponents[index].IsUninstall = false;

                    // Remove external components.
                    if (currentComponent.IsExternalComponent)
                    {
                        // External components are removed from the product's list once they are
                        // uninstalled.
                        selectedProduct.Components.Remove(currentComponent);
                    }

                    if (_componentService.IsActionCancelled())
                    {
                        _componentService.RaiseUninstallActionStartEvent(this,
                            new InstallerActionEventArgs(
                                Utility.GetTranslatedComponentNameForCurrentlySelectedLanguage(currentComponent),
                                index + 1, _componentService.UnInstallableComponents.Count,
                                InstallerAction.Uninstall,
                                InstallerStatus.Canceled));
                        break;
                    }
                    
                    // Fires once no component is left that is installed, can be uninstalled and
                    // has no corresponding product label; the key is then written with true.
                    if (selectedProduct.Components.Count(component => component.IsInstalled &&
                                                                      !_productHandler
                                                                          .IsComponentUnableToUninstall(component) &&
                                                                      string.IsNullOrEmpty(component
                                                                          .CorrespondingProductLabel)) == 0)
                    {
                        // Write the respective key in the registry.
                        _onlineHelpService.UpdateRegistryKey(selectedProduct.Label, true);
                    }
                }
            }
            catch (Exception e)
            {
                // Unlike installation, errors are rethrown unchanged after logging.
                UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                throw;
            }
            finally
            {
                try
                {
                    // Same as after installation: version information is written on every outcome,
                    // and errors are only logged.
                    _productHandler.WriteVersionInstallationInformationForSesu();
                    _basicComponentHandler.Dispose();
                }
                catch (Exception e)
                {
                    UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                }

                //Avoid leaving without the Application installed
                if (_productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel)).Components
                        .Count(c => c.IsInstalled) == 0 && _componentService.InstallableComponents.Count == 0)
                {
                    // The product counts as uninstalled only when none of its components is
                    // installed and this run has nothing waiting for installation.
                    _productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel)).IsInstalled = false;
                    _databaseService.UpdateProductStatus(selectedProduct, false,
                        _productService.LocalRepositoryPathUri.LocalPath);
                }

                // delay the completed message by a 1 second to avoid multiple popups
                Thread.Sleep(1000);
                // The completed event waits for help deletion. Because && binds tighter than ||,
                // it fires for a modification with nothing to install and no help to install, or
                // in any mode when components wait for installation and the action was cancelled.
                helpDeletion.Wait();

                //Send completed event after all the work is done
                if (installerActionType == ProductInstallerActionType.ModifyingExistedProduct
                    && (_componentService.InstallableComponents?.Count == 0 &&
                        _onlineHelpService.SelectedLanguagesForInstallation?.Count == 0)
                    || (_componentService.InstallableComponents?.Count > 0 &&
                        _componentService.IsCancelAction))
                    _componentService.UninstallationCompleted(this, new InstallerActionCompletedEventArgs(true,
                        !(_componentService.UnInstallableComponents
                              .Count(c => !c.IsInstalled) ==
                          _componentService.UnInstallableComponents.Count)));
            }
        }

        /// <summary>
        /// Central entry for a run: it validates the selection, then uninstalls and installs. The
        /// architecture and .NET 3.5 checks throw before the try, so their exceptions are not
        /// wrapped, and the selection cleanup and completed event in finally do not run for them.
        /// </summary>
        public void ExecuteComponents(string productLabel, bool ignoreCleanUpInstallerComponents = false)
        {
            var invalidComponents = _componentService.CheckArchitectureOfSelectedComponents(productLabel);
            if (invalidComponents.Count > 0)
            {
                UpdateLog.Error(Resources.ComputerArchtictureNotSuitableError +
                                string.Join(", ", invalidComponents));
                throw new ComponentServiceException(Resources.ComputerArchtictureNotSuitableError +
                                                    string.Join(", ", invalidComponents));
            }

            // Returns the selected components that need .NET 3.5; any such component blocks the
            // whole run.
            var netRequiredComponents = _componentService.GetSelectedComponentsWhichNeedDotNet35(productLabel);

            if (netRequiredComponents.Count > 0)
            {
                UpdateLog.Error(Resources.DotNetRequired +
                                string.Join(", ", netRequiredComponents.Select(x => x.Name)));
                throw new RequiredComponentException(Resources.DotNetRequired +
                                                     string.Join(", ", netRequiredComponents.Select(x => x.Name)));
            }
            
            try
            {
                UpdateLog.Info("Execute components; selected product: " + productLabel + "; source is "
                               + _productService.SourceMode);

                // A disk space failure throws DiskSpaceException inside the try, so callers
                // receive it wrapped in ComponentServiceException.
                if (_componentService.GetRequiredSpace().IsInstallationPossible)
                {
                    _componentService.RaiseExecutionStartedEvent();

                    // Unless told to keep them, both lists are rebuilt from the current selection,
                    // with dependencies of installed components added. With the flag set, whatever
                    // lists the service already holds are executed.
                    if (!ignoreCleanUpInstallerComponents)
                    {
                        _componentService.ClearInstallComponents();
                        _componentService.ClearUnInstallComponents();
                        _componentService.AutoSelectInstalledComponentsDependencies(productLabel);
                        _componentService.InstallableComponents =
                            _componentService.GetInstallableComponents(productLabel);
                        _componentService.UnInstallableComponents =
                            _componentService.GetUnInstallableComponents(productLabel);
                    }

                    // Pending actions are stored before any work. Each successful single install
                    // or uninstall deletes its own entry, so entries left after a failure mark
                    // unfinished components.
                    _componentService.AddPendingActions(productLabel);

                    //Logging.
                    UpdateLog.Info("Selected components for uninstallation: " +
                                   string.Join(", ", _componentService.UnInstallableComponents
                                       .Select(x => x.Label)));
                    UpdateLog.Info("Selected components for installation: " +
                                   string.Join(", ", _componentService.InstallableComponents
                                       .Select(x => x.Label)));
                    // Help language lists may be null and are logged only when present.
                    if (_onlineHelpService.SelectedLanguagesForInstallation != null)
                        UpdateLog.Info("selected help languages for installation: " +
                                        string.Join(", ", _onlineHelpService.SelectedLanguagesForInstallation));
                    if (_onlineHelpService.SelectedLanguagesForUninstallation != null)
                        UpdateLog.Info("selected help languages for uninstallation: " +
                                        string.Join(", ", _onlineHelpService.SelectedLanguagesForUninstallation));

                    //trigger the uninstallation first
                    StartUninstallation(productLabel);
                    //next trigger the installation after the uninstallation is done
                    StartInstallation(productLabel);
                }
                else
                {
                    throw new DiskSpaceException(Resources.InstallationIsNotPossibleDueToRequiredSpace);
                }
            }
            catch (Exception e)
            {
                // Every failure inside is wrapped once more, including those the install step has
                // already wrapped.
                UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                throw new ComponentServiceException(e.Message, e);
            }
            finally
            {
                try
                {
                    _basicComponentHandler.Dispose();
                }
                catch (Exception e)
                {
                    UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                }

                // Selection is cleaned up and the completed event raised on every path through the
                // try, whether it succeeded or failed.
                _componentService.CleanUpSelection(productLabel);
                _componentService.RaiseExecutionCompletedEvent(this);
            }
        }

        /// <summary>
        /// Returns at once if the basic handler finds the repository service running. A start
        /// failure is logged and wrapped in ComponentServiceException.
        /// </summary>
        internal void StartRepositoryService(InstallerProductConfiguration installerProductConfiguration)
        {
            _basicComponentHandler.CheckIfRepositoryServiceIsRunning();
            if (_basicComponentHandler.IsRepositoryServiceStarted)
                return;
            try
            {
                _basicComponentHandler.StartRepositoryService(installerProductConfiguration);
            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
                throw new ComponentServiceException(exception.Message, exception);
            }
        }

        /// <summary>
        /// Disposes the basic handler, which the install and uninstall paths also dispose in their
        /// finally blocks.
        /// </summary>
        public void Dispose()
        {
            _basicComponentHandler?.Dispose();
        }
    }
}
