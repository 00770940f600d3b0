/*
 * Keeps an in-memory list of installer products loaded from the database service and refreshes
 * each component's installed state from MSI queries and database records. It also works out which
 * components to uninstall and install when a product is replaced or removed. AddAvailableProducts
 * rebuilds AvailableProducts after every database change, in a fixed order: attach add-ons,
 * refresh status, compute required components, resolve install paths, extract the stored
 * specification archives and write per-component marker files. New product metadata enters through
 * InsertProductInfoIntoDb and UpdateProductMetaData, which either stores a fresh product or runs
 * ReplaceProduct and then ModifyProduct; these share the old and new component lists through
 * instance fields. The actual install and uninstall work is handed to event subscribers, which
 * report back through the IsInstallCompleted or IsUninstallCompleted flag on the event arguments.
 */
using AutoMapper;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JaldeMex.Installer.Data;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.DTOs;
using JaldeMex.Installer.Engine.Extractor;
using JaldeMex.Installer.Engine.LocalOfferCode;
using JaldeMex.Installer.Engine.MsiSeviceHandler;
using JaldeMex.Installer.Engine.Properties;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Manifest;
using JaldeMex.Installer.Manifest.ProductComponentList;
using JaldeMex.Installer.Manifest.ProductList;
using JaldeMex.Installer.Manifest.ProductVersionList;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using JaldeMex.Installer.Utilities;
using JaldeMex.Installer.WindowsApi;
#pragma warning disable 67

namespace JaldeMex.Installer.Engine.Product
{
    /// <summary>
    /// Every event is invoked synchronously. During a replacement the events fire on the worker
    /// task started by InsertProductInfoIntoDb or ModifyProduct, and that task waits until every
    /// handler has returned.
    /// </summary>
    public class ProductHandler : IBaseService, IDisposable, IProductHandler
    {
        /// <summary>
        /// Root folder for everything this class writes to disk: the transient .valvilia archives,
        /// the unpacked per-product folders, the SelectedVersions copies the manifests are read
        /// from, and the Sesu marker tree.
        /// </summary>
        private static readonly string ProgramDataFolder = Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller");
        /// <summary>
        /// Subkey under HKLM, opened in the 32-bit registry view, that receives the
        /// UninstallationNotAllowed value. It is only opened and never created, so if it does not
        /// exist OpenSubKey returns null and the write is skipped.
        /// </summary>
        private const string MachineExpertInstallerProductRegKey =
            @"Software\JaldeMex\Machine Expert Installer\Machine Expert Installer";

        /// <summary>
        /// Replaced as a whole on every AddAvailableProducts call. Most members look a product up
        /// with First on its label, so an unknown label throws InvalidOperationException.
        /// </summary>
        public List<InstallerProductConfiguration> AvailableProducts { get; private set; } 
        private readonly DatabaseService _databaseService;
        private readonly ILocalOfferCodeService _localOfferCodeService;
        private readonly ComponentDependencyExtractor _componentDependencyExtractor;
        /// <summary>
        /// These four fields are filled by ReplaceProduct and then read by ModifyProduct,
        /// AddPendingActions and the ModifyProduct continuation. A second replacement that starts
        /// before the first finishes would overwrite them.
        /// </summary>
        private List<ComponentInfo> _oldProductComponentsUninstallList;
        private List<ComponentInfo> _newerProductComponentsInstallationList;
        private InstallerProductConfiguration _oldProduct;
        private string _newerProductLabel;
        public InstallationType InstallationType { get; set; }
        private bool _disposed;

        /// <summary>
        /// The product list is loaded straight away, with true, so
        /// Utility.DeleteBasicProductSpecificationFiles runs once before the specification files
        /// are extracted again from the database.
        /// </summary>
        public ProductHandler(DatabaseService databaseService, ILocalOfferCodeService localOfferCodeService)
        {
            _componentDependencyExtractor = new ComponentDependencyExtractor();
            _databaseService = databaseService;
            _localOfferCodeService = localOfferCodeService;
            _databaseService?.VerifyExistedProductDataValidOrNot();
            AddAvailableProducts(true);
        }

        /// <summary>
        /// Throws InvalidOperationException when no product has the given label.
        /// </summary>
        public void ResetComponentActions(string productLabel)
        {
            foreach (var component in AvailableProducts.First(x => x.Label == productLabel).Components)
            {
                component.ResetActions();
            }
        }


        /// <summary>
        /// A null or empty required version means there is no requirement. Otherwise the strings
        /// are compared as versions: "2.1" &gt;= "2.0.5" is true because the minor part 1 is
        /// greater than 0. new Version throws when either string is null or is not made of two to
        /// four numeric parts.
        /// </summary>
        public bool IsProductMinRequirementFullFilled(string requiredProductVersion)
        {
            var currentInstalledMeiVersion = MsiHandlerUtilityMethods.GetMeiInstalledVersion();

            return string.IsNullOrEmpty(requiredProductVersion) ||
                   new Version(currentInstalledMeiVersion) >= new Version(requiredProductVersion);
        }

        /// <summary>
        /// StartedEvent is raised by ReplaceProduct only when there is something to uninstall or
        /// install. CompletedEvent is raised at the end of the ModifyProduct continuation, but only
        /// when the uninstall step succeeded.
        /// </summary>
        public  event EventHandler UpdateProductProcessStartedEvent;
        public  event EventHandler UpdateProductProcessCompletedEvent;

        public void InsertProductInfoIntoDb(string sourcePath, string productLabel)
        {
            UpdateLog.Info("Inserting into DB: " + productLabel);

            try
            {
                // The work runs on a pool task and is awaited with Wait, so any exception arrives
                // wrapped in an AggregateException. The catch logs both levels and rethrows the
                // inner exception so callers see the underlying error type.
                Task.Factory.StartNew(() => { UpdateProductMetaData(sourcePath, productLabel); }).Wait();
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + System.Environment.NewLine + e.StackTrace);
                UpdateLog.Error(e.InnerException?.Message + System.Environment.NewLine + e.InnerException?.StackTrace);
                throw e.InnerException ?? e;
            }
        }

        /// <summary>
        /// Returns the first installed product, in AvailableProducts order, whose name matches any
        /// RequiresProduct entry of the component and whose version lies in [MinVersion,
        /// MaxVersion]. A null MaxVersion means there is no upper bound. For example, with Min 1.0
        /// and Max 2.0, an installed "1.5" matches, while "2.0.1" does not because it is greater
        /// than 2.0. A null component gives false with a null product.
        /// </summary>
        public Result IsMinimumRequirementFullFilled(ComponentInfo component)
        {
            // Check product based component existed or not
            foreach (var product in AvailableProducts)
            {
                if (component != null)
                {
                    foreach (var requiresEntry in component.Requirements.RequiresProduct)
                    {
                        if (product.IsInstalled && requiresEntry.Name == product.Name)
                        {
                            if (requiresEntry.MinVersion <= new Version(product.Version))
                            {
                                if (requiresEntry.MaxVersion == null ||
                                    requiresEntry.MaxVersion >= new Version(product.Version))
                                {
                                    return new Result(true, product);
                                }
                            }
                        }
                    }
                }
            }
            return new Result(false, null);
        }
        /// <summary>
        /// Same search as the ComponentInfo overload, driven by a requirements object. There is no
        /// null check here, so requirements and its RequiresProduct must not be null.
        /// </summary>
        public Result IsMinimumRequirementFullFilled(RequirementsDTO requirements)
        {
            // Check product based component existed or not
            foreach (var product in AvailableProducts)
            {
                foreach (var requiresEntry in requirements.RequiresProduct)
                {
                    if (product.IsInstalled && requiresEntry.Name == product.Name)
                    {
                        if (requiresEntry.MinVersion <= new Version(product.Version))
                        {
                            if (requiresEntry.MaxVersion == null ||
                                requiresEntry.MaxVersion >= new Version(product.Version))
                            {
                                return new Result(true, product);
                            }
                        }
                    }
                }
            }
            return new Result(false, null);
        }

