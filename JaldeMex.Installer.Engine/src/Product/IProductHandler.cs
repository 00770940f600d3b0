using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.DTOs;
using JaldeMex.Installer.Utilities;
using System;
using System.Collections.Generic;
using System.IO;

namespace JaldeMex.Installer.Engine.Product
{
    /// <summary>
    /// This is the Interface for the ProductHandler.
    /// </summary>
    public interface IProductHandler
    {
        /// <summary>
        /// This event is fired when the <see cref="DowngradeProcessCompletedEvent"/> occurs in the ProductHandler. 
        /// When this event is fired, the UI listens to it and take appropriate decision. 
        /// </summary>
        event EventHandler<UpdateProductEventArgs> DowngradeProcessCompletedEvent;

        /// <summary>
        /// This event is fired when the <see cref="DowngradeProcessStartedEvent"/> occurs in the ProductHandler. 
        /// When this event is fired, the UI listens to it and take appropriate decision. 
        /// </summary>
        event EventHandler<DowngradeProcessStartedEventArgs> DowngradeProcessStartedEvent;

        /// <summary>
        /// This event is fired when the <see cref="UpgradeProcessStartedEvent"/> occurs in the ProductHandler. 
        /// When this event is fired, the UI listens to it and take appropriate decision. 
        /// </summary>
        event EventHandler<UpgradeProcessStartedEventArgs> UpgradeProcessStartedEvent;

        /// <summary>
        /// This event is fired when the <see cref="UpgradeComponentsInstallationStartEvent"/> occurs in the ProductHandler. 
        /// This event is fired just before upgrading Product components. 
        /// When this event is fired, the UI listens to it and take appropriate decision. 
        /// </summary>
        event EventHandler<InstallUpgradeComponentsEventArgs> UpgradeComponentsInstallationStartEvent;

        /// <summary>
        /// This event is fired when the <see cref="UpgradeCompletedEvent"/> occurs in the ProductHandler. 
        /// When this event is fired, the UI listens to it and take appropriate decision. 
        /// </summary>
        event EventHandler<UpdateProductEventArgs> UpgradeCompletedEvent;

        /// <summary>
        /// This event is fired when the <see cref="DowngradeComponentsUninstallStartEvent"/> occurs in the ProductHandler.
        /// This event is fired just after the  downgrade process. 
        /// When this event is fired, the UI listens to it and take appropriate decision. 
        /// </summary>
        event EventHandler<UninstallDowngradeComponentsEventArgs> DowngradeComponentsUninstallStartEvent;

        /// <summary>
        /// This event is fired when the <see cref="ProductUninstallationStartEvent"/> occurs in the ProductHandler. 
        /// When this event is fired, the UI listens to it and take appropriate decision. 
        /// </summary>
        event EventHandler<UninstallProductEventArgs> ProductUninstallationStartEvent;
        
        /// <summary>
        /// This event is fired when the <see cref="ProductUninstallationCompletedEvent"/> occurs in the ProductHandler. 
        /// When this event is fired, the UI listens to it and take appropriate decision. 
        /// </summary>
        event EventHandler<ProductUninstallationCompletedEventArgs> ProductUninstallationCompletedEvent;

        /// <summary>
        /// This event is fired when the <see cref="UpdateProductProcessStartedEvent"/> occurs in the ProductHandler. 
        /// When this event is fired, the UI listens to it and take appropriate decision. 
        /// </summary>
        event EventHandler UpdateProductProcessStartedEvent;

        /// <summary>
        /// This event is fired when the <see cref="UpdateProductProcessCompletedEvent"/> occurs in the ProductHandler. 
        /// When this event is fired, the UI listens to it and take appropriate decision. 
        /// </summary>
        event EventHandler UpdateProductProcessCompletedEvent;

        /// <summary>
        /// Checks if all the requirements of the component are met or not
        /// </summary>
        /// <param name="component">component info to be used</param>
        /// <returns>Result object with the status of the requirements</returns>
        Result IsMinimumRequirementFullFilled(ComponentInfo component);

        /// <summary>
        /// Checks if all the given requirements are met or not
        /// </summary>
        /// <param name="requirements">requirements to be checked</param>
        /// <returns>Result object with the status of the requirements</returns>
        Result IsMinimumRequirementFullFilled(RequirementsDTO requirements);

