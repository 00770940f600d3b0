/*
 * Declares the operations the command-line front end can ask of the installer: listing sources,
 * products, sets, components and add-ons, building an offline medium, activating an offer code,
 * and installing, uninstalling or updating. Each method takes an options object from the Options
 * namespace and either returns engine DTOs or returns nothing. The handler is IDisposable, so
 * callers should dispose it once the command finishes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac;
using JaldeMex.Installer.Cli.Options;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Logging;

namespace JaldeMex.Installer.Cli
{
    internal interface ICommandHandler : IDisposable
    {
        List<string> GetSourceList();
        /// <summary>
        /// This is the only asynchronous member, and its bool result must be awaited.
        /// </summary>
        Task<bool> CreateOfflineMedium(OfflineMediumCreator offlineMediumCreatorOptions);
        /// <summary>
        /// The parameter is the shared IProductDetails base, so any options object implementing it
        /// can be passed here, IInstallAddOns included.
        /// </summary>
        List<ComponentInfoDto> GetAvailableAddOns(IProductDetails availableAddOns);
        List<ComponentInfoDto> GetAvailableComponents(AvailableComponents availableComponentsOptions);
        void ActivateLocalOfferCode(LocalOfferCode localOfferCodeOptions);
        List<ProductInfoDto> GetProducts(AvailableProducts availableProductsOptions);
        List<SetInfoDto> GetAvailableSets(AvailableSets availableSetsOptions);
        void InstallAddOn(InstallAddOn installAddOnOptions);
        /// <summary>
        /// Four bulk methods take a SortTypeDto alongside their options: this one,
        /// InstallLatestComponents, UnInstallAddOns and UnInstallComponents.
        /// </summary>
        void InstallAddOns(IInstallAddOns installLatestAddOns, SortTypeDto sortType);
        void InstallFullProduct(InstallProduct installProductOptions);
        void InstallLatestComponents(IInstallableComponents installLatestComponentsOptions, SortTypeDto sortType);
        void InstallSets(InstallSets installSetsOptions);
        void UnInstallAddOns(IUnInstallAddOns unInstallAddOns, SortTypeDto sortType);
        void UnInstallComponents(IUnInstallComponents unInstallComponents, SortTypeDto sortType);
        void UnInstallFullProduct(UnInstallProduct unInstallProductOptions);
        void UnInstallSets(UnInstallSets unInstallSetsOptions);
        void UpdateProduct(UpdateProduct updateProductOptions);
    }
}