        /// <summary>
        /// An unknown label returns Available. An exception thrown while computing, for example a
        /// null or malformed MSI version string, is logged and also returns Available, because the
        /// status is only reassigned after every list is built.
        /// </summary>
        public InstallationStatus GetProductInstallationStatus(string productLabel)
        {
            InstallationStatus installationStatus = InstallationStatus.Available;

            try
            {
                if (AvailableProducts.Count(x => x.Label.Equals(productLabel)) == 0)
                    return installationStatus;


                // Core components only: entries tied to a local offer, bound to another product's
                // label, or marked external are left out of the status calculation.
                var components = AvailableProducts.First(x => x.Label.Equals(productLabel)).Components
                    .Where(
                        x => x.LocalOfferId == null && x.CorrespondingProductLabel == null && !x.IsExternalComponent)
                    .ToList();

                // The installed set is filtered only by local offer. It can therefore include
                // add-ons and components bound to other labels, and any of them makes the product
                // count as having something installed.
                var installedComponents = AvailableProducts.First(x => x.Label.Equals(productLabel)).Components.Where(
                    x => x.LocalOfferId == null && x.IsInstalled).ToList();

                // A core, non-add-on component counts as available when no installed component
                // shares its name, or when its MSI version is greater than that of the first
                // installed component with that name. Since that first match is often the
                // component itself, the version test finds an upgrade only when the product lists
                // a second same-name entry with a higher MSI version.
                var availableComponents = components.Where(n => !n.IsAddOn && (!(installedComponents.Select(n1 => n1.Name).Contains(n.Name)) || (n.MsiVersionString != null) && installedComponents.Count(n1 => n1.Name.Equals(n.Name)) > 0 && new Version(n.MsiVersionString) > new Version(installedComponents.First(n1 => n1.Name.Equals(n.Name)).MsiVersionString))).ToList();


                // Something installed plus something still available gives AlreadyInstalled.
                // Nothing available gives UpToDate. Nothing installed with something available
                // keeps the initial Available.
                if (installedComponents.Any() && availableComponents.Count > 0)
                {
                    installationStatus = InstallationStatus.AlreadyInstalled;
                }
                else if (availableComponents.Count == 0)
                {
                    installationStatus = InstallationStatus.UpToDate;
                }
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + "\n" + e.StackTrace);
            }
            return installationStatus;
        }

        
        /// <summary>
        /// Components with both an upgrade code and a product code are checked through MSI. Every
        /// other component falls back to the database's record for this product label. IsInstalled
        /// is not cleared when the MSI product is absent or the database has no record, so those
        /// components keep the value they were loaded with.
        /// </summary>
        private void UpdateComponentsStatus(InstallerProductConfiguration product)
        {
            var components = product.Components;
            if (components != null && components.Count <= 0)
                return;

            try
            {
                if (components == null) return;
                {
                    foreach (var localComponent in components)
                    {
                        // A component is marked unlocked only if it has a local offer id and the
                        // local offer code service reports that id as unlocked.
                        localComponent.IsLocalOfferCodeUnlocked = localComponent.LocalOfferId != null &&
                                                                  _localOfferCodeService.IsLocalOfferIdUnlocked(
                                                                      localComponent.LocalOfferId);

                        if (localComponent.UpgradeCode != null && localComponent.ProductCode != null)
                        {
                            if (!MsiHandler.IsProductCodeInstalled(
                                localComponent.ProductCode, new Guid(localComponent.UpgradeCode ?? throw new InvalidOperationException()))) continue;
                            
                            // If the MSI product is present, the component counts as installed
                            // when no package code is recorded. When a package code is recorded,
                            // the next check must also find the same package code installed.
                            localComponent.IsInstalled = String.IsNullOrEmpty(localComponent.PackageCode);

                            if (MsiHandler.GetInstalledPackageCode(localComponent.ProductCode) ==
                                localComponent.PackageCode)
                            {
                                localComponent.IsInstalled = true;
                            }
                        }
                        else if (_databaseService.IsBaseComponentInstalled(localComponent.Label, product.Label))
                        {
                            localComponent.IsInstalled = true;
                        }
                    }

                    // Runs after the MSI and database pass, so for container components the
                    // database's container record always has the last word on IsInstalled.
                    foreach (var localComponent in components)
                    {
                        if (localComponent.IsContainerValvilia)
                        {
                            localComponent.IsInstalled =
                                _databaseService.IsContainerValviliaInstalled(localComponent.Label);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + "\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// The registry flag is refreshed after all products are processed, because it depends on
        /// the installed state of every component.
        /// </summary>
        public void UpdateProductComponentsStatus()
        {
            foreach (var product in AvailableProducts)
            {
                UpdateComponentsStatus(product);
            }

            UpdateRegistryKeyUninstallationNotAllowed();
        }

        /// <summary>
        /// The label is split into id, version and build. The components come from the
        /// specification the repository lists for that build. If that specification yields no
        /// components, nothing is stored or replaced.
        /// </summary>
        private void UpdateProductMetaData(string localRepositoryPath, string productLabel)
        {
            var newProduct = GetBasicProductInfo(productLabel);
            var productSpecificationFilePath =
                GetProductSpecificationFilePath(localRepositoryPath, productLabel);
            var specificationNewProductVersion = new Version(newProduct.Version);
            var components = GetComponents(localRepositoryPath, productSpecificationFilePath);

            if (components.Count == 0) return;

            InstallerProductConfiguration existProduct = null;
            foreach (var existedProduct in AvailableProducts)
            {
                // Only a product with the same Id can be replaced. When several such products have
                // an equal version, the last one in the list wins because the loop keeps
                // overwriting existProduct.
                if (existedProduct.Id != newProduct.Id) continue;

                var currentProductVersion = new Version(existedProduct.Version);

                var productVersion = new Version(currentProductVersion.Major != -1 ? currentProductVersion.Major : 0,
                    currentProductVersion.Minor != -1 ? currentProductVersion.Minor : 0,
                    currentProductVersion.Build != -1 ? currentProductVersion.Build : 0);
                var requestedProductVersion =
                    new Version(
                        specificationNewProductVersion.Major != -1 ? specificationNewProductVersion.Major : 0,
                        specificationNewProductVersion.Minor != -1 ? specificationNewProductVersion.Minor : 0,
                        specificationNewProductVersion.Build != -1 ? specificationNewProductVersion.Build : 0);

                if (productVersion == requestedProductVersion)
                    existProduct = existedProduct;
            }


            if (existProduct != null)
            {
                if (existProduct.IsInstalled)
                {
                    if (existProduct.Label == newProduct.Label || existProduct.Id == newProduct.Id)
                    {
                        // The forward case is a newer version, or the same version string with an
                        // equal or higher build. Build strings are parsed as versions, so they
                        // need two to four numeric parts. For example, "4.1" <= "4.2" leads to a
                        // replace with false; anything else falls through to the replace with
                        // true.
                        if (new Version(existProduct.Version) < specificationNewProductVersion ||
                            (existProduct.Version == newProduct.Version &&
                             new Version(existProduct.Build) <= new Version(newProduct.Build)))
                        {
                            ReplaceProduct(localRepositoryPath, existProduct, newProduct.Label, components,false);
                            return;
                        }
                    }

                    ReplaceProduct(localRepositoryPath, existProduct, newProduct.Label, components,true);
                }
                else
                {
                    // A matching product that is not installed has nothing to migrate, so its row
                    // is simply dropped and the new metadata is stored under the new label.
                    _databaseService.DeleteProduct(existProduct.Label);
                    StoreProductMetaData(localRepositoryPath, newProduct.Label);
                }
            }
            else
                StoreProductMetaData(localRepositoryPath, newProduct.Label);
        }

        /// <summary>
        /// Compares the old product's installed, non-add-on components with the new specification
        /// by Name. An exact Version and Build match keeps the component untouched. Any other
        /// same-name entries become installs and the old component becomes an uninstall. Old
        /// components with no same-name entry are only uninstalled, and new components with no old
        /// counterpart are not scheduled here. For example, old A 1.0 and B 2.0, against new A 1.1,
        /// B 2.0 and C, gives: uninstall A, install the new A, keep B, and leave C unscheduled.
        /// </summary>
        private void ReplaceProduct(string localRepositoryPath,
            InstallerProductConfiguration oldProduct, string newProductLabel, List<ComponentInfo> newProductComponents,
            bool isUpdatetoPreviousVersion)
        {
            var oldProductComponents = AvailableProducts.First(x => x.Label.Equals(oldProduct.Label)).Components
                .Where(component => component.IsInstalled && !component.IsAddOn)
                .Select(component => component).ToList();

            _newerProductLabel = newProductLabel;

            _oldProductComponentsUninstallList = new List<ComponentInfo>();

            _newerProductComponentsInstallationList = new List<ComponentInfo>();

            var uninstallableComponents = new List<ComponentInfo>();

            foreach (var oldComponent in oldProductComponents)
            {
                var uninstallComponentLabel = oldComponent.Label;

                var installableComponents = new List<ComponentInfo>();

                foreach (var newComponent in newProductComponents)
                {
                    if (newComponent.Name != oldComponent.Name) continue;

                    // An exact match sets installableComponents to null and breaks. Any differing
                    // same-name entry added earlier in this loop is therefore discarded along with
                    // it.
                    if (newComponent.Version == oldComponent.Version  && newComponent.Build == oldComponent.Build)
                    {
                        // Component not make change
                        uninstallComponentLabel = string.Empty;
                        installableComponents = null;
                        break;
                    }
                    installableComponents.Add(newComponent);
                }
                if (!string.IsNullOrEmpty(uninstallComponentLabel))
                    uninstallableComponents.Add(oldComponent);

                if (installableComponents != null)
                    foreach (var installableComponent in installableComponents)
                    {
                        // Skips a component already scheduled through another old component, so
                        // each new component appears once.
                        if (_newerProductComponentsInstallationList.Any(component =>
                            component == installableComponent)) continue;

                        // Replacements for MSI prerequisites are put at the front so they install
                        // before the rest. Because each one is inserted at index 0, two such
                        // prerequisites found in the order P1, P2 end up in the order P2, P1.
                        if (installableComponent.UpgradeCode != null && IsPrerequisite(oldComponent))
                            _newerProductComponentsInstallationList.Insert(0, installableComponent);

                        else
                            _newerProductComponentsInstallationList.Add(installableComponent);
                    }
            }

            // Puts the uninstall set into dependency order with prerequisites last. Components the
            // dependency extractor does not return are dropped at this point.
            _oldProductComponentsUninstallList = GetUninstallationList(oldProduct.Label, uninstallableComponents);

            if (_oldProductComponentsUninstallList.Count != 0 || _newerProductComponentsInstallationList.Count != 0)
                RaiseUpdateProductProcessStartedEvent(this);

            _oldProduct = oldProduct;

            // ModifyProduct runs even when both lists are empty. In that case it still moves the
            // database records from the old label to the new one.
            ModifyProduct(localRepositoryPath, isUpdatetoPreviousVersion);
        }

        private void ModifyProduct(string localRepositoryPath, bool isUpdatetoPreviousVersion)
        {
            try
            {
                // Both branches delete the old product, relabel its basic installed items, store
                // the new metadata and carry the installed languages over, in that order. Only the
                // uninstall branch also records pending actions and waits for subscribers to
                // report that the uninstall completed. The delete comes first so that
                // StoreProductMetaData, which returns early for a label that is already listed,
                // sees the old label gone.
                Task<bool>.Factory.StartNew(() =>
                {
                    if (_oldProductComponentsUninstallList.Count > 0)
                    {
                        AddPendingActions(localRepositoryPath);
                        RaiseDowngradeActionStartedEvent(this,
                            new DowngradeProcessStartedEventArgs(_oldProduct.Label));
                        // Returning false makes the continuation raise
                        // DowngradeProcessCompletedEvent with isSuccess false and return. The
                        // database then still holds the old product, and the list is not reloaded.
                        if (!RaiseDowngradeComponentsUninstallEvent(this,
                            new UninstallDowngradeComponentsEventArgs(_oldProduct.Label,
                                _oldProductComponentsUninstallList)))
                            return false;

                        DeleteOldProductFromDb(_oldProduct.Label);
                        UpdateProductBasicComponentsLabel(_oldProduct.Label, _newerProductLabel);
                        StoreProductMetaData(localRepositoryPath, _newerProductLabel);
                        // Languages are carried over to the new product.
                        UpdateProductInstalledLanguages(_oldProduct, _newerProductLabel);
                    }
                    else
                    {
                        DeleteOldProductFromDb(_oldProduct.Label);
                        UpdateProductBasicComponentsLabel(_oldProduct.Label, _newerProductLabel);
                        StoreProductMetaData(localRepositoryPath, _newerProductLabel);
                        UpdateProductInstalledLanguages(_oldProduct, _newerProductLabel);
                    }

                    return true;
                }).ContinueWith(isUninstallSuccess =>
                {
                    if (!isUninstallSuccess.Result)
                    {
                        RaiseProductDowngradeProcessCompletedEvent(this,
                            new UpdateProductEventArgs(isSuccess: false, _oldProduct.Label, _newerProductLabel));
                        return;
                    }

                    var isInstallCompleted = false;

                    // Nothing to install means the remaining components already match, so the new
                    // product simply inherits the old installed state.
                    if (_newerProductComponentsInstallationList.Count < 1)
                    {
                        // When nothing needs installing, the new product takes over the old
                        // product's installed flag. This needs StoreProductMetaData to have added
                        // the new label already, otherwise First throws.
                        _databaseService.UpdateProductStatus(
                            AvailableProducts.First(x => x.Label.Equals(_newerProductLabel)), _oldProduct.IsInstalled,
                            localRepositoryPath);
                        ExtraBasicProductFilesToLocalDirectory();
                        isInstallCompleted = true;
                    }
                    else if (_newerProductComponentsInstallationList.Count > 0)
                    {
                        // The subscriber receives only the labels of the components to install and
                        // must set IsInstallCompleted on the arguments before returning.
                        RaiseUpgradeActionStartedEvent(this, new UpgradeProcessStartedEventArgs(_newerProductLabel));

                        isInstallCompleted = RaiseUpgradeComponentsInstallationEvent(this,
                            new InstallUpgradeComponentsEventArgs(_newerProductLabel,
                                _newerProductComponentsInstallationList.Select(component => component.Label)
                                    .ToList()));
                    }

                    RaiseUpgradeCompletedEvent(this,
                        isInstallCompleted
                            ? new UpdateProductEventArgs(isSuccess: true, _oldProduct.Label, _newerProductLabel)
                            : new UpdateProductEventArgs(isSuccess: false, _oldProduct.Label, _newerProductLabel));

                    // Reloaded before the final event so that subscribers see the new label and
                    // its refreshed status.
                    AddAvailableProducts(false);

                    RaiseProductUpdateCompletedEvent(this);
                }).Wait();
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + System.Environment.NewLine + e.StackTrace);
                UpdateLog.Error(e.InnerException?.Message + System.Environment.NewLine + e.InnerException?.StackTrace);
                throw e.InnerException ?? e;
            }
        }

        /// <summary>
        /// Uninstall actions are recorded before install actions, each under the label of the
        /// product it belongs to. This runs only on the uninstall path of ModifyProduct, so a
        /// replacement that only installs records no pending actions.
        /// </summary>
        private void AddPendingActions(string localRepositoryPath)
        {
            foreach (var uninstallComponent in _oldProductComponentsUninstallList)
            {
                AddPendingAction(_oldProduct.Label, localRepositoryPath, uninstallComponent,
                    InstallerAction.Uninstall);
            }

            foreach (var installableComponent in _newerProductComponentsInstallationList)
            {
                AddPendingAction(_newerProductLabel, localRepositoryPath,
                    installableComponent, InstallerAction.Install);
            }
        }

        private void RaiseProductUpdateCompletedEvent(object sender)
        {
            UpdateProductProcessCompletedEvent?.Invoke(sender, EventArgs.Empty);
        }
        private void RaiseUpdateProductProcessStartedEvent(object sender)
        {
            UpdateProductProcessStartedEvent?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Moves the database's basic installed-item records from the old label to the new one.
        /// </summary>
        public void UpdateProductBasicComponentsLabel(string oldProductLabel, string newProductLabel)
        {
            _databaseService.UpdateBasicInstalledItems(oldProductLabel, newProductLabel);
        }

        /// <summary>
        /// A null old product leaves the languages unchanged.
        /// </summary>
        public void UpdateProductInstalledLanguages(InstallerProductConfiguration oldProduct, string newProductLabel)
        {
            if (oldProduct != null)
            {
                UpdateInstalledLanguages(oldProduct.InstalledLanguages, newProductLabel);
            }
        }


        /// <summary>
        /// Reloading right after the delete means later label lookups in the same replacement no
        /// longer find the old product.
        /// </summary>
        private void DeleteOldProductFromDb(string oldProductLabel)
        {
            _databaseService.DeleteProduct(oldProductLabel);
            AddAvailableProducts(false);
        }

        public event EventHandler<UpdateProductEventArgs> DowngradeProcessCompletedEvent;

        public event EventHandler<DowngradeProcessStartedEventArgs> DowngradeProcessStartedEvent;

        public event EventHandler<UpgradeProcessStartedEventArgs> UpgradeProcessStartedEvent;

        public event EventHandler<InstallUpgradeComponentsEventArgs> UpgradeComponentsInstallationStartEvent;

        public event EventHandler<UpdateProductEventArgs> UpgradeCompletedEvent;

        public event EventHandler<UninstallDowngradeComponentsEventArgs> DowngradeComponentsUninstallStartEvent;

        private void RaiseDowngradeActionStartedEvent(object sender, DowngradeProcessStartedEventArgs eventArgs)
        {
            DowngradeProcessStartedEvent?.Invoke(sender, eventArgs);
        }

        private void RaiseUpgradeActionStartedEvent(object sender, UpgradeProcessStartedEventArgs eventArgs)
        {
            UpgradeProcessStartedEvent?.Invoke(sender, eventArgs);
        }

        private void RaiseProductDowngradeProcessCompletedEvent(object sender,
            UpdateProductEventArgs updateProductEventArgs)
        {
            DowngradeProcessCompletedEvent?.Invoke(sender, updateProductEventArgs);
        }

        /// <summary>
        /// Handlers are expected to set IsInstallCompleted on the shared argument object. The flag
        /// is read only after every handler has returned, and with no subscriber the argument's
        /// default value is returned.
        /// </summary>
        private bool RaiseUpgradeComponentsInstallationEvent(object sender,
            InstallUpgradeComponentsEventArgs installUpgradeComponentsEventArgs)
        {
            UpgradeComponentsInstallationStartEvent?.Invoke(sender, installUpgradeComponentsEventArgs);
            return installUpgradeComponentsEventArgs.IsInstallCompleted;
        }

        private void RaiseUpgradeCompletedEvent(object sender, UpdateProductEventArgs updateProductEventArgs)
        {
            UpgradeCompletedEvent?.Invoke(sender, updateProductEventArgs);
        }

        /// <summary>
        /// Same contract as the install event, using IsUninstallCompleted.
        /// </summary>
        private bool RaiseDowngradeComponentsUninstallEvent(object sender,
            UninstallDowngradeComponentsEventArgs uninstallDowngradeComponentsEventArgs)
        {
            DowngradeComponentsUninstallStartEvent?.Invoke(sender, uninstallDowngradeComponentsEventArgs);
            return uninstallDowngradeComponentsEventArgs.IsUninstallCompleted;
        }

        /// <summary>
        /// Same contract for a full product uninstall.
        /// </summary>
        private bool RaiseProductUninstallationStartEvent(object sender,
            UninstallProductEventArgs uninstallProductEventArgs)
        {
            ProductUninstallationStartEvent?.Invoke(sender, uninstallProductEventArgs);
            return uninstallProductEventArgs.IsUninstallCompleted;
        }

        /// <summary>
        /// The dependency search runs over the old product's complete component list, add-ons
        /// included.
        /// </summary>
        public List<ComponentInfo> GetDependencies(string oldProductLabel, List<ComponentInfo> components)
        {
            var oldProductComponentList = AvailableProducts.First(x => x.Label.Equals(oldProductLabel)).Components;

            return _componentDependencyExtractor.GetDependencies(oldProductComponentList, components);
        }

        /// <summary>
        /// Records the action in the database together with the repository path it came from.
        /// </summary>
        public void AddPendingAction(string productLabel, string localStoragePath, ComponentInfo component,
            InstallerAction installerAction)
        {
            _databaseService.AddPendingAction(productLabel, component,
                localStoragePath,
                installerAction);
        }

        /// <summary>
        /// Keeps only the dependencies returned by the extractor whose labels are in the requested
        /// set. Non-prerequisites are put in reverse extractor order and MSI prerequisites are
        /// appended at the end. For example, an extractor result of [A, P, B], with P an MSI
        /// prerequisite, becomes [B, A, P]. Distinct then removes repeated references.
        /// </summary>
        private List<ComponentInfo> GetUninstallationList(string existedProductLabel,
            List<ComponentInfo> unInstallableComponents)
        {
            var components = AvailableProducts.First(x => x.Label.Equals(existedProductLabel)).Components;
            var componentLabels = unInstallableComponents.Select(component => component.Label).ToList();
            var dependencies = _componentDependencyExtractor.GetDependencies(components, unInstallableComponents);

            var prerequisiteComponents = new List<ComponentInfo>();

            var uninstallableDependencyComponents = new List<ComponentInfo>();

            foreach (var dependency in dependencies)
            {
                if (!componentLabels.Contains(dependency.Label)) continue;
                
                // Lookup is by label, so among same-label entries the first one in the requested
                // list is used.
                var component  = unInstallableComponents.Find(x => x.Label == dependency.Label);
                                        
                if (component.UpgradeCode != null && IsPrerequisite(component))
                    prerequisiteComponents.Add(component);

                else
                    uninstallableDependencyComponents.Add(component);
            }
            
            uninstallableDependencyComponents.Reverse();

            foreach (var prerequisiteComponent in prerequisiteComponents)
                uninstallableDependencyComponents.Add(prerequisiteComponent);

            return uninstallableDependencyComponents.Distinct().ToList();
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is true when the component has that exact
        /// upgrade code and more than one product is listed, or when it is flagged to be skipped on
        /// full uninstallation. The string comparison is ordinal and case-sensitive.
        /// </summary>
        public bool IsComponentUnableToUninstall(ComponentInfo component)
        {
            return component.UpgradeCode != null &&
                   component.UpgradeCode.Equals("{68960DC8-70A7-4018-ACA3-6BC513B6AA0D}") &&
                   AvailableProducts.Count > 1 || component.SkipComponentOnFullUninstallation;
        }

        public bool IsPrerequisite(ComponentInfo component)
        {
            return component.IsPrerequisite;
        }

        /// <summary>
        /// A component is shared when its install mode is Shared and it is either not MSI-backed or
        /// not a prerequisite. A Shared MSI prerequisite is therefore treated as not shared and can
        /// be uninstalled without forcing.
        /// </summary>
        public bool IsSharedComponent(ComponentInfo component)
        {
            if (component.InstallMode.Equals(InstallMode.Shared))
            {
                if (component.UpgradeCode == null) return true;
                if (!IsPrerequisite(component))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing when the new label is not listed or the language string is null. Otherwise
        /// it writes to the database first and then copies the same string onto the in-memory
        /// product.
        /// </summary>
        public void UpdateInstalledLanguages(string oldProductInstalledLanguages, string newProductLabel)
        {
            if (!AvailableProducts.Any(x => x.Label == newProductLabel)) return;
            if (oldProductInstalledLanguages != null)
            {
                _databaseService.UpdateProductLanguages(newProductLabel, oldProductInstalledLanguages);
                AvailableProducts.First(x => x.Label.Equals(newProductLabel)).InstalledLanguages =
                    oldProductInstalledLanguages;
            }
        }

        /// <summary>
        /// With only one product listed, every installed, removable add-on goes. Otherwise an
        /// add-on is considered only if one of its requirements names this product, and only the
        /// first such requirement is used. It is removed only when no other listed product of that
        /// name falls within that requirement's version range, whether or not that product is
        /// installed. For example, for an add-on requiring [1.0, 2.0], removing product 1.5 while
        /// product 1.8 is listed keeps the add-on.
        /// </summary>
        private List<ComponentInfo> GetAddOnsForUninstallation(string productLabel)
        {
            var addOns = AvailableProducts.First(x => x.Label.Equals(productLabel)).Components
                .Where(component => component.IsInstalled && component.IsAddOn && !IsComponentUnableToUninstall(component))
                .Select(component => component).ToList();

            var uninstallableAddons = new List<ComponentInfo>();

            if (addOns.Count > 0)
            {
                foreach (var addOn in addOns)
                {
                    if (AvailableProducts.Count <= 1)
                    {
                        uninstallableAddons.Add(addOn);
                        continue;
                    }

                    var productRequirements = addOn.Requirements.RequiresProduct
                        .Where(x => x.Name.Equals(AvailableProducts.First(y=>y.Label.Equals(productLabel)).Name))
                        .ToList();
                    if (productRequirements.Count <= 0) continue;

                    {
                        var requiredProduct = productRequirements.First();

                        // A requirement with no MaxVersion has no upper bound.
                        if (AvailableProducts.Count(x =>
                                x.Label != productLabel &&
                                x.Name == requiredProduct.Name &&
                                new Version(x.Version)
                                    .CompareTo(requiredProduct.MinVersion) >= 0 &&
                                (requiredProduct.MaxVersion == null ||
                                new Version(x.Version)
                                    .CompareTo(requiredProduct.MaxVersion) <= 0)) ==
                            0)
                        {
                            uninstallableAddons.Add(addOn);
                        }
                    }
                }
            }

            return uninstallableAddons;
        }

        /// <summary>
        /// Uses the same selection as UninstallProduct without forcing. It returns the names a
        /// caller could show before deciding whether to force, and an empty list when no shared
        /// component would be affected.
        /// </summary>
        public List<string> IsSharedComponentSelectedForUninstallation(string productLabel)
        {
            var sharedComponentNames = new List<string>();


            var uninstallableComponents = AvailableProducts.First(x => x.Label.Equals(productLabel)).Components
                .Where(component =>
                    component.IsInstalled && string.IsNullOrEmpty(component.CorrespondingProductLabel) &&
                    !component.IsAddOn && !IsComponentUnableToUninstall(component))
                .Select(component => component).ToList();

            uninstallableComponents.AddRange(GetAddOnsForUninstallation(productLabel));

            if (uninstallableComponents.Count(x => IsSharedComponent(x)) > 0)
                sharedComponentNames = uninstallableComponents.Where(x => IsSharedComponent(x)).ToList().Select(x => x.Name).ToList();

            return sharedComponentNames;
        }

        /// <summary>
        /// Shared components are skipped unless forced. The remaining set is ordered by
        /// GetUninstallationList and passed to subscribers, which carry out the uninstall and
        /// report through IsUninstallCompleted.
        /// </summary>
        public void UninstallProduct(string productLabel, bool forceUninstallationOfSharedComponents = false)
        {
            var uninstallableComponents = new List<ComponentInfo>();

            var installedComponents = AvailableProducts.First(x => x.Label.Equals(productLabel)).Components.Where(
                component =>
                    component.IsInstalled && string.IsNullOrEmpty(component.CorrespondingProductLabel) &&
                    !component.IsAddOn && !IsComponentUnableToUninstall(component)).Select(component => component).ToList();

            installedComponents.AddRange(GetAddOnsForUninstallation(productLabel));

            foreach (var installedComponent in installedComponents)
            {
                if (IsSharedComponent(installedComponent) && !forceUninstallationOfSharedComponents)
                    continue;

                uninstallableComponents.Add(installedComponent);
            }
            
            var uninstallList = GetUninstallationList(productLabel, uninstallableComponents);
            
            var isUninstallCompleted = RaiseProductUninstallationStartEvent(this,
                new UninstallProductEventArgs(productLabel, uninstallList));

            // The product row is deleted only when the uninstall reports completion and no
            // standalone, removable, non-add-on component is still flagged installed in memory.
            // Skipped shared components therefore keep the product in the database.
            if(isUninstallCompleted)
                if (!AvailableProducts.First(x => x.Label.Equals(productLabel)).Components.Where(component =>
                        component.IsInstalled && !component.IsAddOn && !IsComponentUnableToUninstall(component) &&
                        string.IsNullOrEmpty(component.CorrespondingProductLabel))
                    .Select(component => component).ToList().Any())
                {
                    _databaseService.DeleteProduct(productLabel);
                    AddAvailableProducts(false);
                }

            // Raised whether or not the uninstall completed, carrying the reported result.
            RaiseProductUninstallationCompletedEvent(this, new ProductUninstallationCompletedEventArgs(isUninstallCompleted));
        }

        private void RaiseProductUninstallationCompletedEvent(object sender,
            ProductUninstallationCompletedEventArgs eventArgs)
        {
            ProductUninstallationCompletedEvent?.Invoke(sender, eventArgs);
        }

        public event EventHandler<ProductUninstallationCompletedEventArgs> ProductUninstallationCompletedEvent;

        public event EventHandler<UninstallProductEventArgs> ProductUninstallationStartEvent;

        private List<ComponentInfo> GetComponents(string localRepositoryPath, string productSpecificationFilePath)
        {
            
            // The specification path is relative to the repository root. The package list is
            // mapped to ComponentInfo through AutoMapper's static Mapper, which needs a mapping
            // between those types configured before this runs.
            var productComponentList = GenericSerializer<ProductComponentList>.ReadManifestFromFile(
                Path.Combine(localRepositoryPath, productSpecificationFilePath), typeof(ProductComponentList));

            return Mapper.Map<List<ValviliaPackage>, List<ComponentInfo>>(productComponentList.ComponentList);
        }

        /// <summary>
        /// Resolves the file in three steps: ProductList.sepl, then the entry whose Id equals the
        /// product id from the label, then that entry's version list, then the version whose Build
        /// equals the label's build. The file name is combined with the version list's directory,
        /// so the result stays relative to localRepositoryPath. Any failure is logged and rethrown
        /// as a general Exception with the original as its inner exception.
        /// </summary>
        public string GetProductSpecificationFilePath(string localRepositoryPath, string productLabel)
        {
            try
            {
                var productsManifestFile = GenericSerializer<ProductManifest>.ReadManifestFromFile(
                    Path.Combine(localRepositoryPath, "ProductList.sepl"),
                    typeof(ProductManifest));

                var productVersionListFile = productsManifestFile.ProductList
                    .First(x => x.Id == Converters.GetProductId(productLabel))
                    .ProductVersionList.File;

                var productVersionManifest = GenericSerializer<ProductVersionListManifest>.ReadManifestFromFile(
                    Path.Combine(localRepositoryPath, productVersionListFile), typeof(ProductVersionListManifest));

                var specificationFileName = productVersionManifest.ProductVersionList
                        .First(x =>
                            x.Build.Equals(GetBasicProductInfo(productLabel).Build)).ProductSpecification
                    .File;

                return Path.Combine(Path.GetDirectoryName(productVersionListFile), specificationFileName);
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                throw new Exception(Resources.UnableToGetProductInformation, ex);
            }
        }

        public void StoreProductMetaData(string localRepositoryPath, string productLabel)
        {
            // The specification and label are read before the try blocks, so errors here reach the
            // caller without the extra logging.
            var components = GetComponents(localRepositoryPath, GetProductSpecificationFilePath(localRepositoryPath, productLabel));
            var onlineProductInfo = GetBasicProductInfo(productLabel);

            try
            {
                // Reloading first makes the duplicate check below see the current database. A
                // label that is already stored returns at once, without writing anything and
                // without the final reload.
                AddAvailableProducts(false);

                if (AvailableProducts.Count(x => x.Label.Equals(onlineProductInfo.Label)) > 0) return;

                try
                {
                    var productsManifestFile = Path.Combine(localRepositoryPath, "ProductList.sepl");
                    // The raw manifest text is stored with the product row, and the parsed copy
                    // supplies the State text. State comes from the first Description entry of the
                    // product with this Id, so a product without descriptions throws here.
                    var content = File.ReadAllText(productsManifestFile, System.Text.Encoding.UTF8);

                    var productManifest = GenericSerializer<ProductManifest>.ReadManifestFromFile(
                        productsManifestFile, typeof(ProductManifest));

                    onlineProductInfo.State = productManifest.ProductList
                        .First(x => x.Id == onlineProductInfo.Id).Description[0].Text;

                    onlineProductInfo.InstallationPath = localRepositoryPath;
                    _databaseService.AddProductInfoToDb(onlineProductInfo, content);
                    // Registry values are written before the specification files and components
                    // are stored. A failure in those later steps leaves the registry values and
                    // the product row in place.
                    AddProductInstallationPathToRegistry(productManifest.ProductList.First(x =>
                        x.Id == onlineProductInfo.Id));
                    _databaseService.InsertProductSpecificationFiles(productLabel, localRepositoryPath);

                    foreach (var component in components)
                    {
                        _databaseService.AddProductComponent(onlineProductInfo.Label, component);
                    }
                }
                catch (Exception e)
                {
                    UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                    throw;
                }
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                throw;
            }

            AddAvailableProducts(false);
        }

        /// <summary>
        /// Splits the label on '-': for example "A-1.2-3.4" gives Id "A", Version "1.2" and Build
        /// "3.4". A label with fewer than three segments throws IndexOutOfRangeException, and any
        /// segment after the third is ignored, so an id cannot contain '-'. A null label returns an
        /// empty configuration.
        /// </summary>
        public IInstallerProductConfiguration GetBasicProductInfo(string productLabel)
        {
            if (productLabel == null) return new InstallerProductConfiguration();

            var id = productLabel.Split('-')[0];
            var version = productLabel.Split('-')[1];
            var build = productLabel.Split('-')[2];

            return new InstallerProductConfiguration
            {
                Label = productLabel,
                Id = id,
                Version = version,
                Build = build
            };
        }

        /// <summary>
        /// The order matters. Add-ons are attached before the status refresh so their installed
        /// flags are updated too, and install paths are resolved afterwards because they filter on
        /// IsInstalled. Errors are logged and swallowed, leaving AvailableProducts as loaded. The
        /// finally block writes the marker files even when the list is empty or a step failed.
        /// </summary>
        private void AddAvailableProducts(bool deleteExistedProductSpecificationFiles)
        {
            try
            {
                AvailableProducts = _databaseService.GetAvailableProducts();

                if (AvailableProducts == null || AvailableProducts.Count <= 0)
                {
                    UpdateRegistryKeyUninstallationNotAllowed();
                    return;
                }

                // The imported add-ons are stored apart from the products; each product lists them.
                AvailableProducts.ForEach(product => UpdateAddOnComponentList(product.Label));

                UpdateProductComponentsStatus();

                AddRequiredComponents();

                UpdateInstallationPaths();

                if (deleteExistedProductSpecificationFiles)
                    Utility.DeleteBasicProductSpecificationFiles();

                ExtraBasicProductFilesToLocalDirectory();
            }
            catch (Exception e)
            {
                UpdateLog.Error(Resources.UnableToUpdateProductList);
                UpdateLog.Error(e.Message + "\n" + e.StackTrace);
            }
            finally
            {
                WriteVersionInstallationInformationForSesu();
            }
        }

        /// <summary>
        /// Keeps a folder per installed product label under ProgramDataFolder\Sesu, holding an
        /// empty "&lt;component label&gt;.txt" for each installed component. For example, if
        /// product L has A installed and B not installed, Sesu\L\A.txt is created if missing and
        /// Sesu\L\B.txt is deleted. Existing files are never rewritten, and every error is only
        /// logged.
        /// </summary>
        public void WriteVersionInstallationInformationForSesu()
        {
            try
            {
                var installedProductsList = AvailableProducts.Where(x => x.IsInstalled).ToList();

                var wiCommandLineInstallationInformationHistory = Path.Combine(ProgramDataFolder, "Sesu");


                var wiCommandLineInstallationConfigurationFolder =
                    new DirectoryInfo(wiCommandLineInstallationInformationHistory);

                if (!wiCommandLineInstallationConfigurationFolder.Exists)
                {
                    wiCommandLineInstallationConfigurationFolder.Create();
                }

                foreach (var availableProduct in installedProductsList)
                {
                    var wiCommandLineInstallationConfigurationProductFolder = Path.Combine(ProgramDataFolder, "Sesu",
                        availableProduct.Label);

                    if (!Directory.Exists(wiCommandLineInstallationConfigurationProductFolder))
                    {
                        Directory.CreateDirectory(wiCommandLineInstallationConfigurationProductFolder);
                    }

                    foreach (var availableComponent in availableProduct.Components.Where(x => x.IsInstalled)
                        .ToList())
                    {
                        var wiCommandLineInstallationConfigurationVersionHistoryFilePath =
                            Path.Combine(
                                wiCommandLineInstallationConfigurationProductFolder,
                                availableComponent.Label + ".txt");

                        if (!File.Exists(wiCommandLineInstallationConfigurationVersionHistoryFilePath))
                        {
                            File.Create(wiCommandLineInstallationConfigurationVersionHistoryFilePath).Dispose();
                        }
                    }

                    foreach (var availableComponent in availableProduct.Components.Where(x => !x.IsInstalled)
                        .ToList())
                    {
                        var wiCommandLineInstallationConfigurationVersionHistoryFilePath =
                            Path.Combine(
                                wiCommandLineInstallationConfigurationProductFolder,
                                availableComponent.Label + ".txt");

                        if (File.Exists(wiCommandLineInstallationConfigurationVersionHistoryFilePath))
                        {
                            File.Delete(wiCommandLineInstallationConfigurationVersionHistoryFilePath);
                        }
                    }
                }

                // Remove folders of products that are not installed
                foreach (var availableWiCommandLineInstallationConfigurationFolderInfo in Directory.GetDirectories(
                    Path.Combine(ProgramDataFolder, "Sesu")))
                {
                    var availableWiCommandLineInstallationConfigurationProductFolderInfo =
                        new DirectoryInfo(availableWiCommandLineInstallationConfigurationFolderInfo);

                    // A folder whose name matches no installed product label is deleted
                    // recursively, including folders of products that are listed but not
                    // installed.
                    if (installedProductsList.Count(x =>
                            x.Label.Equals(availableWiCommandLineInstallationConfigurationProductFolderInfo.Name)) ==
                        0)
                    {
                        availableWiCommandLineInstallationConfigurationProductFolderInfo.SafeDelete(true);
                    }
                }
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + "\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// For each product, the x64 directory comes from the first installed, non-shared MSI
        /// component whose Architecture is "x64". The x86 directory comes from the first one with
        /// no architecture; a component with any other architecture string feeds neither. A product
        /// without a qualifying component keeps the directory values it was loaded with.
        /// </summary>
        private void UpdateInstallationPaths()
        {
            foreach (var product in AvailableProducts)
            {
                var installedX64ComponentCount = product.Components.Count(x =>
                    x.Architecture != null && x.Architecture.Equals("x64") && !string.IsNullOrEmpty(x.UpgradeCode) &&
                    x.IsInstalled && x.InstallMode != InstallMode.Shared);

                if (installedX64ComponentCount > 0)
                {
                    var comp = product.Components.First(x =>
                        x.Architecture != null && x.Architecture.Equals("x64") && !string.IsNullOrEmpty(x.UpgradeCode) &&
                        x.IsInstalled && x.InstallMode != InstallMode.Shared);

                    product.InstallDirX64 = InstallationPathHandler.GetInstallDirX64(product.Name, product.IsInstalled,
                        comp.UpgradeCode);
                }

                var installedComponentCount = product.Components.Count(x =>
                    string.IsNullOrEmpty(x.Architecture) && !string.IsNullOrEmpty(x.UpgradeCode) && x.IsInstalled &&
                    x.InstallMode != InstallMode.Shared);

                if (installedComponentCount > 0)
                {
                    var comp = product.Components.First(x =>
                        string.IsNullOrEmpty(x.Architecture) && !string.IsNullOrEmpty(x.UpgradeCode) && x.IsInstalled &&
                        x.InstallMode != InstallMode.Shared);

                    product.InstallDirX86 =
                        InstallationPathHandler.GetInstallDirX86(product.Name, product.IsInstalled, comp.UpgradeCode);
                }

                // The drive for additional components is looked up only when drive selection is
                // enabled. It uses the first installed MSI component whose installer parameter
                // contains %ProgramFiles%.
                if (!product.IsOptionalComponentsDriveSelectable) continue;
                if (product.Components.Count(x =>
                        !string.IsNullOrEmpty(x.InstallerParameter) &&
                        x.InstallerParameter.Contains("%ProgramFiles%") && !string.IsNullOrEmpty(x.UpgradeCode) &&
                        x.IsInstalled) <= 0) continue;
                var component = product.Components?.First(x =>
                    !string.IsNullOrEmpty(x.InstallerParameter) && x.InstallerParameter.Contains("%ProgramFiles%") &&
                    !string.IsNullOrEmpty(x.UpgradeCode) && x.IsInstalled);

                product.InstallationDriveAdditionalComponents =
                    InstallationPathHandler.GetInstallationDriveAdditionalComponents(product.IsInstalled,
                        component.UpgradeCode);
            }
        }

        /// <summary>
        /// RequiredComponents is rebuilt from scratch each time. An add-on can depend on any
        /// component of its product, while a non-add-on only on non-add-ons. Entries with the
        /// component's own name are excluded, so a component never lists itself or a same-name
        /// sibling.
        /// </summary>
        private void AddRequiredComponents()
        {
            foreach (var product in AvailableProducts)
            {
                foreach (var component in product.Components)
                {
                    component.RequiredComponents = new List<ComponentInfo>();

                    var noAddOnComponents = component.IsAddOn
                        ? product.Components
                        : product.Components.Where(c => !c.IsAddOn).Select(nonAddOnComponent => nonAddOnComponent)
                            .ToList();

                    var dependencies =
                        _componentDependencyExtractor.GetDependencies(
                            noAddOnComponents, new List<ComponentInfo> { component });

                    foreach (var dependency in dependencies)
                    {
                        if (dependency.Name == component.Name) continue;
                        component.RequiredComponents.Add(dependency);
                    }
                }
            }
        }

        /// <summary>
        /// Products with stored archive data are first unpacked to ProgramDataFolder\&lt;label&gt;
        /// and copied to SelectedVersions\&lt;label&gt;. Then, for every product, the manifests are
        /// read back from SelectedVersions\&lt;label&gt;. A product with no stored data relies on
        /// an earlier extraction being present. Any exception is wrapped and thrown, which stops
        /// the loop for the remaining products.
        /// </summary>
        public void ExtraBasicProductFilesToLocalDirectory()
        {
            foreach (var product in AvailableProducts)
            {
                var data = _databaseService.GetProductSpecificationFilesData(product.Label);
                if (data != null)
                {
                    // The archive is written to disk only so ExtractorService can unpack it from a
                    // path.
                    var productFilePath = Path.Combine(ProgramDataFolder, product.Label + ".valvilia");

                    File.WriteAllBytes(productFilePath, data);

                    try
                    {
                        var extractorService = new ExtractorService();

                        extractorService.UnpackZip(productFilePath,
                            Path.Combine(ProgramDataFolder, product.Label));

                        var selectedVersionDestinationUnpackPath = Path.Combine(
                            Path.Combine(ProgramDataFolder, "SelectedVersions"), product.Label);

                        Utility.CopyFilesRecursively(Path.Combine(ProgramDataFolder, product.Label),
                            selectedVersionDestinationUnpackPath);

                        var productDestinationUnpackPath = new DirectoryInfo(productFilePath);

                        try
                        {
                            productDestinationUnpackPath.SafeDelete(true);
                        }
                        catch
                        {
                            /* ignored */
                        }

                        // The archive file is removed once its contents have been copied into
                        // SelectedVersions.
                        File.Delete(productFilePath);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Error occured while extracting product specification files from Database",
                            ex);
                    }
                }

                try
                {
                    var destinationManifestProductFolder = Path.Combine(
                        Path.Combine(ProgramDataFolder, "SelectedVersions"), product.Label);

                    var rootProductList = GenericSerializer<ProductManifest>.ReadManifestFromFile(
                        Path.Combine(destinationManifestProductFolder, "ProductList.sepl"),
                        typeof(ProductManifest));

                    // Apart from the component list read further down, all metadata comes from the
                    // first entry of the version list, not from the entry matching the label's
                    // build.
                    var productVersionListFile = rootProductList.ProductList.First(x => x.Id == product.Id)
                        .ProductVersionList.File;

                    var productVersionList = GenericSerializer<ProductVersionListManifest>.ReadManifestFromFile(
                        Path.Combine(destinationManifestProductFolder, productVersionListFile),
                        typeof(ProductVersionListManifest));

                    product.ProductSpecification =
                        productVersionList.ProductVersionList.First().ProductSpecification.File;

                    product.AddOnList = productVersionList.ProductVersionList.First().AddOnList?.File;

                    product.ReleaseInformation = new Dictionary<string, string>();

                    foreach (var releaseInformation in productVersionList.ProductVersionList.First()
                        .ReleaseInformation)
                    {
                        if (releaseInformation != null)
                            product.ReleaseInformation.Add(releaseInformation.Language, releaseInformation.File);
                    }

                    product.DocumentationPath = productVersionList.ProductVersionList.First().Documentation;
                    product.OnlineHelpServer = productVersionList.ProductVersionList.First().OnlineHelpInformation
                        ?.Server;
                    product.OnlineHelpProduct = productVersionList.ProductVersionList.First().OnlineHelpInformation
                        ?.Product;
                    product.OnlineHelpVersion = productVersionList.ProductVersionList.First().OnlineHelpInformation
                        ?.Version;

                    // A download path that is already set is kept; only an empty one is filled
                    // from the manifest.
                    if (string.IsNullOrEmpty(product.OnlineHelpDownloadPath))
                    {
                        product.OnlineHelpDownloadPath = productVersionList.ProductVersionList.First()
                            .OnlineHelpInformation?.DownloadPath;
                    }

                    product.OnlineHelpAvailable = productVersionList.ProductVersionList.First().OnlineHelpInformation !=
                                                  null;
                    product.MaxHelpDownloadPathLength = productVersionList.ProductVersionList.First()
                                                            .OnlineHelpInformation?.MaxHelpDownloadPathLength ??
                                                        89;
                    product.HelpDownloadPathRegistryKey = productVersionList.ProductVersionList.First()
                        .OnlineHelpInformation?.HelpDownloadPathRegistryKey;
                    product.IsHelpDownloadPathSelectable = productVersionList.ProductVersionList.First()
                                                               .OnlineHelpInformation?.IsHelpDownloadPathSelectable ??
                                                           false;
                    product.PublicKey = productVersionList.ProductVersionList.First().PublicKey?.StringContent;

                    // Without an InstallationPath section, both directory and drive selection are
                    // disabled and the maximum directory length is 0.
                    if (productVersionList.ProductVersionList.First().InstallationPath != null)
                    {
                        product.IsInstallDirSelectable = productVersionList.ProductVersionList.First()
                            .InstallationPath.IsInstallDirSelectable;

                        product.IsOptionalComponentsDriveSelectable = productVersionList.ProductVersionList.First()
                            .InstallationPath.IsOptionalComponentsDriveSelectable;

                        product.MaxInstallDirLength = productVersionList.ProductVersionList.First()
                            .InstallationPath.MaxInstallDirLength;
                    }
                    else
                    {
                        product.IsInstallDirSelectable = false;

                        product.IsOptionalComponentsDriveSelectable = false;

                        product.MaxInstallDirLength = 0;
                    }

                    product.VersionName = productVersionList.ProductVersionList.First().Name;
                    product.CustomInstallFolder = rootProductList.ProductList.First(x => x.Id == product.Id).CustomInstallationFolder;

                    // Unlike the fields above, the component list is resolved through
                    // GetProductSpecificationFilePath, which matches the version by the label's
                    // build inside the extracted folder.
                    var productComponentList = GenericSerializer<ProductComponentList>.ReadManifestFromFile(
                        Path.Combine(destinationManifestProductFolder,
                            GetProductSpecificationFilePath(destinationManifestProductFolder, product.Label)),
                        typeof(ProductComponentList));

                    product.AreCDSPackagesSupported = productComponentList.CDSPackagesInformation != null;
                    product.CDSStoreServer = productComponentList.CDSPackagesInformation?.CDSStoreServer;
                    product.CodesysPackages = productComponentList.CDSPackagesInformation?.CodesysPackages;
                }
                catch (Exception e)
                {
                    UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                    throw new Exception("Error occured while getting information from product specification files",
                        e);
                }
            }
        }

        /// <summary>
        /// Label creation is left entirely to Converters.
        /// </summary>
        public static string CreateProductLabel(string productSpecification)
        {
            return Converters.CreateProductLabel(productSpecification);
        }

        /// <summary>
        /// An add-on from the database is appended only when it has a name and its label is not
        /// already in the product's components, so repeated reloads do not duplicate it. Required
        /// components are then recomputed for every product.
        /// </summary>
        public void UpdateAddOnComponentList(string productLabel)
        {
            var product = AvailableProducts.First(x => x.Label.Equals(productLabel));

            foreach (var addOn in _databaseService.GetAddOns(product))
            {
                if (addOn.Name != null && product.Components.Count(c => c.Label == addOn.Label) == 0)
                {
                    product.Components.Add(addOn);
                }
            }

            AddRequiredComponents();
        }

        /// <summary>
        /// Same version-range rule as IsMinimumRequirementFullFilled, applied only to the selected
        /// product. A null manifest returns false, and an unknown label throws.
        /// </summary>
        public bool IsSelectedProductValidForImportedComponent(string productLabel, ComponentInfo manifest)
        {
            if (manifest != null)
            {
                var product = AvailableProducts.First(x => x.Label.Equals(productLabel));
                
                    foreach (var requiresEntry in manifest.Requirements.RequiresProduct)
                    {
                        if (product.IsInstalled && requiresEntry.Name == product.Name)
                        {
                            if (requiresEntry.MinVersion <= new Version(product.Version))
                            {
                                if (requiresEntry.MaxVersion == null ||
                                    requiresEntry.MaxVersion >= new Version(product.Version))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the selection from scratch. A null collection leaves it empty, an empty
        /// collection selects every available language, and otherwise only requested keys that
        /// exist among the available languages are added, so unknown ones are ignored. The selected
        /// keys are then stored as the installed languages, joined with ';', for example "en;fr".
        /// </summary>
        public void UpdateInstallLanguageList(string productLabel,
            IReadOnlyCollection<string> languagesToInstall)
        {
            AvailableProducts.First(x => x.Label.Equals(productLabel)).SelectedLanguages.Clear();

            var availableLanguages = AvailableProducts.First(x => x.Label.Equals(productLabel)).AvailableLanguages;

            if (languagesToInstall != null)
            {
                if (!languagesToInstall.Any())
                {
                    foreach (var language in availableLanguages)
                    {
                        AvailableProducts.First(x => x.Label.Equals(productLabel)).SelectedLanguages
                            .Add(language.Key, language.Value);
                    }
                }
                else
                {
                    foreach (var languageToInstall in languagesToInstall)
                    {
                        if (availableLanguages.Count(language => language.Key == languageToInstall) != 0)
                        {
                            var languageInfo =
                                availableLanguages.First(x => x.Key.Equals(languageToInstall));
                            AvailableProducts.First(x => x.Label.Equals(productLabel)).SelectedLanguages.Add(
                                languageInfo.Key,
                                languageInfo.Value);
                        }
                    }
                }
            }

            UpdateInstalledLanguages(string.Join(";", AvailableProducts.First(x => x.Label.Equals(productLabel)).SelectedLanguages.Keys), productLabel);
        }

        /// <summary>
        /// Writes "Yes" as soon as a product has an installed component that is not shared; this is
        /// checked only when at least one product is flagged installed. In every other case it
        /// writes "No".
        /// </summary>
        private void UpdateRegistryKeyUninstallationNotAllowed()
        {
            if (AvailableProducts.Count(c => c.IsInstalled) > 0)
            {
                foreach (var product in AvailableProducts)
                {
                    if (product.Components.Count(x => x.IsInstalled && !IsSharedComponent(x)) > 0)
                    {
                        var key = RegistryKey
                            .OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                            ?.OpenSubKey(
                                MachineExpertInstallerProductRegKey, true);

                        key?.SetValue("UninstallationNotAllowed", "Yes");

                        return;
                    }
                }
            }

            var keyElse = RegistryKey
                .OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                ?.OpenSubKey(
                    MachineExpertInstallerProductRegKey, true);

            keyElse?.SetValue("UninstallationNotAllowed", "No");
        }

        
#region Support dispose pattern

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// Disposed as well services that are associated with product handler.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the local offer code service is disposed here; the database service passed to
            // the constructor is left alone.
            if (!disposing || _disposed) return;

            _localOfferCodeService?.Dispose();
            _disposed = true;
        }

        /// <summary>
        /// Calls the <see cref="Dispose(bool)"/> method to release unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            if (_disposed) return;

            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Returns false only when at least one component has Architecture exactly "x64", compared
        /// case-sensitively, and the system is not 64-bit. For example, one x64 component on a
        /// 32-bit system gives false.
        /// </summary>
        public bool IsComputerArchitectureSuitable(List<ComponentInfo> componentList, bool is64BitOperatingSystem)
        {
            var countX64Components = componentList.Count(x => x.Architecture != null && string.Equals(x.Architecture, "x64"));

            if (countX64Components < 1) return true;
            if (countX64Components >= 1 && is64BitOperatingSystem) return true;

            return false;
        }

        /// <summary>
        /// Each custom value is written under HKLM only when it is missing or empty, so values that
        /// already exist are left as they are. Errors are logged and not thrown, so
        /// StoreProductMetaData continues.
        /// </summary>
        private void AddProductInstallationPathToRegistry(JaldeMex.Installer.Manifest.ProductList.Product product)
        {
            try
            {
                if (product.CustomRegistryKeys?.CustomRegistryKey != null)
                {
                    foreach (var customRegistryKey in product.CustomRegistryKeys?.CustomRegistryKey)
                    {
                        if (!string.IsNullOrEmpty(Registry.LocalMachine.OpenSubKey(customRegistryKey.Path)
                            ?.GetValue(customRegistryKey.Name)?.ToString())) continue;

                        Microsoft.Win32.Registry.LocalMachine.CreateSubKey(customRegistryKey.Path)
                            ?.SetValue(customRegistryKey.Name, customRegistryKey.Data);
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
            }
        }

        public void UpdateInstallDirX64(string newPath, string productLabel)
        {
            var theProduct = AvailableProducts.First(x => x.Label.Equals(productLabel));
            
            // Validation runs first, so its checks apply even when the path is unchanged. Passing
            // the current path always gets past the two checks below. The new path is kept only in
            // memory.
            InstallationPathHandler.ValidateInstallationPath(newPath, theProduct.MaxInstallDirLength);

            if (theProduct.IsInstalled && theProduct.InstallDirX64 != newPath)
            {
                throw new Exception(Resources.VersionIsInstalledInstallationPathCannotBeAdapted);
            }

            if (!theProduct.IsInstallDirSelectable && theProduct.InstallDirX64 != newPath)
            {
                throw new Exception(Resources.InstallationPathSelectionDisabled);
            }

            theProduct.InstallDirX64 = newPath;
        }
        
        public void UpdateInstallDirX86(string newPath, string productLabel)
        {
            var theProduct = AvailableProducts.First(product => product.Label.Equals(productLabel));
            
            // Same rules as the x64 directory, applied to the x86 directory.
            InstallationPathHandler.ValidateInstallationPath(newPath, theProduct.MaxInstallDirLength);

            if (theProduct.IsInstalled && theProduct.InstallDirX86 != newPath)
            {
                throw new Exception(Resources.VersionIsInstalledInstallationPathCannotBeAdapted);
            }

            if (!theProduct.IsInstallDirSelectable && theProduct.InstallDirX86 != newPath)
            {
                throw new Exception(Resources.InstallationPathSelectionDisabled);
            }

            theProduct.InstallDirX86 = newPath;
        }

        public void UpdateInstallationDriveAdditionalComponents(string drive, string productLabel,
            DriveInfo[] availableDrives)
        {
            var theProduct = AvailableProducts.First(product => product.Label.Equals(productLabel));

            // Unlike the directory setters, an installed product can still change its drive if
            // selection is enabled. The value is kept only in memory.
            InstallationPathHandler.ValidateInstallationDriveAdditionalComponents(drive, availableDrives);
            
            if (!theProduct.IsOptionalComponentsDriveSelectable && theProduct.InstallationDriveAdditionalComponents != drive)
            {
                throw new Exception(Resources.DiskDriveSelectionDisabled);
            }

            theProduct.InstallationDriveAdditionalComponents = drive;
        }
    }
}