        /// <summary>
        /// Check this component is a pre requisite of components in the repository.
        /// </summary>
        /// <param name="component">Component to check for.</param>
        /// <returns>True if the checked component is a pre requisite.</returns>
        bool IsPrerequisite(ComponentInfo component);

        /// <summary>
        /// Check if this component cannot be uninstalled.
        /// </summary>
        /// <param name="component">Component to check for.</param>
        /// <returns>True if this component cannot be uninstalled.</returns>
        bool IsComponentUnableToUninstall(ComponentInfo component);

        /// <summary>
        /// Check to see if this component is shared between more than one product.
        /// </summary>
        /// <param name="component">Component to check.</param>
        /// <returns>True if this component is shared.</returns>
        bool IsSharedComponent(ComponentInfo component);

        /// <summary>
        /// Reset the component actions to none 
        /// </summary>
        /// <param name="productLabel">Label of the product to reset component actions.</param>
        void ResetComponentActions(string productLabel);

        /// <summary>
        /// This method is used to add pending action for a given component(recursively in its pre-requisites).
        /// </summary>
        /// <param name="productLabel">label of hte product which is getting updated.</param>
        /// <param name="localStoragePath">full path hte product which got updated.</param>
        /// <param name="component">Component whose action will be updated</param>
        /// <param name="installerAction">Action to update.</param>
        void AddPendingAction(string productLabel, string localStoragePath, ComponentInfo component, InstallerAction installerAction);

        /// <summary>
        /// This method is used to check whether the required product version is fulfilled.
        /// </summary>
        /// <param name="requiredProductVersion">Required product version to be checked.</param>
        /// <returns>Boolean value to check whether the required product version is fulfilled</returns>
        bool IsProductMinRequirementFullFilled(string requiredProductVersion);

        /// <summary>
        /// This method is used to get dependencies of the task.
        /// </summary>
        /// <param name="oldProductLabel">product to remove components.</param>
        /// <param name="components">List of components to be removed.</param>
        /// <returns>successful component result list.</returns>
        List<ComponentInfo> GetDependencies(string oldProductLabel, List<ComponentInfo> components);

        /// <summary>
        /// This method Stores the Product Meta Data.
        /// </summary>
        /// <param name="localRepositoryPath">local Repository Path</param>
        /// <param name="productLabel">Product Label</param>
        void StoreProductMetaData(string localRepositoryPath, string productLabel);

        /// <summary>
        /// This method is used to uninstall the Product.
        /// </summary>
        /// <param name="productLabel">Product to remove components.</param>
        /// <param name="forceUninstallationOfSharedComponents">Boolean value to check whether to remove shared components or not decision.</param>
        void UninstallProduct(string productLabel, bool forceUninstallationOfSharedComponents = false);

        /// <summary>
        /// This method gets the Product installation status.
        /// </summary>
        /// <returns>Product Installation status.</returns>
        InstallationStatus GetProductInstallationStatus(string productLabel);

        /// <summary>
        /// This method is used to check whether all components are compatible with computer architecture or not.
        /// </summary>
        /// <param name="componentList">list of components.</param>
        /// <param name="is64BitOperatingSystem">bool value to determine the operating system architecture.</param>
        /// <returns>Boolean value to check whether all components are compatible with computer architecture or not.</returns>
        bool IsComputerArchitectureSuitable(List<ComponentInfo> componentList, bool is64BitOperatingSystem);

        /// <summary>
        /// This method is used to update the installation drives of product components except manadatory directly
        /// </summary>
        /// <param name="drive">hold the available drives</param>
        /// <param name="productLabel">Product that user has selected</param>
        /// <param name="availableDrives">available drives on the computer</param>
        void UpdateInstallationDriveAdditionalComponents(string drive, string productLabel, DriveInfo[] availableDrives);

        /// <summary>
        /// Gets the basic product info.
        /// </summary>
        /// <param name="productLabel">Label of the product to get the information.</param>
        /// <returns>Basic product information in IInstallerProductConfiguration</returns>
        IInstallerProductConfiguration GetBasicProductInfo(string productLabel);

        /// <summary>
        /// Updates the install base directory x64.
        /// </summary>
        /// <param name="newPath">The new path.</param>
        /// <param name="productLabel">The product label.</param>
        void UpdateInstallDirX64(string newPath, string productLabel);

