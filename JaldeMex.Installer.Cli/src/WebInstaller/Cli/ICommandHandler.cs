/*
 * Declares the operations the command-line installer performs. These cover querying sources,
 * products, versions, components, add-ons and sets, installing and uninstalling them, updating a
 * product and building an offline medium. Most methods take the parsed options object of one verb.
 * Only CreateOfflineMedium is asynchronous, yielding a Task of bool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.DTOs;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Engine.SourceHandler;
using JaldeMex.WebInstaller.Cli.Options;

namespace JaldeMex.WebInstaller.Cli
{
    /// <summary>
    /// Extends IDisposable, so whoever obtains a handler must dispose it once its commands are
    /// done.
    /// </summary>
    internal interface ICommandHandler : IDisposable
    {
        string GetMeiVersion();
        IReadOnlyCollection<Source> GetSourceList();
        void CloseMainWindow();
        Task<bool> CreateOfflineMedium(OfflineMediumCreator offlineMediumCreatorOptions);
        IReadOnlyCollection<AddOnDTO> GetAvailableAddOns(IProductDetails availableAddOns);
        List<ComponentManifestDTO> GetAvailableComponents(AvailableComponents availableComponentsOptions);
        List<InstallerProductConfigurationDTO> GetInstalledProducts();
        void ActivateLocalOfferCode(LocalOfferCode localOfferCodeOptions);
        IReadOnlyCollection<IProduct> GetProducts(AvailableProducts availableProductsOptions);
        IReadOnlyCollection<SetDTO> GetAvailableSets(AvailableSets availableSetsOptions);
        /// <summary>
        /// This overload lists sets from an installed product configuration, such as one returned
        /// by GetInstalledProducts, rather than from verb options.
        /// </summary>
        IReadOnlyCollection<SetDTO> GetAvailableSets(InstallerProductConfigurationDTO productConfiguration);
        IReadOnlyCollection<IVersion> GetVersions(AvailableVersions availableVersionsOptions);
        void InstallAddOn(InstallAddOn installAddOnOptions);
        /// <summary>
        /// The add-on and component calls take an options interface plus a SortType. This lets one
        /// method serve every verb sharing that interface, for example UnInstallAddOns and
        /// UnInstallLatestAddOns.
        /// </summary>
        void InstallAddOns(IInstallAddOns installLatestAddOns, SortType sortType);
        void InstallFullProduct(InstallProduct installProductOptions);
        void InstallLatestComponents(IInstallableComponents installLatestComponentsOptions, SortType sortType);
        void InstallSets(InstallSets installSetsOptions);
        void UnInstallAddOns(IUnInstallAddOns unInstallAddOns, SortType name);
        void UnInstallComponents(IUnInstallComponents unInstallComponents, SortType sortType);
        void UnInstallFullProduct(UnInstallProduct unInstallProductOptions);
        void UnInstallSets(UnInstallSets unInstallSetsOptions);
        void UpdateProduct(UpdateProduct updateProductOptions);
    }
}
