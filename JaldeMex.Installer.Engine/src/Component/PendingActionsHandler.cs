/*
 * Recovers installs and uninstalls that the database holds as pending actions, and replays them.
 * ReCheckPendingStatus prunes the stored list first. It deletes uninstall entries whose component
 * is already gone and install entries whose component is already present. It clears everything
 * when a product is known neither to the product handler nor to the selected product's version
 * list. ExecutePendingActions fills the component service's UnInstallableComponents and
 * InstallableComponents lists from the products' components, then runs the uninstalls before the
 * installs. When the product label changes, it moves the product data to the new label between the
 * two steps. All working state lives in the shared ComponentService lists and the database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Utilities;
using JaldeMex.Installer.WindowsApi;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Engine.Properties;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.Download;

namespace JaldeMex.Installer.Engine.Component
{
    public class PendingActionsHandler
    {
        /// <summary>
        /// The selection lists on this service are filled here and then run by its
        /// InstallComponents and UninstallComponents.
        /// </summary>
        private readonly ComponentService _componentService;

        private readonly DatabaseService _databaseService;

        private readonly IProductHandler _productHandler;

        private readonly IProductService _productService;

        private readonly IDownloadService _downloadService;

        public PendingActionsHandler(ComponentService componentService, DatabaseService databaseService, IProductHandler productHandler, IProductService productService, IDownloadService downloadService)
        {
            _componentService = componentService;
            _databaseService = databaseService;
            _productHandler = productHandler;
            _productService = productService;
            _downloadService = downloadService;
        }

        /// <summary>
        /// Every call prunes the database before reading it, so reading the list also changes
        /// stored data.
        /// </summary>
        public IReadOnlyCollection<ComponentPendingAction> GetPendingComponentList()
        {
            /*re-checking what empowers our PendingAction List, if installation was successfull*/
            return ReCheckPendingStatus();
        }

        /// <summary>
        /// A component with a ProductCode counts as installed only if MSI reports an installed
        /// version for that code, with no database fallback. A component without a code is looked
        /// up in the database by its label and product label. A null component gives false.
        /// </summary>
        public bool IsComponentInstalled(IComponentInfo component, string productLabel)
        {
            if (component != null)
            {
                if (component.ProductCode != null)
                {
                    Version ignore;

                    if (MsiHandler.GetInstalledVersion(component.ProductCode, out ignore))
                    {
                        return true;
                    }
                }
                else if (_databaseService.IsBaseComponentInstalled(component.Label, productLabel))
                {
                    return true;
                }
            }
            return false;
        }

        public void ExecutePendingActions(List<ComponentPendingAction> unInstallPendingActions, string unInstallComponentProductLabel, string installComponentProductLabel, string installProductId)
        {
            // Pending uninstalls are turned into ComponentInfo objects only when the old product
            // is available. First throws if a pending label has no matching component.
            if (_productHandler.AvailableProducts.Count(x => x.Label.Equals(unInstallComponentProductLabel)) > 0)
            {
                var unInstallableComponentList = unInstallPendingActions.Select(unInstallPendingAction => _productHandler.AvailableProducts.First(x => x.Label.Equals(unInstallComponentProductLabel)).Components.First(x => x.Label == unInstallPendingAction.ValviliaLabel)).ToList();

                _componentService.UnInstallableComponents = unInstallableComponentList;
            }

            // Install actions are loaded here only when there is nothing to uninstall. Otherwise
            // ExecuteUnInstallPendingActions loads them after the uninstall, once any product
            // relabel is done.
            if (_componentService.UnInstallableComponents == null || _componentService.UnInstallableComponents.Count == 0)
            {
                AddInstallablePendingActionsToInstallationList(installComponentProductLabel);
            }

            // Uninstalls run before installs, because the uninstall step may relabel the product
            // and fill the install list.
            ExecuteUnInstallPendingActions(unInstallComponentProductLabel, installComponentProductLabel);
            ExecuteInstallPendingActions(installComponentProductLabel, unInstallComponentProductLabel, installProductId);
        }

        /// <summary>
        /// Returns nothing; it throws ComponentServiceException when an Online source cannot reach
        /// the product specification file on the server, or when a non-Online source path no longer
        /// exists. The server is queried in every mode, but its answer matters only for Online.
        /// </summary>
        public void IsPendingInstallationPossible(SourceMode sourceMode, string installationPath, string productLabel)
        {
            var url = new Uri(Path.Combine(_downloadService.GetServerUri().AbsoluteUri, _productHandler.GetProductSpecificationFilePath(installationPath, productLabel)));
            var isOnline = _downloadService.GetServerResponse(url);

            if (sourceMode == SourceMode.Online && !isOnline)
            {
                throw new ComponentServiceException(Resources.PreviousInstallationProcedureWasDoneViaOnlineSourceMode, new WebException());
            }

            if (sourceMode != SourceMode.Online && !Directory.Exists(installationPath))
            {
                throw new ComponentServiceException(Resources.ThePreviousSelectedInstallationSourceIsNotAvailableAnymore + installationPath, new DirectoryNotFoundException());
            }
        }

        public List<ComponentPendingAction> GetUninstallPendingActions(IReadOnlyCollection<ComponentPendingAction> pendingActions)
        {
            // Enum.Parse throws if a stored Action string does not name an InstallerAction.
            return pendingActions
                .Where(component => (InstallerAction)Enum.Parse(typeof(InstallerAction), component.Action) == InstallerAction.Uninstall)
                .Select(uninstallComponent => uninstallComponent).ToList();
        }

        public List<ComponentPendingAction> GetInstallPendingActions(IReadOnlyCollection<ComponentPendingAction> pendingActions)
        {
            return pendingActions
                .Where(component => (InstallerAction)Enum.Parse(typeof(InstallerAction), component.Action) == InstallerAction.Install)
                .Select(installComponent => installComponent).ToList();
        }

        public void ClearPendingActions()
        {
            _databaseService.ClearPendingActions();
        }

        /// <summary>
        /// Records every selected uninstall and then every selected install under the given
        /// product, with the local repository path as their source.
        /// </summary>
        public void AddPendingActions(string productLabel)
        {
            foreach (var component in _componentService.UnInstallableComponents)
            {
                _productHandler.AddPendingAction(productLabel, _productService.LocalRepositoryPathUri.LocalPath, component, InstallerAction.Uninstall);
            }

            foreach (var component in _componentService.InstallableComponents)
            {
                _productHandler.AddPendingAction(productLabel, _productService.LocalRepositoryPathUri.LocalPath, component, InstallerAction.Install);
            }
        }

        private IReadOnlyCollection<ComponentPendingAction> ReCheckPendingStatus()
        {
            foreach (var pendingAction in _databaseService.GetPendingActions())
            {
                // A product missing from AvailableProducts and also from the selected product's
                // version list makes the stored actions unusable, so the whole table is cleared
                // and the re-read list is returned at once.
                if (_productHandler.AvailableProducts.Count(x => x.Label.Equals(pendingAction.ProductLabel)) < 1)
                {
                    if (_productService.GetVersionList(_productService.SelectedProduct?.Id).Count(x => x.Label.Equals(pendingAction.ProductLabel)) < 1)
                    {
                        _databaseService.ClearPendingActions();
                        return _databaseService.GetPendingActions();
                    }
                }

                // A product that is in the version list but not yet among the available products
                // is left alone, because there is no ComponentInfo to check it against.
                if (_productHandler.AvailableProducts.Count(x => x.Label.Equals(pendingAction.ProductLabel)) < 1 &&
                    _productService.GetVersionList(_productService.SelectedProduct?.Id).Count(x => x.Label.Equals(pendingAction.ProductLabel)) >= 1)
                {
                    continue;
                }

                // First throws if the product is not available, but FirstOrDefault leaves
                // componentInfo null for an unknown label. IsComponentInstalled then gives false,
                // so an uninstall entry for that label is deleted and an install entry is kept.
                var componentInfo = _productHandler.AvailableProducts.First(x => x.Label.Equals(pendingAction.ProductLabel)).Components.FirstOrDefault(c => c.Label == pendingAction.ValviliaLabel);
                if ((InstallerAction)Enum.Parse(typeof(InstallerAction), pendingAction.Action) == InstallerAction.Uninstall)
                {
                    if (!IsComponentInstalled(componentInfo, pendingAction.ProductLabel))
                    {
                        _databaseService.DeletePendingAction(pendingAction.ValviliaLabel, InstallerAction.Uninstall);
                    }
                }

                if ((InstallerAction)Enum.Parse(typeof(InstallerAction), pendingAction.Action) == InstallerAction.Install)
                {
                    if (IsComponentInstalled(componentInfo, pendingAction.ProductLabel))
                    {
                        _databaseService.DeletePendingAction(pendingAction.ValviliaLabel, InstallerAction.Install);
                    }
                }
            }

            return _databaseService.GetPendingActions();
        }

        /// <summary>
        /// Clears the product's selection, reloads the pruned install actions and turns them into
        /// components. It then adds each further installable component the service reports that is
        /// not yet listed, and records each one as a new pending install using the first action's
        /// SourcePath.
        /// </summary>
        private void AddInstallablePendingActionsToInstallationList(string installComponentProductLabel)
        {
            _componentService.CleanUpSelection(installComponentProductLabel);

            var installPendingActionList = GetInstallPendingActions(GetPendingComponentList());

            if (_productHandler.AvailableProducts.Count(x => x.Label.Equals(installComponentProductLabel)) > 0)
            {
                //Retrieving Installation pending action's corresponding ComponentInfo from the distributive
                var installableComponentList = installPendingActionList.Select(installPendingAction => _productHandler.AvailableProducts.First(x => x.Label.Equals(installComponentProductLabel)).Components.First(x => x.Label == installPendingAction.ValviliaLabel)).ToList();

                _componentService.InstallableComponents.AddRange(installableComponentList);

                if (_componentService.InstallableComponents.Count > 0)
                {
                    //Auto-selecting,installed components. For Retry-check
                    _componentService.AutoSelectInstalledComponentsDependencies(installComponentProductLabel);

                    // Components already in the list are matched by label and skipped, so none is
                    // added or recorded twice.
                    foreach (var dependency in _componentService.GetInstallableComponents(installComponentProductLabel))
                    {
                        if (_componentService.InstallableComponents.Count(c => c.Label == dependency.Label) == 0)
                        {
                            _productHandler.AddPendingAction(installComponentProductLabel, installPendingActionList[0].SourcePath, dependency, InstallerAction.Install);
                            _componentService.InstallableComponents.Add(dependency);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the install steps in a fixed order: resolve the path, decide the installation type,
        /// set requirements, check the source, create the service, and install. The source check
        /// comes before CreateService, so nothing is created when the source cannot be reached.
        /// </summary>
        private void ExecuteInstallPendingActions(string installComponentProductLabel, string unInstallComponentProductLabel, string installProductId)
        {
            try
            {
                if (_componentService.InstallableComponents.Count <= 0)
                {
                    return;
                }

                //InstallationPath is not coming from PendingAction List, but can be retrieved from the ProductConfiguration sync code.
                var installationPath = _productHandler.AvailableProducts.First(x => x.Label.Equals(installComponentProductLabel)).InstallationPath;

                if (string.IsNullOrEmpty(installationPath))
                {
                    // With no path stored for the product, the first pending install's SourcePath
                    // is used instead.
                    installationPath = GetInstallPendingActions(GetPendingComponentList())[0].SourcePath;
                }

                // Upgrade only when a non-empty old label differs from the new one: old A and new
                // B gives Upgrade, while an empty old label, or old B and new B, gives Install.
                var installationType = string.IsNullOrEmpty(unInstallComponentProductLabel) ? InstallationType.Install :
                                       unInstallComponentProductLabel == installComponentProductLabel ? InstallationType.Install : InstallationType.Upgrade;

                _productService.UpdateServiceBasicRequirements(installationPath, installationType);

                var sourceMode = _productService.GetProductSourceMode(installationPath);
                IsPendingInstallationPossible(sourceMode, installationPath, installComponentProductLabel);

                _productService.CreateService(installComponentProductLabel, installProductId);

                _componentService.InstallComponents(installComponentProductLabel, ProductInstallerActionType.RetryPendingAction);
            }
            catch (Exception ex)
            {
                // Logs the error and clears the product's selection so a later retry starts from a
                // fresh list; the bare throw keeps the original stack trace.
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                _componentService.CleanUpSelection(installComponentProductLabel);
                throw;
            }
        }

        private void ExecuteUnInstallPendingActions(string oldProductLabel, string newProductLabel)
        {
            try
            {
                // The list is filled by ExecutePendingActions; an empty list means nothing to
                // remove.
                if (_componentService.UnInstallableComponents.Count <= 0)
                {
                    return;
                }

                _componentService.UninstallComponents(oldProductLabel, ProductInstallerActionType.RetryPendingAction);

                // With the same label, or either label empty, no relabel is needed. Install
                // actions are loaded for whichever label is set, preferring the old one.
                if (oldProductLabel == newProductLabel || string.IsNullOrEmpty(oldProductLabel) || string.IsNullOrEmpty(newProductLabel))
                {
                    AddInstallablePendingActionsToInstallationList(string.IsNullOrEmpty(oldProductLabel) ? newProductLabel : oldProductLabel);
                    return;
                }

                // The old product is read before DeleteProduct and kept for the label and language
                // carry-over below.
                var oldProduct = _productHandler.AvailableProducts.First(x => x.Label.Equals(oldProductLabel));
                _databaseService.DeleteProduct(oldProductLabel);

                // The new product's source path comes from its first pending action; indexing with
                // [0] throws if it has none.
                var localRepositoryPath = _databaseService.GetPendingActions().Where(c => c.ProductLabel == newProductLabel).Select(pendingAction => pendingAction.SourcePath).ToList()[0];
                // The specification file must exist before any product data is moved to the new
                // label.
                if (!File.Exists(Path.Combine(localRepositoryPath, _productHandler.GetProductSpecificationFilePath(localRepositoryPath, newProductLabel))))
                {
                    throw new ComponentServiceException(Resources.CannotFindProductSpecificationFiles, new FileNotFoundException());
                }

                // Carries over the basic component labels, stores the new product's metadata from
                // the repository, copies the installed languages, and only then loads the install
                // actions under the new label.
                _productHandler.UpdateProductBasicComponentsLabel(oldProduct.Label, newProductLabel);
                _productHandler.StoreProductMetaData(localRepositoryPath, newProductLabel);
                _productHandler.UpdateProductInstalledLanguages(oldProduct, newProductLabel);

                AddInstallablePendingActionsToInstallationList(newProductLabel);
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                _componentService.CleanUpSelection(oldProductLabel);
                throw;
            }
        }
    }
}