        /// <summary>
        /// Updates the install base directory x86.
        /// </summary>
        /// <param name="newPath">The new path.</param>
        /// <param name="productLabel">The product label.</param>
        void UpdateInstallDirX86(string newPath, string productLabel);

        /// <summary>
        /// Updates the installed languages for a Product
        /// </summary>
        /// <param name="oldProductInstalledLanguages">Old Product Installed languages</param>
        /// <param name="newProductLabel">New/Current Product Label</param>
        void UpdateInstalledLanguages(string oldProductInstalledLanguages, string newProductLabel);

        /// <summary>
        /// Gets the productSpecification file path.
        /// </summary>
        /// <param name="localRepositoryPath">local directory path for the relevant product</param>
        /// <param name="productLabel">The specific product label</param>
        /// <returns>Product Specification File Path is returned as string</returns>
        string GetProductSpecificationFilePath(string localRepositoryPath, string productLabel);

        /// <summary>
        /// Installs the product info into Database for each Product that is going to be installed
        /// </summary>
        /// <param name="sourcePath">Source path of the Product</param>
        /// <param name="productLabel">Label/Name of the installing product to identity its info later</param>
        void InsertProductInfoIntoDb(string sourcePath, string productLabel);

        /// <summary>
        /// Update the list of AddOns based on the selected products
        /// </summary>
        /// <param name="productLabel">The Label of the selected product</param>
        void UpdateAddOnComponentList(string productLabel);

        /// <summary>
        /// To check whether the selected component is a shared one among products defined in the manifest. If so, the combination of theproducts is provided
        /// The string returned has the following format - LEX;PGS
        /// Products for which this component was not selected for uninstallation though the update product was selected, are also displayed in this string
        /// </summary>
        /// <param name="productLabel">Selected product for uninstallation</param>
        /// <returns>If its a shared component defined in the manifest the combination of products are returned as string without repetition, else empty string is returned</returns>
        List<string> IsSharedComponentSelectedForUninstallation(string productLabel);

        /// <summary>
        /// Update the Product Installed Languages list for existing and old product components
        /// Update Product Components Languages list for current product
        /// </summary>
        /// <param name="oldProduct">Product which needs to be upgraded</param>
        /// <param name="newProductLabel">Product to be updated</param>
        void UpdateProductInstalledLanguages(InstallerProductConfiguration oldProduct, string newProductLabel);

        /// <summary>
        /// Updates the product components status.
        /// </summary>
        void UpdateProductComponentsStatus();

        /// <summary>
        /// Updates the product basic components label.
        /// </summary>
        /// <param name="oldProductLabel">The old product label.</param>
        /// <param name="newProductLabel">The new product label.</param>
        void UpdateProductBasicComponentsLabel(string oldProductLabel, string newProductLabel);

        /// <summary>
        /// Updates the Product Specific Language list for installing the language specific help files only for that product and current language(Additional Informations Page)
        /// </summary>
        /// <param name="productLabel">Label of the Product for which the language has to be chosen</param>
        /// <param name="languagesToInstall">Languages to Be Installed for the product</param>
        void UpdateInstallLanguageList(string productLabel, IReadOnlyCollection<string> languagesToInstall);

        /// <summary>
        /// This Method writes the information for the Product in the Location which SESU is expecting
        /// </summary>
        void WriteVersionInstallationInformationForSesu();

        /// <summary>
        ///available Product List
        /// </summary>
        List<InstallerProductConfiguration> AvailableProducts { get; }

        /// <summary>
        /// This property holds the InstallationType.
        /// </summary>
        InstallationType InstallationType { get; set; }

        /// <summary>
        /// Extra the Basic Files for the Selected Product which are not Self-Extractable and should
        ///  be extracted to save them into Local Directory Path of TIS
        /// </summary>
        void ExtraBasicProductFilesToLocalDirectory();

        /// <summary>
        /// To check whether a component is the actual product. Example -EAE or PGS
        /// </summary>
        /// <param name="productLabel">Label of the product into which the component needs to be imported.</param>
        /// <param name="manifest">Component details from the manifest.</param>
        /// <returns>True in case the product's name and version in the manifest matches with the one selected</returns>
        bool IsSelectedProductValidForImportedComponent(string productLabel, ComponentInfo manifest);

        /// <summary>
        /// Releases the resources held by the handler.
        /// </summary>
        void Dispose();
    }
}
