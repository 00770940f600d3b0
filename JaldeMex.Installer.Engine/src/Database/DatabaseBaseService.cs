using System.Collections.Generic;
using JaldeMex.Utilities;
using Valvilia.Common;
using AutoMapper;
using JaldeMex.Installer.Engine.DTOs;

namespace JaldeMex.Installer.Engine.Database
{
    /// <summary>
    /// Database base service
    /// </summary>
    public abstract class DatabaseBaseService
    {
        /// <summary>
        /// create database
        /// </summary>
        /// <param name="directoryPath">directory path</param>
        /// <param name="databaseName">database name</param>
        public abstract void CreateDatabase(string directoryPath, string databaseName);

        /// <summary>
        /// Add child container component
        /// </summary>
        /// <param name="containerManifests">Child container component</param>
        /// <param name="componentLabel">Component lable</param>
        public abstract void AddChildContainerComponent(ComponentInfo containerManifests, string componentLabel);

        /// <summary>
        /// Adds the installed basic item.
        /// </summary>
        /// <param name="uniqueDatabaseKey">The unique database key.</param>
        /// <param name="componentLabel">The component label.</param>
        /// <param name="productLabel">The product label.</param>
        public abstract void AddInstalledBasicItem(string uniqueDatabaseKey, string componentLabel, string productLabel);

        /// <summary>
        /// Adds the local offer code.
        /// </summary>
        /// <param name="localOfferCode">The local offer code.</param>
        public abstract void AddLocalOfferCode(string localOfferCode);

        /// <summary>
        /// Adds the pending action.
        /// </summary>
        /// <param name="productLabel">The product label.</param>
        /// <param name="component">The component.</param>
        /// <param name="pendingAction">The pending status.</param>
        /// <param name="localRepository">The local repository.</param>
        public abstract void AddPendingAction(string productLabel, IComponentInfo component, string localRepository, InstallerAction pendingAction);

        /// <summary>
        /// Adds the product component.
        /// </summary>
        /// <param name="productLabel">The product label.</param>
        /// <param name="component">The component.</param>
        public abstract void AddProductComponent(string productLabel, ComponentInfo component);

        /// <summary>
        /// Adds the product information to database.
        /// </summary>
        /// <param name="productConfiguration">The InstallerProductConfiguration instance.</param>
        /// <param name="installationConfiguration">Mode of product installation (S48E/S38E).</param>
        public abstract void AddProductInfoToDb(IInstallerProductConfiguration productConfiguration, string installationConfiguration);

        /// <summary>
        /// Clears the pending actions.
        /// </summary>
        public abstract void ClearPendingActions();

        /// <summary>
        /// Store the AddOn's meta data.
        /// </summary>
        /// <param name="addOnDto">The add on dto.</param>
        public abstract void StoreAddOnMetaData(IReadOnlyCollection<AddOnDTO> addOnDto);

        /// <summary>
        /// Removes the basic component item source.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="componentLabel">The component label.</param>
        public abstract void RemoveBasicComponentItemSource(string uniqueId, string componentLabel);

        /// <summary>
        /// Removes the basic component item target.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="productLabel">The product label.</param>
        public abstract void RemoveBasicComponentItemTarget(string uniqueId, string productLabel);

        /// <summary>
        /// Deletes the add on.
        /// </summary>
        /// <param name="parentAddOnLabel">The parent add on label.</param>
        /// <returns>The deleted addons</returns>
        public abstract IEnumerable<string> DeleteAddOn(string parentAddOnLabel);

        /// <summary>
        /// Deletes the pending action.
        /// </summary>
        /// <param name="componentLabel">The component label.</param>
        /// <param name="installerAction">The installer action.</param>
        public abstract void DeletePendingAction(string componentLabel, InstallerAction installerAction);

        /// <summary>
        /// Deletes the product.
        /// </summary>
        /// <param name="productLabel">The product identifier</param>
        public abstract void DeleteProduct(string productLabel);

        /// <summary>
        /// Gets a collection of component information of installed AddOn components.
        /// </summary>
        /// <param name="productInfo">The product identifier.</param>
        /// <returns>A collection of installed component info.</returns>
        public abstract IEnumerable<ComponentDTO> GetAddons(InstallerProductConfigurationDTO productInfo);

        /// <summary>
        /// Get available products
        /// </summary>
        /// <returns>List of products</returns>
        public abstract Dictionary<string, InstallerProductConfigurationDTO> GetAvailableProducts();

        /// <summary>
        /// Gets the child container components.
        /// </summary>
        /// <param name="containerComponentLabel">The container component label.</param>
        /// <returns>The child container components.</returns>
        public abstract IReadOnlyCollection<ComponentDTO> GetChildContainerComponents(string containerComponentLabel);

        /// <summary>
        /// Get component dependencies
        /// </summary>
        /// <param name="componentLabel">Component label</param>
        /// <returns>Dependency component </returns>
        public abstract ComponentInfo GetComponentManifestByLabel(string componentLabel);

        /// <summary>
        /// Gets all the installed components that belongs to the single product.
        /// </summary>
        /// <param name="componentLabel">Name of the component.</param>
        /// <returns>List of installed components</returns>
        public abstract IReadOnlyCollection<InstalledComponent> GetInstalledBasicComponentItems(string componentLabel);

        /// <summary>
        /// Gets the  local offer codes from database.
        /// </summary>
        public abstract IEnumerable<string> GetLocalOfferCodes();

        /// <summary>
        /// Gets a collection of component information of installed parent AddOn components.
        /// </summary>
        /// <param name="productInfo">The product identifier.</param>
        /// <returns>A collection of installed component info.</returns>
        public abstract IReadOnlyCollection<ComponentDTO> GetParentAddons(InstallerProductConfigurationDTO productInfo);

