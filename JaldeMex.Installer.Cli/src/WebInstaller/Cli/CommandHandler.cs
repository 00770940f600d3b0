/*
 * Runs the command-line installer's commands by turning parsed options into calls on the product,
 * component, offline-medium, offer-code and database services, and printing their progress to the
 * console. Most commands first run RetryPendingActions, then PrepareInstallation (for a repository
 * source) or PrepareUninstallation (for an installed product) to select a product label and build
 * the product service. That label is then passed as the "action" to the component service. Events
 * from the component service and product handler are subscribed in the constructor and removed in
 * Dispose. The handlers write progress lines and keep the latest action progress that
 * CloseMainWindow waits on. Failures in commands are reported through ErrorMessage, after which
 * the process exits with -1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using JaldeMex.Installer.Engine;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.DTOs;
using JaldeMex.Installer.Engine.LocalOfferCode;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Engine.SourceHandler;
using JaldeMex.Utilities;
using JaldeMex.WebInstaller.Cli.Options;
using JaldeMex.WebInstaller.Cli.Properties;
using Logging;
using ComponentDTO = JaldeMex.Installer.Engine.DTOs.ComponentDTO;
using JaldeMex.Installer.Engine.MsiSeviceHandler;
using JaldeMex.Installer.Engine.OfflineMedium;   

namespace JaldeMex.WebInstaller.Cli
{
    /// <summary>
    /// Implements the CLI command contract on top of the installer engine services. Instances hold
    /// event subscriptions on the component service and product handler, so they should be
    /// disposed.
    /// </summary>
    internal class CommandHandler : ICommandHandler, IDisposable
    {
        private readonly IDownloadService _downloadManagerService;
        private readonly IProductHandler _productHandler;
        private readonly IProductService _productService;
        private readonly DatabaseBaseService _databaseService;
        private readonly ComponentService _componentService;
        private readonly OfflineMediumService _offlineMediumService;
        private readonly ILocalOfferCodeService _localOfferCodeService;
        /// <summary>
        /// Answer given to the product handler when it asks whether shared components may be
        /// removed. It is set by UnInstallFullProduct just before the uninstall starts.
        /// </summary>
        private bool _removeSharedComponents;
        /// <summary>
        /// Progress record of the action that started most recently. Action-start handlers replace
        /// it and InstallerProgressEvent overwrites it. CloseMainWindow polls it, and it stays null
        /// until the first action or progress event.
        /// </summary>
        private InstallerProgressEventArgs _currentActionProgressEventArgs;

        public CommandHandler(IProductHandler productHandler, IProductService productService, OfflineMediumService offlineMediumService,
        ComponentService componentService, ILocalOfferCodeService localOfferCodeService,
        IDownloadService downloadManagerService, DatabaseBaseService databaseService)        
        {
            _productHandler = productHandler;
            _productService = productService;
            _offlineMediumService = offlineMediumService;
            _componentService = componentService;
            _localOfferCodeService = localOfferCodeService;
            _downloadManagerService = downloadManagerService;
            _databaseService = databaseService;
            // Subscribing here means console output and prompt answers are wired before any
            // command runs. Dispose reverses the subscriptions.
            SubscribeComponentServiceEvents();
        }

        private void ProductHandler_ProductUninstallationCompletedEvent(object sender, ProductUninstallationCompletedEventArgs e)
        {
            // Nothing is printed when uninstallation did not complete.
            if (e.IsUninstallationCompleted)
            {
                Console.WriteLine("Product uninstalled completely");
            }
        }

        private void ProductHandler_DowngradeProcessCompletedEvent(object sender, UpdateProductEventArgs e)
        {
            UpdateProductInstallationStatus(e);
        }

        private void ProductHandler_UpgradeCompletedEvent(object sender, UpdateProductEventArgs e)
        {
            UpdateProductInstallationStatus(e);
        }

        private void UpdateProductInstallationStatus(UpdateProductEventArgs e)
        {
            // The product info is looked up by the new label before the outcome is checked,
            // because the failure message needs its name, version and build.
            var productInfo = _productHandler.GetBasicProductInfo(e.NewProductLabel);
            if (e.IsActionSucceed)
            {
                Console.WriteLine(Resources.ProductSuccessfullyUpdated);
                return;
            }
            // Example: name "App", version 2.1, build 1.4 gives "Product [App (2.1_1.4)] was not
            // successfully updated.Retry the pending actions".
            Console.WriteLine("Product [" + productInfo.Name + " (" + productInfo.Version + "_" + productInfo.Build +
                              ")] was not successfully updated." +
                              "Retry the pending actions");
        }

        private void ProductHandler_AskSharedComponentsUninstallationConfirmationEvent(object sender, SharedComponentsUninstallationEventArgs e)
        {
            // Replies to the handler's question synchronously through the event args, using the
            // flag stored by UnInstallFullProduct.
            e.Response = _removeSharedComponents;
        }

        private void ComponentService_OfflineMediumCreationCompletedEvent(object sender, OfflineMediumCompletedEventArgs e)
        {
            if (!e.OfflineMediumCreated)
                return;
            Console.WriteLine(Resources.OfflineMediumCreationCompleted);
        }

        private void ComponentService_UninstallationStartedEvent(object sender, UninstallationStartEventArgs e)
        {
            Console.WriteLine(Resources.UninstallationProcessStarted);
        }

        private void ComponentServiceUninstallActionStartEvent(object sender, InstallerActionEventArgs e)
        {
            // Starts a new progress record for this action, so CloseMainWindow waits on it until a
            // later InstallerProgressEvent stores a record whose IsActionCompleted is true.
            _currentActionProgressEventArgs = new InstallerProgressEventArgs(0, e.CurrentAction, false);
            if (e.CurrentStatus == InstallerStatus.Processing)
            {
                // Example line: the long time string, then the resource prefix, the component name
                // and " (step 2/5)" for action index 2 of 5.
                Console.WriteLine(DateTime.Now.ToLongTimeString() + Resources.Uninstalling_Component + e.Component.Name + " (step " + e.CurrentActionIndex + "/" + e.ActionsCount + ")");
            }
        }

        private void ComponentService_InstallationStartedEvent(object sender, InstallationStartEventArgs e)
        {
            Console.WriteLine(Resources.InstallationProcessStarted);
        }

        private void ComponentService_InstallActionStartEvent(object sender, InstallerActionEventArgs e)
        {
            // Replaces the progress record even when the status is not Processing, so the wait in
            // CloseMainWindow always follows the latest started action.
            _currentActionProgressEventArgs = new InstallerProgressEventArgs(0, e.CurrentAction, false);
            if (e.CurrentStatus != InstallerStatus.Processing)
                return;
            switch (e.CurrentAction)
            {
                case InstallerAction.Extract:
                    Console.WriteLine(DateTime.Now.ToLongTimeString() + Resources.Extracting_Component + e.Component.Name + " (step " + e.CurrentActionIndex + "/" + e.ActionsCount + ")");
                    break;
                case InstallerAction.Install:
                    Console.WriteLine(DateTime.Now.ToLongTimeString() + Resources.Installing_Component + e.Component.Name + " (step " + e.CurrentActionIndex + "/" + e.ActionsCount + ")");
                    break;
                // Download starts are printed by ComponentService_DownloadActionStartEvent, and
                // offline package creation prints its own start message, so both are silent here.
                case InstallerAction.Download:
                case InstallerAction.CreateOfflinePackage:                   
                    break;
                default:
                    // Any other action value throws inside the handler, so the exception reaches
                    // the component service code that raised the event.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ComponentService_OfflineMediumCreationStartedEvent(object sender, EventArgs e)
        {
            Console.WriteLine(Environment.NewLine + Resources.OfflineMediumCreationStarted + Environment.NewLine);
        }

        private void ComponentService_DownloadActionStartEvent(object sender, InstallerActionEventArgs e)
        {
            // Downloads print only while the status is Processing. This handler does not touch the
            // shared progress record.
            if (e.CurrentStatus == InstallerStatus.Processing) Console.WriteLine(DateTime.Now.ToLongTimeString() + " Downloading component: " + e.Component.Name + " (step " + e.CurrentActionIndex + "/" + e.ActionsCount + ")");
        }

        private void ComponentService_RebootRequiredComponentEvent(object sender, RebootRequiredEventArgs e)
        {
            Console.WriteLine(Resources.RestartRequired);
        }

        private void SubscribeComponentServiceEvents()
        {      
            // Every subscription made here has a matching removal in
            // UnSubscribeComponentServiceEvents, except the uninstall-completed handler on the
            // product handler.
            _componentService.MSIInstallerProgressEvent += ComponentServiceMsiInstallerProgressEvent;
            _componentService.InstallerProgressEvent += ComponentServiceInstallerProgressEvent;
            _componentService.DownloadActionStartEvent += ComponentService_DownloadActionStartEvent;
            _componentService.InstallActionStartEvent += ComponentService_InstallActionStartEvent;
            _componentService.InstallationStartedEvent += ComponentService_InstallationStartedEvent;
            _componentService.UninstallActionStartEvent += ComponentServiceUninstallActionStartEvent;
            _componentService.UninstallationStartedEvent += ComponentService_UninstallationStartedEvent;
            _componentService.OfflineMediumCreationStartedEvent += ComponentService_OfflineMediumCreationStartedEvent;
            _componentService.OfflineMediumCreationCompletedEvent += ComponentService_OfflineMediumCreationCompletedEvent;
            _componentService.RebootRequiredComponentEvent += ComponentService_RebootRequiredComponentEvent;

            // The product handler events cover shared-component confirmation, upgrade, downgrade
            // and uninstall completion.
            _productHandler.AskSharedComponentsUninstallationConfirmationEvent += ProductHandler_AskSharedComponentsUninstallationConfirmationEvent;
            _productHandler.UpgradeCompletedEvent += ProductHandler_UpgradeCompletedEvent;
            _productHandler.DowngradeProcessCompletedEvent += ProductHandler_DowngradeProcessCompletedEvent;
            _productHandler.ProductUninstallationCompletedEvent += ProductHandler_ProductUninstallationCompletedEvent;
        }

        private void ComponentServiceInstallerProgressEvent(object sender, InstallerProgressEventArgs e)
        {
            // Keeps the latest progress args reported by the component service. CloseMainWindow
            // reads their IsActionCompleted flag.
            _currentActionProgressEventArgs = e;
        }

        private void ComponentServiceMsiInstallerProgressEvent(object sender, MsiProgressEventArgs e)
        {
            // Answers each MSI message by setting Result to the default that MessageBoxConverter
            // gives for the requested option.
            e.Result = MessageBoxConverter.GetDefaultMessageBoxResult(e.Option);
        }

        private void UnSubscribeComponentServiceEvents()
        {
            _componentService.DownloadActionStartEvent -= ComponentService_DownloadActionStartEvent;
            _componentService.MSIInstallerProgressEvent -= ComponentServiceMsiInstallerProgressEvent;
            _componentService.InstallerProgressEvent -= ComponentServiceInstallerProgressEvent;
            _componentService.InstallActionStartEvent -= ComponentService_InstallActionStartEvent;
            _componentService.InstallationStartedEvent -= ComponentService_InstallationStartedEvent;
            _componentService.UninstallActionStartEvent -= ComponentServiceUninstallActionStartEvent;
            _componentService.UninstallationStartedEvent -= ComponentService_UninstallationStartedEvent;
            _componentService.OfflineMediumCreationStartedEvent -= ComponentService_OfflineMediumCreationStartedEvent;
            _componentService.OfflineMediumCreationCompletedEvent -= ComponentService_OfflineMediumCreationCompletedEvent;
            _componentService.RebootRequiredComponentEvent -= ComponentService_RebootRequiredComponentEvent;

            _productHandler.AskSharedComponentsUninstallationConfirmationEvent -= ProductHandler_AskSharedComponentsUninstallationConfirmationEvent;
            _productHandler.UpgradeCompletedEvent -= ProductHandler_UpgradeCompletedEvent;
            _productHandler.DowngradeProcessCompletedEvent -= ProductHandler_DowngradeProcessCompletedEvent;
        }

        public string GetMeiVersion()
        {
            // Returns the installed MEI version string as reported by MsiHandlerUtilityMethods.
            return MsiHandlerUtilityMethods.GetMeiInstalledVersion();
        }

        /// <summary>
        ///     Gives all available sources.
        /// </summary>
        /// <returns> List of sources</returns>
        public IReadOnlyCollection<Source> GetSourceList()
        {
            // The list reflects the sources currently known to the product service.
            return _productService.SourceList;
        }

        public List<InstallerProductConfigurationDTO> GetInstalledProducts()
        {
            // Takes the installed product configurations out of the product handler's label-keyed
            // dictionary, keeping dictionary order.
            return _productHandler.AvailableProducts.Products.Select(product => product.Value).ToList();
        }

        /// <summary>
        ///     Gives the available products at the mentioned repository.
        /// </summary>
        /// <param name="availableProductsOptions">The options holding the repository</param>
        /// <returns>list of product</returns>
        public IReadOnlyCollection<IProduct> GetProducts(AvailableProducts availableProductsOptions)
        {
            try
            {
                // CheckIsLocalRepositoryValid either returns true after refreshing the product
                // list from the source, or throws. As a result, a bad source ends in the catch
                // below.
                return CheckIsLocalRepositoryValid(availableProductsOptions.Source)
                    ? _productService.AvailableProducts : null;
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                // Errors are logged and turned into an empty list instead of being rethrown.
                return new List<IProduct>();
            }
        }

        /// <summary>
        ///     Gives the component list in mentioned product at mentioned repository.
        /// </summary>
        /// <param name="availableComponentsOptions">The options holding the product and repository</param>
        /// <returns>List of component manifests</returns>
        public List<ComponentManifestDTO> GetAvailableComponents(AvailableComponents availableComponentsOptions)
        {
            try
            {
                // The first attempt resolves the product from the given repository source. With
                // getCommand true, no database entry is written and the installation type becomes
                // UpdateProduct.
                PrepareInstallation(availableComponentsOptions, null, false, true);

                return _productService.ProductComponentList.ComponentList;
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                try
                {
                    // Fallback: the same product is looked up among installed products, so the
                    // components can still be listed when the repository source cannot be used.
                    var productDetails = new ProductDetails()
                    {
                        ProductId = availableComponentsOptions.ProductId,
                        Version = availableComponentsOptions.Version,
                        Build = availableComponentsOptions.Build
                    };
                    PrepareUninstallation(productDetails);
                    return _productService.ProductComponentList.ComponentList;
                }
                catch (Exception ex)
                {
                    UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                    // The exception is raised only when both the repository and the
                    // installed-product lookups have failed.
                    throw new BaseException(Resources.Components_NotFound + Resources.PossibleReasons);
                }
            }
        }

        /// <summary>
        ///     Gives the sets at mentioned product list.
        /// </summary>
        /// <returns>list of sets</returns>
        public IReadOnlyCollection<SetDTO> GetAvailableSets(InstallerProductConfigurationDTO productConfiguration)
        {
            // This overload works only from installed product data. The configuration's id,
            // version and build select the installed label through PrepareUninstallation.
            var productDetails = new ProductDetails()
            {
                ProductId = productConfiguration.Id,
                Version = productConfiguration.Version,
                Build = productConfiguration.Build
            };
            PrepareUninstallation(productDetails);
            return _productService.ProductComponentList.Sets;
        }

        /// <summary>
        ///     Gives the versions of given product
        /// </summary>
        /// <param name="availableVersionsOptions">The options holding the product and repository</param>
        /// <returns>list of version</returns>
        public IReadOnlyCollection<IVersion> GetVersions(AvailableVersions availableVersionsOptions)
        {
            try
            {
                // Refreshes the product list from the source before the product is searched in it.
                if (!CheckIsLocalRepositoryValid(availableVersionsOptions.Source))
                {
                    return null;
                }
                // GetProduct throws a BaseException for a missing or null id. That exception is
                // caught below and returns an empty list.
                var availableProduct = GetProduct(availableVersionsOptions.ProductId);
                return availableProduct == null ? null : _productService.GetVersionList(availableProduct);
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                return new List<IVersion>();
            }
        }

        /// <summary>
        ///     Gives the sets available for a particular product.
        /// </summary>
        /// <param name="availableSetsOptions">The options holding the product and repository</param>
        /// <returns>List of sets</returns>
        public IReadOnlyCollection<SetDTO> GetAvailableSets(AvailableSets availableSetsOptions)
        {
            try
            {
                // Same two-step strategy as GetAvailableComponents: repository first, then
                // installed product data.
                PrepareInstallation(availableSetsOptions, null, false, true);
                return _productService.ProductComponentList.Sets;
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                try
                {
                    var productDetails = new ProductDetails()
                    {
                        ProductId = availableSetsOptions.ProductId,
                        Version = availableSetsOptions.Version,
                        Build = availableSetsOptions.Build
                    };
                    PrepareUninstallation(productDetails);
                    return _productService.ProductComponentList.Sets;
                }
                catch (Exception ex)
                {
                    UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                    throw new BaseException(Resources.Sets_NotFound + Resources.PossibleReasons);
                }
            }
        }

        public async Task<bool> CreateOfflineMedium(OfflineMediumCreator offlineMediumCreatorOptions)
        {
            try
            {
                if (string.IsNullOrEmpty(offlineMediumCreatorOptions.DestinationPath))
                {
                    offlineMediumCreatorOptions.DestinationPath = Path.Combine(Path.GetDirectoryName(
                        Environment.GetFolderPath(Environment.SpecialFolder.Personal)),"Downloads", "OfflineMedium");
                }
                _productHandler.InstallationType = InstallationType.OfflinePackageCreator;
                // Because updateVersion is true, PrepareInstallation sets InstallationType to
                // UpdateProduct. The next line therefore restores OfflinePackageCreator before the
                // medium is created.
                PrepareInstallation(offlineMediumCreatorOptions, null, true);
                _productHandler.InstallationType = InstallationType.OfflinePackageCreator;
                // The second argument is passed as true to the offline medium service along with
                // the destination path.
                return await _offlineMediumService.CreateOfflineMedium(offlineMediumCreatorOptions.DestinationPath, true);
            }
            catch (Exception e)
            {
                ErrorMessage(e, Resources.OfflineMedium_Creation_Error);
                // Any failure prints a message and ends the process, so the return after the catch
                // is reached only when the awaited call throws nothing.
                Environment.Exit(-1);
            }
            return true;
        }

        public void InstallFullProduct(InstallProduct installProductOptions)
        {
            try
            {
                // Leftover actions from earlier runs are executed first. A false result means they
                // failed, and the command stops with exit code -1.
                if (RetryPendingActions())
                {
                    // The returned product label is the action identifier used by the component
                    // service.
                    var action = PrepareInstallation(installProductOptions, installProductOptions.Languages);
                    _componentService.InstallFullProduct(action);
                    Console.WriteLine(Resources.InstalllationCompleted);
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception e)
            {
                ErrorMessage(e, Resources.Product_Installation_Error);
                Environment.Exit(-1);
            }
        }

        public void UnInstallFullProduct(UnInstallProduct unInstallProductOptions)
        {
            try
            {
                if (RetryPendingActions())
                {
                    var product = PrepareUninstallation(unInstallProductOptions);
                    // The flag must be stored before UninstallProduct, because the product handler
                    // asks for it through AskSharedComponentsUninstallationConfirmationEvent
                    // during the uninstall.
                    _removeSharedComponents = unInstallProductOptions.RemoveSharedComponents;
                    _productHandler.UninstallProduct(product);
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception e)
            {
                ErrorMessage(e, Resources.Product_Uninstallation_Error);
                Environment.Exit(-1);
            }
        }

        public void InstallLatestComponents(IInstallableComponents installLatestComponentsOptions, SortType sortType)
        {
            try
            {
                // Unlike the other commands, a false result from RetryPendingActions returns here
                // without exiting.
                if (RetryPendingActions())
                {
                    // Duplicate component names from the command line are removed before
                    // installation. For example, "a a b" becomes "a b".
                    var components = installLatestComponentsOptions.Components.Distinct().ToList();
                    // PrepareInstallation must run before InstallLatestComponents, because it
                    // selects the product version and builds the product service that the
                    // component list comes from.
                    var action = PrepareInstallation(installLatestComponentsOptions, installLatestComponentsOptions.Languages);
                    _componentService.InstallLatestComponents(action, components, sortType);
                    Console.WriteLine(Resources.InstalllationCompleted);
                }
            }
            catch (Exception e)
            {

                ErrorMessage(e, Resources.Installation_Error);
                Environment.Exit(-1);
            }
        }

        public void UnInstallComponents(IUnInstallComponents unInstallComponents, SortType sortType)
        {
            try
            {
                if (RetryPendingActions())
                {
                    // Duplicates are removed here as they are for installation.
                    var components = unInstallComponents.Components.Distinct().ToList();
                    var action = PrepareUninstallation(unInstallComponents);
                    _componentService.UninstallComponents(action, components, sortType);
                    Console.WriteLine(Resources.UninstallationCompleted);
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception e)
            {
                ErrorMessage(e, Resources.Uninstallation_Error);
                Environment.Exit(-1);
            }
        }

        /// <summary>
        ///     Install mentioned sets
        /// </summary>
        public void InstallSets(InstallSets installSetsOptions)
        {
            try
            {
                if (RetryPendingActions())
                {
                    var action = PrepareInstallation(installSetsOptions, installSetsOptions.Languages);
                    // Order matters: the sets are marked first, then UpdateSetComponentActions
                    // derives the component actions from them, and ExecuteComponents runs them.
                    SelectSets(installSetsOptions.Sets.ToList(), true);
                    _componentService.UpdateSetComponentActions(action, false);
                    _componentService.ExecuteComponents(action, false);
                    Console.WriteLine(Resources.InstalllationCompleted);
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception e)
            {
                ErrorMessage(e, Resources.Installation_sets_error);
                Environment.Exit(-1);
            }
        }

        /// <summary>
        ///     Uninstall mentioned sets
        /// </summary>
        public void UnInstallSets(UnInstallSets unInstallSetsOptions)
        {
            try
            {
                if (RetryPendingActions())
                {
                    var action = PrepareUninstallation(unInstallSetsOptions);
                    // The same selection sequence is used, but the requested sets are marked for
                    // removal instead of installation.
                    SelectSets(unInstallSetsOptions.Sets.ToList(), install: false);
                    _componentService.UpdateSetComponentActions(action, false);
                    _componentService.ExecuteComponents(action, false);
                    Console.WriteLine(Resources.UninstallationCompleted);
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception e)
            {
                ErrorMessage(e, Resources.Uninstalltion_Sets_Error);
                Environment.Exit(-1);
            }
        }

        /// <summary>
        ///     Unlocks components with the mentioned local offer code
        /// </summary>
        public void ActivateLocalOfferCode(LocalOfferCode localOfferCodeOptions)
        {
            try
            {
                // The code is validated before any product preparation. An invalid code throws the
                // NotValidLoc BaseException, which ErrorMessage prints by its message alone.
                if (_localOfferCodeService.ValidateLocalOfferCode(localOfferCodeOptions.Code))
                {
                    // Offer codes apply to an installed product, so its label is resolved through
                    // PrepareUninstallation.
                    var action = PrepareUninstallation(localOfferCodeOptions);
                    var unlockedComponentList = _componentService.AddLocalOfferCode(action, localOfferCodeOptions.Code).ToList();
                    if (unlockedComponentList.Count > 0)
                    {
                        Console.WriteLine(Resources.FollowingComponentsWereUnlocked +
                                string.Join(", ", unlockedComponentList.Select(x => x.Name)));
                    }
                    else
                    {
                        // An empty result is treated as an error even when the code was valid, for
                        // example when all matching components were already unlocked.
                        throw new BaseException("No component was unlocked or the components were already unlocked.");
                    }
                }
                else
                {
                    throw new BaseException(Resources.NotValidLoc);
                }
            }
            catch (Exception e)
            {
                ErrorMessage(e, Resources.Installation_sets_error);
                Environment.Exit(-1);
            }
        }

        public void UpdateProduct(UpdateProduct updateProductOptions)
        {
            try
            {
                if (RetryPendingActions())
                {
                    // With updateVersion true, GetVersion requires a strictly newer build of the
                    // installed version, or it exits. The empty language list skips nothing,
                    // because the install branch of PrepareInstallation is not taken in this mode.
                    var action = PrepareInstallation(updateProductOptions, new List<string>(), true);
                    Console.WriteLine(Resources.ProductUpdateProcessStarted);
                    // Registers the selected build from the repository's local path under the new
                    // label, which starts the update through the product handler.
                    _productHandler.InsertProductInfoIntoDb(_productService.LocalRepositoryPathUri.LocalPath, action);
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception e)
            {
                ErrorMessage(e, Resources.Error_Occured_While_UpdatingProduct);
                Environment.Exit(-1);
            }
        }

        public void InstallAddOn(InstallAddOn installAddOnOptions)
        {
            try
            {
                if (RetryPendingActions())
                {
                    // The add-on file is imported directly, without any product preparation. A
                    // failed import prints the service's output and exits.
                    var result = _componentService.ImportExternalComponent(installAddOnOptions.ComponentPath, true);
                    if (!result.Response)
                    {
                        Console.WriteLine(result.Output);
                        Environment.Exit(-1);
                    }

                    // The add-on label is the file name without its extension. For example,
                    // C:\addons\Tool_1.2.zip gives "Tool_1.2".
                    var addOnLabels = new List<string>
                    {
                        Path.GetFileNameWithoutExtension(installAddOnOptions.ComponentPath)
                    };

                    _componentService.ExecuteAddOns(addOnLabels, null);
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception e)
            {
                ErrorMessage(e, Resources.AddOn_InstallationError);
                Environment.Exit(-1);
            }

            // This line is reached only when no exit happened, because Environment.Exit ends the
            // process inside the branches above.
            Console.WriteLine(Resources.AddOnInstallationCompleted);
        }

        public void InstallAddOns(IInstallAddOns installLatestAddOns, SortType sortType)
        {
            try
            {
                if (RetryPendingActions())
                {
                    // This call sets up AddOnComponentList and SelectedVersion, which
                    // GetAddOnLabel reads. It must therefore run before the labels are resolved.
                    PrepareInstallation(installLatestAddOns);
                    List<string> addOns = new List<string>();
                    foreach (var availableItem in installLatestAddOns.AddOns)
                    {
                        // Each requested name or label is resolved to a concrete add-on label
                        // according to sortType. An unknown add-on throws a BaseException and
                        // stops the whole command.
                        var addOn = GetAddOnLabel(availableItem, sortType);
                        addOns.Add(addOn);
                    }

                    // Install labels are passed as the first argument, and null means there is
                    // nothing to uninstall.
                    _componentService.ExecuteAddOns(addOns, null);
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception e)
            {
                ErrorMessage(e, Resources.AddOn_InstallationError);
                Environment.Exit(-1);
            }

            Console.WriteLine(Resources.AddOnInstallationCompleted);
        }

        public IReadOnlyCollection<AddOnDTO> GetAvailableAddOns(IProductDetails availableAddOns)
        {
            try
            {
                // With getCommand true, only the repository is read. No product is registered in
                // the database.
                PrepareInstallation(availableAddOns, null, false, true);
                return _productService.AddOnComponentList;
            }
            catch (Exception e)
            {
                ErrorMessage(e, Resources.AddOn_InstallationError);
                Environment.Exit(-1);
            }

            return null;
        }

        public void UnInstallAddOns(IUnInstallAddOns unInstallAddOns, SortType sortType)
        {
            try
            {
                if (RetryPendingActions())
                {
                    // This call builds the product service for the installed product, so
                    // GetAddOnLabel can see both the available and the installed add-ons.
                    PrepareUninstallation(unInstallAddOns);
                    List<string> addOns = new List<string>();
                    foreach (var availableItem in unInstallAddOns.AddOns)
                    {
                        var addOn = GetAddOnLabel(availableItem, sortType);
                        addOns.Add(addOn);
                    }

                    // Uninstall labels are passed as the second argument, with no add-ons to
                    // install.
                    _componentService.ExecuteAddOns(null, addOns);
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception e)
            {
                ErrorMessage(e, Resources.ErrorOccuredWhileUninstallingAddOn);
                Environment.Exit(-1);
            }

            Console.WriteLine(Resources.AddOnUninstallationCompleted);
        }

        /// <summary>
        /// This method retries the pending actions if existed
        /// </summary>
        /// <returns>true if the process can continue</returns>
        private bool RetryPendingActions()
        {
            try
            {
                Console.WriteLine(Resources.CheckingPendingActions);
                // An empty pending list lets the command continue immediately.
                var pendingActionList = _componentService.GetPendingComponentList();
                if (pendingActionList.Count == 0)
                {
                    Console.WriteLine(Resources.PendingActionsNotExsited);
                    return true;
                }
                Console.WriteLine(Resources.ExecutingPendingActions);
                _componentService.ExecutePendingActions(pendingActionList);
                Console.WriteLine(Resources.PendingActionExecutionCompleted);
                return true;
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + Environment.NewLine + e.StackTrace);
                // The check compares exact types, so subclasses of DirectoryNotFoundException or
                // WebException are not matched. Those cases fall through to the failure path.
                if (e.InnerException != null)
                {
                    if (e.InnerException.GetType() == typeof(DirectoryNotFoundException) || e.InnerException.GetType() == typeof(WebException))
                    {
                        _databaseService.ClearPendingActions(); // to remove pending actions that will not execute
                        return true;
                    }
                }
                // Any other failure blocks the calling command, because the caller exits on false.
                Console.WriteLine(Resources.PendingActionsFailed + e.Message);
                Console.WriteLine(Resources.ProcessCanNotContinue);
                return false;
            }
        }

        public string PrepareInstallation(IProductDetails product, IEnumerable<string> languages = null, bool updateVersion = false, bool getCommand = false)
        {
            // Only id, source, version and build are copied from the options.
            var productDetails = GetProductDetails(product);
            // A null source fails before any repository access. Otherwise, the product list is
            // refreshed from the source as a side effect of the check.
            if (productDetails.Source == null || !CheckIsLocalRepositoryValid(productDetails.Source))
            {
                throw new BaseException("Specified source is not valid.");
            }
            // Both lookups throw a BaseException when the product or the version and build cannot
            // be found in the refreshed list.
            var selectedProduct = GetProduct(productDetails.ProductId);
            var selectedVersion = GetVersion(selectedProduct, productDetails.Version, productDetails.Build, updateVersion, getCommand);
            // The product service is built for the chosen product and version. Later calls read
            // ProductComponentList, SelectedVersion and AddOnComponentList from it.
            _productService.CreateService(selectedProduct, selectedVersion);
            // A fresh install is assumed only when no installed entry has this product id and
            // version, and neither updateVersion nor getCommand is set. Any other case is treated
            // as an update of an existing product.
            if (_productHandler.AvailableProducts.Products.Values.ToList().Count(x => x.Version.ToString().Equals(selectedVersion.Version.ToString()) && x.Id.Equals(selectedProduct.Id)) == 0 && !updateVersion && !getCommand)
            {
                //for install
                InsertIntoDb(languages.Distinct().ToList(), selectedVersion.MeiMinimumInstalledVersion);
                // InsertIntoDb throws when the MEI minimum is not met, so the type is set only
                // after a successful registration.
                _productHandler.InstallationType = InstallationType.FullProductInstallation;
            }
            else
            {
                _productHandler.InstallationType = InstallationType.UpdateProduct;
            }

            return selectedVersion.ProductLabel;
        }

        public string PrepareUninstallation(IUninstallDetails product)
        {
            // Uninstall-side preparation always uses the UpdateProduct installation type.
            _productHandler.InstallationType = InstallationType.UpdateProduct;
            var productLabel = GetInstalledProductLabel(product.ProductId, product.Version);
            // The product list is read from a folder named after the installed product label under
            // the fixed ProgramData path. For example, label "P_1" becomes
            // C:\ProgramData\JaldeMex\WebInstaller\P_1.
            _productService.UpdateProductList(Path.Combine("C:\\ProgramData\\JaldeMex\\WebInstaller\\", productLabel));
            // The service is built from the label alone, not from a repository version.
            _productService.CreateService(productLabel);
            return productLabel;
        }

        private IProduct GetProduct(string productId)
        {
            try
            {
                // The product list must already be refreshed by CheckIsLocalRepositoryValid, or
                // this searches stale data.
                var existingProducts = _productService.AvailableProducts.ToList();
                if (productId == null)
                {
                    throw new ArgumentException();
                }
                // First throws when no product has this id. That exception, like the
                // ArgumentException for a null id, is logged and replaced by one BaseException.
                return existingProducts.First(availableProduct => availableProduct.Id == productId);
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + Environment.NewLine + e.StackTrace);
                throw new BaseException("Specified product is not available at selected source.");
            }
        }

        private IVersion GetVersion(IProduct selectedProduct, string versionNumber, string buildNumber, bool updateVersion, bool getCommand)
        {
            try
            {
                // These are all available builds of the selected product in the current source.
                var existingProducts = _productService.GetVersionList(selectedProduct, false).ToList();
                if (versionNumber == null)
                {
                    // A missing version picks the highest one. For example, versions 1.0 and 2.1
                    // give "2.1".
                    versionNumber = existingProducts.OrderBy(v => v.Version).ToList().Last().Version.ToString();
                }
                if (buildNumber == null)
                {
                    // A missing build picks the highest build of that version, compared as
                    // System.Version. For example, "1.10" beats "1.2". Build strings must parse as
                    // versions, or the call throws and is wrapped below.
                    buildNumber = existingProducts.Where(x => x.Version.ToString().Equals(versionNumber)).ToList().OrderBy(x => new Version(x.Build)).ToList().Last().Build;
                }

                var installedProducts = _productHandler.AvailableProducts.Products.Values.Select(x => x).ToList();
                // Case one: the version is already installed and this is a plain install. The
                // build that is returned is the installed one, not the requested build.
                if (installedProducts.Count(x => x.Version.ToString().Equals(versionNumber) && x.Id.Equals(selectedProduct.Id)) > 0 && !updateVersion && !getCommand)
                {
                    var installedVersion = installedProducts.First(x => x.Version.ToString().Equals(versionNumber) && x.Id.Equals(selectedProduct.Id));
                    return existingProducts.First(x => x.Version.ToString().Equals(versionNumber) && new Version(x.Build).Equals(new Version(installedVersion.Build)));
                }
                // Case two: the version is installed and an update is requested. For example, an
                // installed build of 1.5 with a requested build of 1.5 prints a message and exits,
                // while 1.6 is returned.
                if (installedProducts.Count(x => x.Version.ToString().Equals(versionNumber) && x.Id.Equals(selectedProduct.Id)) > 0 & updateVersion && !getCommand)
                {
                    var newProductVersion = existingProducts.First(x => x.Version.ToString().Equals(versionNumber) && x.Build.Equals(buildNumber));
                    var existingVersion = installedProducts.First(x => x.Version.ToString().Equals(versionNumber) && x.Id.Equals(selectedProduct.Id));
                    if (new Version(newProductVersion.Build) <= new Version(existingVersion.Build))
                    {
                        Console.WriteLine(Resources.NoNewerBuildIsAvailable);
                        Environment.Exit(-1);
                    }
                    // This returns the requested build that was compared above.
                    return newProductVersion;
                }

                // Case three, for everything else: the version and build must match exactly as
                // strings.
                return existingProducts.First(x => x.Version.ToString().Equals(versionNumber) && x.Build.Equals(buildNumber));
            }

            catch (Exception e)
            {
                UpdateLog.Error(e.Message + Environment.NewLine + e.StackTrace);
                throw new BaseException("Specified version or build is not available at selected source.");
            }
        }

        private string GetInstalledProductLabel(string productId, string versionNumber)
        {
            try
            {
                // When several installed entries share the id and version, the last one in
                // dictionary order is used. No match throws a BaseException.
                return _productHandler.AvailableProducts.Products.Values.Select(x => x)
                    .ToList().Last(x => x.Version.ToString().Equals(versionNumber) && x.Id.Equals(productId)).Label;
            }
            catch
            {
                throw new BaseException("Specified version is not installed.");
            }
        }

        private void SelectSets(List<string> setNames, bool install)
        {
            // Sets are identified by their English name text. A set without an "en" name makes
            // First throw.
            var availableSets = _productService.ProductComponentList.Sets;
            foreach (var set in availableSets)
            {
                // First, every available set is registered with both flags false. A set is marked
                // selected when it is not installed yet, which keeps the existing state before the
                // requested sets are applied.
                var selected = set.InstallationStatus != InstallationStatus.Installed;
                _componentService.AddSelectedSet(set.Name.First(name => name.Language == "en").Text, false, false,
                    selected);
            }

            // Requested names that match no available set are collected and reported together
            // before anything is applied. For example, "A, Z" with only A available reports "Z".
            var unavailableSets = setNames.Where(n => !availableSets.Select(n1 => n1.Name.First(name => name.Language == "en").Text).Contains(n)).ToList();
            if (unavailableSets.Count > 0)
            {
                throw new BaseException("Specified set(s) could not be found: " + string.Join(", ", unavailableSets));
            }
            foreach (var name in setNames)
            {
                // For install this calls (name, true, false, false), and for uninstall it calls
                // (name, false, true, true).
                _componentService.AddSelectedSet(name, install, !install,
                    !install);
            }
        }

        private void ErrorMessage(Exception e, string externalMessage)
        {
            // The full exception is always logged, whatever is printed to the console.
            UpdateLog.Error(e.Message + "\n" + e.StackTrace);
            // Only an exact BaseException prints its message alone. Subclasses and other
            // exceptions get the command's context message followed by the error text.
            if (e.GetType() == typeof(BaseException))
            {
                Console.WriteLine(e.Message);
                return;
            }
            Console.WriteLine(externalMessage + "\r\n" + Resources.Error + e.Message);
        }

        private void InsertIntoDb(List<string> languages, string meiMinimumInstalledVersion)
        {
            // Registration happens only when the installed MEI meets the version's minimum.
            // Otherwise, MEINotSupportedError is thrown.
            if (_productHandler.IsProductMinRequirementFullFilled(meiMinimumInstalledVersion))
            {
                _productHandler.InsertProductInfoIntoDb(_productService.LocalRepositoryPathUri.LocalPath,
                    _productService.SelectedVersion.ProductLabel);
                // With no languages given, every available language tag of the newly registered
                // product is installed. This lookup requires the insert above to have added the
                // label.
                if (languages == null || !languages.Any())
                {
                    languages = new List<string>();
                    foreach (var lang in _productHandler.AvailableProducts.Products[
                            _productService.SelectedVersion.ProductLabel].LanguageConfiguration.AvailableLanguages)
                        languages.Add(lang.Tag);
                }
                _productHandler.UpdateInstallLanguageList(_productService.SelectedVersion.ProductLabel,
                    languages.ToList());
                return;
            }
            throw new BaseException(Resources.MEINotSupportedError);
        }

        private bool CheckIsLocalRepositoryValid(string sourcePath)
        {
            // The literal source value "Online" first checks that the server responds, then loads
            // products from the default path.
            if (sourcePath == SourceMode.Online.ToString())
            {
                if (!_downloadManagerService.GetServerResponse())
                {
                    throw new BaseException(Resources.Bad_ServerReponse);
                }
                _productService.UpdateProductList(_productService.DefaultPathUri.LocalPath);
            }
            else if (File.Exists(sourcePath))
            {
                _productService.UpdateProductList(Path.GetDirectoryName(sourcePath));
            }
            else
            {
                throw new BaseException(Resources.LocalRepositoryPathNotValid);
            }
            // Returns true or throws, never false.
            return true;
        }

        private ProductDetails GetProductDetails(IProductDetails installProductOptions)
        {
            var productDetails = new ProductDetails()
            {
                ProductId = installProductOptions.ProductId,
                Source = installProductOptions.Source,
                Version = installProductOptions.Version,
                Build = installProductOptions.Build
            };
            return productDetails;
        }

        private string GetAddOnLabel(string addOn, SortType sortType)
        {
            try
            {
                var addOnLabels = new List<string>();
                // ByLabel: the argument must equal either an available add-on's file name without
                // extension or an installed parent add-on's label. No match throws, and the
                // exception is wrapped below.
                if (sortType == SortType.ByLabel)
                {
                    foreach (var availableItem in _productService.AddOnComponentList)
                    {
                        addOnLabels.Add(Path.GetFileNameWithoutExtension(availableItem.ContainerComponent.Manifest.ValviliaFile.File));
                    }

                    foreach (var installedAddon in _databaseService.GetParentAddons(_productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel]).Select(x => x.Label).ToList())
                    {
                        addOnLabels.Add(installedAddon);
                    }
                    return addOnLabels.First(x => x != null && x.Equals(addOn));
                }
                else
                {                    
                    // Versions and builds are sorted ascending, so Last gives the
                    // highest version with its highest build. That entry is what gets compared and
                    // picked below.
                    var listOfAvailableAddOns = _productService.AddOnComponentList
                        .Where(x => x.ContainerComponent.Manifest.Name.Equals(addOn))
                        .OrderBy(x => new Version(x.ContainerComponent.Manifest.XmlVersion))
                        .ThenBy(x => new Version(x.ContainerComponent.Manifest.XmlBuild)).ToList();
                    var listOfInstalledAddOns = _databaseService
                            .GetParentAddons(_productHandler.AvailableProducts.Products[
                                _productService.SelectedVersion.ProductLabel])
                        .Where(x => x.Name.Equals(addOn))
                        .OrderBy(x => new Version(x.Manifest.XmlVersion))
                        .ThenBy(x => new Version(x.Manifest.XmlBuild)).ToList();
                    if (listOfAvailableAddOns.Count > 0)
                    {
                        // Only the Build parts are compared here. For example, an available build
                        // of 1.4 against an installed 1.3 returns the available file name, while
                        // an installed 1.5 returns the installed label.
                        if (listOfInstalledAddOns.Count == 0 || new Version(listOfAvailableAddOns.Last().ContainerComponent.Manifest.XmlBuild) >=
                            new Version(listOfInstalledAddOns.Last().Manifest.XmlBuild))
                        {
                            return Path.GetFileNameWithoutExtension(listOfAvailableAddOns.Last().ContainerComponent
                                .Manifest.ValviliaFile.File);
                        }
                    }
                    // This also covers the case where nothing is available. If neither list has
                    // the add-on, Last throws and the caller gets a BaseException.
                    return listOfInstalledAddOns.Last().Label;
                }
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + Environment.NewLine + e.StackTrace);
                throw new BaseException("Specified AddOn is not available: " + addOn);
            }
        }

        /// <summary>
        /// This method shows a closing message, cancels the running installer action and download
        /// and waits until the current action is completed.
        /// </summary>
        public void CloseMainWindow()
        {
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine(Resources.ClosingMainWindowPopUp);
            // The installer action and the download are both cancelled before the wait, so the
            // running action can report completion.
            _componentService.CancelInstallerAction();
            _downloadManagerService.CancelCurrentProcess();
            // Waits in 100 ms steps until the action started last reports completion through the
            // installer progress event. It stops right away when no action has started yet.
            while (_currentActionProgressEventArgs != null && !_currentActionProgressEventArgs.IsActionCompleted)
            {
                System.Threading.Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            // The null-conditional calls skip services that were never supplied.
            _productHandler?.Dispose();
            _offlineMediumService?.Dispose();
            // Event handlers are removed last, after both services are disposed.
            UnSubscribeComponentServiceEvents();
        }
    }
}
