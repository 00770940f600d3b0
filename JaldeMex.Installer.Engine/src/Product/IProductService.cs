using System;
using System.Collections.Generic;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.DTOs;
using JaldeMex.Installer.Engine.SourceHandler;
using JaldeMex.Installer.Utilities;

namespace JaldeMex.Installer.Engine.Product
{
    /// <summary>
    /// This is the Interface for the ProductService.
    /// </summary>
    public interface IProductService
    {
        /// <summary>
        /// This property holds the SourceMode.
        /// </summary>
        SourceMode SourceMode { get; }

        /// <summary>
        /// This property holds the InstallationType.
        /// </summary>
        InstallationType InstallationType { get; }

        /// <summary>
        /// This property holds the LocalRepositoryPathUri.
        /// </summary>
        Uri LocalRepositoryPathUri { get; }

        /// <summary>
        /// This method updates the local repository path.
        /// </summary>
        /// <param name="repositoryPath">local repository path used for the new service</param>
        void UpdateLocalRepositoryPath(string repositoryPath);

        /// <summary>
        /// Update local repository path and installation type.
        /// </summary>
        /// <param name="newLocalRepositoryPath">new local repository path.</param>
        /// <param name="installationType">New installation type.</param>
        void UpdateServiceBasicRequirements(string newLocalRepositoryPath, InstallationType installationType);

        /// <summary>
        /// This method updates the product List.
        /// </summary>
        /// <param name="localRepositoryPath">local repository path used for the new product List</param>
        void UpdateProductList(string localRepositoryPath);

        /// <summary>
        /// This method creates a new service with components from the specified product label.
        /// </summary>
        /// <param name="productLabel">label of the product to create components for.</param>
        void CreateService(string productLabel, string productId);

        /// <summary>
        /// This method creates a new service for the specific product and version from the source path.
        /// </summary>
        /// <param name="product">product used for the new service</param>
        /// <param name="version">version used for the new service</param>
        void CreateService(IProduct product, InstallerProductConfiguration version);

        /// <summary>
        /// This property holds the Selected IProduct.
        /// </summary>
        IProduct SelectedProduct { get; }

        /// <summary>
        /// This property holds the SelectedVersion.
        /// </summary>
        InstallerProductConfiguration SelectedVersion { get; }

        /// <summary>
        /// This property holds the Product component list.
        /// </summary>
        ProductManifestDTO ProductComponentList { get; }

        /// <summary>
        /// This property holds the Default Path Uri.
        /// </summary>
        Uri DefaultPathUri { get; }

        /// <summary>
        /// This property holds the SourceList.
        /// </summary>
        IReadOnlyCollection<Source> SourceList { get; }

        /// <summary>
        /// This property holds the AvailableProducts List.
        /// </summary>
        IReadOnlyCollection<SapProduct> AvailableProducts { get; }

        /// <summary>
        /// This method gets the available IProduct Version List from the Products using the installation source type.
        /// </summary>
        /// <param name="productId">Product Id</param>
        /// <returns>Available IProduct Version List from the Products</returns>
        List<InstallerProductConfiguration> GetVersionList(string productId);

        /// <summary>
        /// Gets all the available add on components.
        /// </summary>
        IReadOnlyCollection<ComponentInfo> AddOnComponentList { get; }

        /// <summary>
        /// Gets the source mode from the specific local repository location.
        /// </summary>
        /// <returns>source mode.</returns>
        SourceMode GetProductSourceMode(string localRepositoryPath);

        /// <summary>
        /// This method returns the Readme file path depending on language
        /// </summary>
        /// <returns>Readme.txt file path</returns>
        string GetReleaseNotesPath();

        /// <summary>
        /// This method gets the releaseNote path for the productAddOn.
        /// </summary>
        /// <param name="addOnName">name of the product addOn component.</param>
        /// <returns>release note path for the requested product addOn component.</returns>
        string GetAddOnReleaseNotesPath(string addOnName);
    }
}