        /// <summary>
        /// Gets the pending action.
        /// </summary>
        /// <returns>The pending actions</returns>
        public abstract IReadOnlyCollection<ComponentPendingAction> GetPendingActions();

        /// <summary>
        /// Gets the product specification files data.
        /// </summary>
        /// <param name="existedProductKey">The existed product key.</param>
        /// <returns>The product specification files data.</returns>
        public abstract byte[] GetProductSpecificationFilesData(string existedProductKey);

        /// <summary>
        /// Inserts the product specification files.
        /// </summary>
        /// <param name="productLabel">The product label.</param>
        public abstract void InsertProductSpecificationFiles(string productLabel);

        /// <summary>
        /// Determines whether [is base component installed] [the specified component label].
        /// </summary>
        /// <param name="componentLabel">The component label.</param>
        /// <param name="productLabel">The product label.</param>
        /// <returns>
        ///   <c>true</c> if [is base component installed] [the specified component label]; otherwise, <c>false</c>.
        /// </returns>
        public abstract bool IsBaseComponentInstalled(string componentLabel, string productLabel);

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public virtual void Initialize()
        {
            // The AutoMapper configuration is static and shared by the whole process. Resetting it
            // first means every call to Initialize rebuilds the maps from scratch, so calling it
            // again, or from another service instance, starts from the same state. Overrides of
            // this virtual method must call the base version, or no maps are registered and later
            // Mapper.Map calls fail.
            Mapper.Reset();
            // This must run after Reset. Any Mapper.Map call made before this line sees an empty
            // or stale configuration.
            InitializeAutoMapperInstance();
        }

        /// <summary>
        /// Updates the basic installed items.
        /// </summary>
        /// <param name="oldProductLabel">The old product label.</param>
        /// <param name="newProductLabel">The new product label.</param>
        public abstract void UpdateBasicInstalledItems(string oldProductLabel, string newProductLabel);

        /// <summary>
        /// Add languages in data base
        /// </summary>
        /// <param name="productLabel">Project Label</param>
        /// <param name="languages">installed languages</param>
        public abstract void UpdateProductLanguages(string productLabel, string languages);

        /// <summary>
        /// Updates the product installation status.
        /// </summary>
        /// <param name="product">The product configuration.</param>
        /// <param name="isProductInstalled">if set to <c>true</c> [is product installed].</param>
        /// <param name="installedLocation">The application installed location.</param>
        public abstract void UpdateProductStatus(InstallerProductConfigurationDTO product, bool isProductInstalled, string installedLocation = null);

        /// <summary>
        /// Verify the data in the existed product after update SEM.
        /// </summary>
        public abstract void VerifyExistedProductDataValidOrNot();

        #region Container installation status
        /// <summary>
        /// Update the container's installation status.
        /// </summary>
        /// <param name="containerLabel">container label</param>
        /// <param name="isInstalled">is Installed </param>
        public abstract void UpdateContainerValviliaInstallationStatus(string containerLabel, bool isInstalled);

        /// <summary>
        /// Judges the container is valvilia installed.
        /// </summary>
        /// <param name="containerLabel">The container label.</param>
        /// <returns>
        ///   <c>true</c> if [is container valvilia installed] [the specified container label]; otherwise, <c>false</c>.
        /// </returns>
        public abstract bool IsContainerValviliaInstalled(string containerLabel);
        #endregion

        #region Disposal

        /// <summary>
        /// Dispose the database connection
        /// </summary>
        public abstract void Dispose();

        #endregion

        /// <summary>
        /// Gets the addon database text.
        /// </summary>
        public string AddonDatabaseText
        {
            // Fixed text returned on every call. Renaming it changes every value that callers
            // build or match against it.
            get { return "AddOn"; }
        }

        /// <summary>
        /// Initialize Automapper instance.
        /// </summary>
        private void InitializeAutoMapperInstance()
        {
            // All four maps are registered in one Initialize call because each Initialize call
            // replaces the whole static configuration. A map added in a separate call would drop
            // the ones registered here.
            Mapper.Initialize(cfg =>
            {
                // Every map below uses the same rule: a source member that is null is skipped, so
                // the destination keeps its current value. Mapping onto an existing object
                // therefore merges non-null fields rather than overwriting with null. Value-type
                // members are never null, so they are always copied, including zero and false.
                cfg.CreateMap<InstallerProductConfiguration, InstallerProductConfigurationDTO>()
                    .ForAllMembers(opts => opts.Condition((src, dest, srcMember) => srcMember != null));

                // The reverse map lets a configuration object be rebuilt from its DTO. Because
                // nulls are skipped here too, a DTO field left null cannot clear a value already
                // set on the target.
                cfg.CreateMap<InstallerProductConfigurationDTO, InstallerProductConfiguration>()
                   .ForAllMembers(opts => opts.Condition((src, dest, srcMember) => srcMember != null));
                
                // Maps a package manifest to its transfer object. Members that exist only on the
                // DTO are not filled from the package and keep their defaults.
                cfg.CreateMap<Manifest.ValviliaPackage.ValviliaPackage, ComponentManifestDTO>()
                    .ForAllMembers(opts => opts.Condition((src, dest, srcMember) => srcMember != null));
                
                // Component info is mapped one way only. No map from ComponentDTO back to
                // ComponentInfo is registered, so mapping in that direction throws.
                cfg.CreateMap<ComponentInfo, ComponentDTO>()
                    .ForAllMembers(opts => opts.Condition((src, dest, srcMember) => srcMember != null));
            });
        }
    }
}
