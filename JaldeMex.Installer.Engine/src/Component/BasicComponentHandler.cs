/*
 * Installs and removes the installation items of a component through a repository service and a
 * handler object, and records in a database which component (source) and which product (target)
 * own each installed item. StartRepositoryService has to run first: it starts the service on a
 * worker task, waits for it, creates _baseValviliaHandler and sets IsRepositoryServiceStarted.
 * Install and UnInstall each wait for the service, build target configurations from the product
 * configuration and walk the component's items in order. For every item, BuildUniqueDatabaseKey
 * gives the key that both directions use to find the same database record. Progress goes out
 * through OnInstallerProgressValueChanged, which holds back values above 98 until the action is
 * completed.
 */
using JaldeMex.Installer.Data;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.MsiSeviceHandler;
using JaldeMex.Installer.Engine.Properties;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using JaldeMex.Installer.Utilities;
using JaldeMex.RepositoryService.Client;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace JaldeMex.Installer.Engine.Component
{

    /// <summary>
    /// Holds one handler object, created once the repository service has started, and uses it for
    /// every item install and uninstall; Dispose releases that handler.
    /// </summary>
    public class BasicComponentHandler : IBaseService, IDisposable
    {
        
        #region Class variables

        /// <summary>
        /// Injected through the constructor; it holds the source and target ownership records that
        /// decide how an uninstall removes each item.
        /// </summary>
        private readonly DatabaseService _databaseService;
        /// <summary>
        /// Stays null until StartupBaseValviliaHandler runs; InstallInstallationItems and
        /// UnInstallInstallationItems call it without a null check.
        /// </summary>
        private BaseValviliaHandler _baseValviliaHandler;

        /// <summary>
        /// Highest progress value reported while the installation is not yet completed.
        /// </summary>
        private readonly int MaxBasicInstallerProgressValue = 98;
        /// <summary>
        /// Set by StartRepositoryService after the handler exists, or by
        /// CheckIfRepositoryServiceIsRunning from the process list.
        /// </summary>
        internal bool IsRepositoryServiceStarted;
        /// <summary>
        /// Makes Dispose act only once, so the handler is released a single time.
        /// </summary>
        private bool _disposed;
        
        #endregion

        public BasicComponentHandler(DatabaseService databaseService)
        {
            _databaseService = databaseService;
        }

        #region Public Methods

        /// <summary>
        /// Raised only through OnInstallerProgressValueChanged, which applies the progress cap
        /// before passing values on.
        /// </summary>
        internal event System.EventHandler<InstallerProgressEventArgs> InstallerProgressStartEvent;

        /// <summary>
        /// Starts the plug-in repository service.
        /// </summary>
        internal void StartRepositoryService(InstallerProductConfiguration productConfiguration)
        {
            try
            {
                // Wait blocks the caller until startup has finished, and any exception from the
                // task comes back wrapped in an AggregateException, so the real cause is in
                // InnerException.
                Task.Factory.StartNew(() =>
                {
                    // The base directory is two levels above the installation location of the
                    // product found by the repository service upgrade code; for example
                    // "C:\Root\Service\Bin" gives "C:\Root".
                    RepositoryServiceHandler.StartUp(
                        Directory.GetParent(Directory.GetParent(MsiHandlerUtilityMethods.GetInstallationLocation(MsiHandlerUtilityMethods.GetRepoServiceUpgradeCode.ToString())).FullName).FullName,
                        productConfiguration.Name,
                        new Version(productConfiguration.Version));

                    StartupBaseValviliaHandler();
                    // This is set only after the handler exists. Install and UnInstall use
                    // _baseValviliaHandler and fail until this method has completed.
                    IsRepositoryServiceStarted = true;
                }).Wait();
            }
            catch (Exception exception)
            {
                // Logs the wrapped cause first; when there is no inner exception the
                // null-conditional calls leave just the newline.
                UpdateLog.Error(exception.InnerException?.Message+"\n"+exception.InnerException?.StackTrace);
                UpdateLog.Error(exception.Message+"\n"+exception.StackTrace);
                // The original exception, including the AggregateException from Wait, stays
                // attached as the inner exception.
                throw new ComponentServiceException(Resources.UnableToStartRepositoryService, exception);
                
            }
            
        }

        /// <summary>
        /// Starts the base valvilia handler install and uninstall the installer library.
        /// </summary>
        internal void StartupBaseValviliaHandler()
        {
            // Both folders are created if absent before the handler is constructed, so the handler
            // starts with the folders already on disk.
            if (!SpecialFolders.SoMachineInstallationPath.Exists)
            {
                SpecialFolders.SoMachineInstallationPath.Create();
            }

            if (!SpecialFolders.SoMachineSharedSettingsPath.Exists)
            {
                SpecialFolders.SoMachineSharedSettingsPath.Create();
            }

            _baseValviliaHandler = new BaseValviliaHandler();
        }

        /// <summary>
        /// Installs the component found in the specified unpacked directory path to the specified product.
        /// </summary>
        /// <returns>
        /// True when the installation finished; failures are thrown as exceptions.
        /// </returns>
        /// <param name="productConfiguration">Configuration of the target product.</param>
        /// <param name="component">Component to install, with its unpacked directory path and installation items.</param>
        internal bool Install(InstallerProductConfiguration productConfiguration,
            ComponentInfo component)
        {
            // Checked outside the try block, so a timeout leaves as
            // RepositoryServiceTimeOutException and is not wrapped in ComponentServiceException.
            if (!RepositoryServiceHandler.WaitForRepositoryServiceIsPresent(RepositoryServiceHandler
                .WaitForRepositoryServiceIsPresentTimeout))
            {
                throw new RepositoryServiceTimeOutException();
            }

            try
            {
                // Both configurations get the same name, version, the language list "en" and the
                // custom folder; each item is later sent to one of them by IsSoftwareArtifact.
                var softwareTargetConfiguration =
                    new TargetConfiguration(productConfiguration.Name, new Version(productConfiguration.Version),
                        new List<string> { "en" });
                var repositoryTargetConfiguration =
                    new TargetConfiguration(productConfiguration.Name, new Version(productConfiguration.Version),
                        new List<string> { "en" });

                softwareTargetConfiguration.CustomInstallationFolderName = productConfiguration.CustomInstallFolder;
                repositoryTargetConfiguration.CustomInstallationFolderName = productConfiguration.CustomInstallFolder;
                var installationCompleted = InstallInstallationItems(softwareTargetConfiguration,
                    repositoryTargetConfiguration, productConfiguration.Label, component);

                // Runs only when InstallInstallationItems returned without throwing; after a
                // failure the unpacked directory is left in place, and a failed delete is wrapped
                // like an install failure.
                Utility.DeleteDirectory(component.UnpackedDirectoryPath);
                // True only when the loop reached the last item, so an empty item list raises no
                // 100 event.
                if (installationCompleted)
                {
                    // IsActionCompleted is true, so the value 100 gets past the 98 cap in
                    // OnInstallerProgressValueChanged.
                    OnInstallerProgressValueChanged(this, new InstallerProgressEventArgs(100, InstallerAction.Install, true));
                }
            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.Message + System.Environment.NewLine + exception.StackTrace);
                throw new ComponentServiceException(
                    string.Format(Resources.InstallationWasNotSuccessfulForTheComponent,
                    component.Name), exception);

            }

            // Reached whenever nothing was thrown, including when installationCompleted is false.
            return true;
        }

        /// <summary>
        /// UnInstalls the component found in the specified product configuration.
        /// </summary>
        /// <param name="productConfiguration">product configuration.</param>
        /// <param name="component">Component Info with the list of installed items.</param>
        /// <exception cref="ComponentServiceException">UnInstallation not successful.For the Component :  + component.Name</exception>        
        internal void UnInstall(InstallerProductConfiguration productConfiguration, ComponentInfo component)
        {
            // Checked outside the try block, as in Install, so a timeout is not wrapped.
            if (!RepositoryServiceHandler.WaitForRepositoryServiceIsPresent(RepositoryServiceHandler
                .WaitForRepositoryServiceIsPresentTimeout))
            {
                throw new RepositoryServiceTimeOutException();
            }

            try
            {
                var softwareTargetConfiguration =
                    new TargetConfiguration(productConfiguration.Name, new Version(productConfiguration.Version),
                        new List<string> { "en" });
                var repositoryTargetConfiguration =
                    new TargetConfiguration(productConfiguration.Name, new Version(productConfiguration.Version),
                        new List<string> { "en" });

                softwareTargetConfiguration.CustomInstallationFolderName = productConfiguration.CustomInstallFolder;
                repositoryTargetConfiguration.CustomInstallationFolderName = productConfiguration.CustomInstallFolder;

                // Unlike Install, this path deletes no unpacked directory and raises no separate
                // 100 event; the final item's event carries the completion.
                UnInstallInstallationItems(component, softwareTargetConfiguration, repositoryTargetConfiguration,
                    productConfiguration.Label);
            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.Message+"\n"+exception.StackTrace);
                throw new ComponentServiceException("UnInstallation not successful.For the Component :  " + component.Name,
                    exception);
            }
        }
        /// <summary>
        /// For each item, the ownership records decide between detaching this component or product
        /// from a shared item and fully uninstalling an item that only they own.
        /// </summary>
        private void UnInstallInstallationItems(ComponentInfo component, TargetConfiguration softwareTargetConfiguration, TargetConfiguration repositoryTargetConfiguration, string productLabel)
        {

            var progress = new InstallerProgressBar();
            // The range equals the item count, and each item, whatever branch it takes, advances
            // the position by one.
            progress.PBM_SETRANGE32(0, component.InstallationItems.Count);
            var progressValue = 0;

            // Loaded once for the component label and matched against every item inside the loop.
            var installedComponents = _databaseService.GetInstalledBasicComponentItems(component.Label);

            for (var i = 0; i < component.InstallationItems.Count; i++)
            {
                var installationItem = component.InstallationItems[i];
                var targetConfiguration = repositoryTargetConfiguration;

                if (installationItem.IsSoftwareArtifact)
                {
                    targetConfiguration = softwareTargetConfiguration;
                }

                // Built the same way as during install, so it matches the key recorded by
                // AddInstalledBasicItem.
                var uniqueDatabaseKey = BuildUniqueDatabaseKey(targetConfiguration, installationItem);
                var installedComponentObjects = new List<Installer.Data.InstalledComponent>();

                // A match on the database key always sets key, overriding an earlier match on the
                // raw UniqueId; the raw id becomes the key only when no record matches the
                // database key.
                var key = string.Empty;
                foreach (var installedComponent in installedComponents)
                {
                    // For a FileStore item these two ids differ, so a record stored under either
                    // form is found; for an artifact type left out of BuildUniqueDatabaseKey they
                    // are equal and only this branch matches.
                    if (installedComponent.UniqueId == uniqueDatabaseKey)
                    {
                        installedComponentObjects.Add(installedComponent);
                        key = uniqueDatabaseKey;
                    }
                    else if (installedComponent.UniqueId == installationItem.UniqueId)
                    {
                        installedComponentObjects.Add(installedComponent);
                        if (string.IsNullOrEmpty(key))
                        {
                            key = installationItem.UniqueId;
                        }
                    }
                }

                // If there is more than one record or if there is one record with more than one associated source
                // just remove the component from the source association
                if (installedComponentObjects.Count > 1 || (installedComponentObjects.Count == 1 &&
                                                            installedComponentObjects[0].SourceComponents.Count > 1))
                {
                    // Only this component's source link is dropped; the target link is dropped as
                    // well only when the first matched record has more than one target product.
                    _databaseService.RemoveBasicComponentItemSource(key, component.Label);
                    if (installedComponentObjects[0].TargetProducts.Count > 1)
                    {
                        _databaseService.RemoveBasicComponentItemTarget(key, productLabel);
                    }
                }
                // If there is just one record and it has more than one target then to the same thing
                // as the previous step - remove the target from the installed component
                else if (installedComponentObjects.Count == 1 && installedComponentObjects[0].TargetProducts.Count > 1)
                {
                    // One record with one source but several targets: only this product's link is
                    // removed and the item stays installed.
                    _databaseService.RemoveBasicComponentItemTarget(key, productLabel);
                }

                // If there is just one record and it only has one associated source and one target
                // do a full uninstall and then remove the installed component.
                else if (installedComponentObjects.Count == 1 &&
                         installedComponentObjects[0].SourceComponents.Count == 1)
                {
                    // Reached with one record, one source and at most one target; with no matching
                    // record none of the branches runs and the item is only counted for progress.
                    try
                    {
                        // The result is not checked here; the handler call that follows is what
                        // fails if the service is gone.
                        RepositoryServiceHandler.WaitForRepositoryServiceIsPresent(RepositoryServiceHandler
                            .WaitForRepositoryServiceIsPresentTimeout);
                        _baseValviliaHandler.UninstallItem(targetConfiguration, installationItem.Clone());
                        // The target link is removed before the source link, and neither is
                        // removed when UninstallItem throws.
                        _databaseService.RemoveBasicComponentItemTarget(key, productLabel);
                        _databaseService.RemoveBasicComponentItemSource(key, component.Label);
                    }
                    catch (Exception exception)
                    {
                        UpdateLog.Error(exception.Message+"\n"+exception.StackTrace);
                        // Rethrown unchanged; UnInstall catches it and wraps it with the component
                        // name.
                        throw;
                    }
                }

                progress.PBM_SETPOS(++progressValue);
                // The last item sends IsActionCompleted true, so its value passes the cap; earlier
                // items send false.
                if (i == component.InstallationItems.Count - 1)
                {
                    OnInstallerProgressValueChanged(this,
                        new InstallerProgressEventArgs(progress.Progress, InstallerAction.UnInstall, true));
                }
                else
                {
                    OnInstallerProgressValueChanged(this,
                        new InstallerProgressEventArgs(progress.Progress, InstallerAction.UnInstall, false));
                }
            }
        }

        private bool InstallInstallationItems(TargetConfiguration softwareTargetConfiguration,
            TargetConfiguration repositoryTargetConfiguration, string productLabel, ComponentInfo component)
        {

            // The range equals the item count; each successful item moves the position by one.
            var progress = new InstallerProgressBar();
            progress.PBM_SETRANGE32(0, component.InstallationItems.Count);
            var progressValue = 0;

            for (var i = 0; i < component.InstallationItems.Count; i++)
            {
                var installationItem = component.InstallationItems[i];
                try
                {
                    // Software artifacts use the software configuration, all other items the
                    // repository configuration, and the key is built from whichever one is chosen.
                    var targetConfiguration = repositoryTargetConfiguration;
                    if (installationItem.IsSoftwareArtifact)
                    {
                        targetConfiguration = softwareTargetConfiguration;
                    }
                    var uniqueDatabaseKey = BuildUniqueDatabaseKey(targetConfiguration, installationItem);
                    // The result is ignored; Install already threw on timeout before the loop
                    // began.
                    RepositoryServiceHandler.WaitForRepositoryServiceIsPresent(RepositoryServiceHandler
                        .WaitForRepositoryServiceIsPresentTimeout);
                    // The manifest is converted to XML again for every item and passed with the
                    // unpacked path and a Clone of the item.
                    var remotingResult = _baseValviliaHandler.InstallItem(component.UnpackedDirectoryPath, targetConfiguration,
                        installationItem.Clone(), ComponentInfo.ConvertManifestToXmlDocument(component));

                    // Only results outside Failed, FileNotFound and Skipped are recorded in the
                    // database. A skipped item is passed over silently and gets no ownership
                    // record.
                    switch (remotingResult.RepositoryActionResult)
                    {
                        // Failed and FileNotFound throw the service's own exception when there is
                        // one, else a generic one; the catch below wraps either with the item name
                        // and type.
                        case Valvilia.Common.RemotingTypes.RepositoryActionResult.Failed:
                            if (remotingResult.Exception != null)
                            {
                                throw remotingResult.Exception;
                            }

                            throw new ComponentServiceException("Item installation failed in the repository service.");
                        case Valvilia.Common.RemotingTypes.RepositoryActionResult.FileNotFound:
                            if (remotingResult.Exception != null)
                            {
                                throw remotingResult.Exception;
                            }

                            throw new ComponentServiceException("File not found in VALVILIA.");
                        // Skipped items get no database record, so a later uninstall finds no
                        // record for them and does not uninstall them.
                        case Valvilia.Common.RemotingTypes.RepositoryActionResult.Skipped:
                            break;
                        // Any other result records the key with the component label as source and
                        // the product label as target, which UnInstallInstallationItems later
                        // reads.
                        default:
                            _databaseService.AddInstalledBasicItem(uniqueDatabaseKey, component.Label,
                                productLabel, null);
                            break;
                    }
                }
                catch (Exception exception)
                {
                    // Logged and wrapped per item, so the first failure stops the loop and leaves
                    // earlier items installed and recorded.
                    UpdateLog.Error(exception.Message+"\n"+exception.StackTrace);
                    throw new ComponentServiceException(
                        "Failure installing item: " + installationItem.DisplayName + " (" +
                        installationItem.ArtifactType + ")", exception);
                }

                progress.PBM_SETPOS(++progressValue);
                // Returns before raising an event for the last item; Install then raises the
                // completed 100 event itself.
                if (i == component.InstallationItems.Count - 1)
                {
                    return true;
                }

                // Non-final updates go through the cap, so any value above 98 is dropped until
                // completion.
                OnInstallerProgressValueChanged(this,
                    new InstallerProgressEventArgs(progress.Progress, InstallerAction.Install, false));
            }

            // Reached only when the item list is empty, because a non-empty list returns from
            // inside the loop.
            return false;
        }

        /// <summary>
        /// Takes the specified target configuration and InstallationItem and returns a unique id used as a primary
        /// key in the database.
        /// </summary>
        /// <param name="targetConfiguration">Target configuration used to build the database key.</param>
        /// <param name="item">Installation item used to build the database key.</param>
        /// <returns>Unique ID used to refer to the installation item in the database.</returns>
        private static string BuildUniqueDatabaseKey(TargetConfiguration targetConfiguration,
            InstallationItem item)
        {
            // FileStore example with version directory name D: "Store\ALL\a.txt" becomes
            // "Store\D\a.txt@D", and "Store\VERSION\a.txt" becomes "Store\a.txt@D".
            var key = item.UniqueId;

            switch (item.ArtifactType)
            {
                case ArtifactType.FileStore:
                    key = key.Replace("\\ALL\\", "\\" + targetConfiguration.GetVersionDirectoryName() + "\\");
                    key = key.Replace("\\VERSION\\", "\\");
                    goto case ArtifactType.Generic;
                // DynamicForm or DynamicModule get the enum name as a prefix, so "F1" becomes
                // "DynamicForm:F1@D"; the goto then adds the version suffix.
                case ArtifactType.DynamicForm:
                case ArtifactType.DynamicModule:
                    key = key.Insert(0, item.ArtifactType + ":");
                    goto case ArtifactType.Generic;
                case ArtifactType.Generic:
                case ArtifactType.AfterEffects:
                case ArtifactType.HelpdModule:
                case ArtifactType.HelpIndex:
                case ArtifactType.HelpDescriptor:
                case ArtifactType.HelpImage:
                case ArtifactType.HelpCSS:
                case ArtifactType.HelpTopic:
                case ArtifactType.HelpTranslation:
                case ArtifactType.HelpContent:
                    // Every listed type ends with "@" plus the version directory name; types not
                    // listed keep their raw UniqueId.
                    key += "@" + targetConfiguration.GetVersionDirectoryName();
                    break;
            }

            return key;
        }

        /// <summary>
        /// Non-final values above MaxBasicInstallerProgressValue are dropped, while completed
        /// values are always raised; with no subscriber nothing happens.
        /// </summary>
        private void OnInstallerProgressValueChanged(object sender, InstallerProgressEventArgs args)
        {
            if (!args.IsActionCompleted)
            {
                if (args.ProgressValue > MaxBasicInstallerProgressValue)
                {
                    return;
                }
                 InstallerProgressStartEvent?.Invoke(sender, args);
            }
            else
            {
                InstallerProgressStartEvent?.Invoke(sender, args);
            }
        }

        /// <summary>
        /// Checks if the Repository Service is running and sets the IsRepositoryServiceStarted.
        /// </summary>
        public void CheckIfRepositoryServiceIsRunning()
        {
            // Matches by process name only; IsRepositoryServiceStarted becomes true if any such
            // process exists and false otherwise.
            var processes = Process.GetProcessesByName("JaldeMex.RepositoryService");
            IsRepositoryServiceStarted = processes.Length > 0;
        }
        #endregion

        #region Dispose

        protected virtual void Dispose(bool disposing)
        {
            // Disposes the handler only for an explicit Dispose call, and only once; a null
            // handler is skipped.
            if (!_disposed && disposing)
            {
                _baseValviliaHandler?.Dispose();
                _disposed = true;
            }
        }

        /// <summary>
        /// Disposes resources related to this instance.
        /// </summary>
        public void Dispose()
        {
            // The guard makes repeated Dispose calls do nothing after the first.
            if (!_disposed)
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
        #endregion
    }
}
