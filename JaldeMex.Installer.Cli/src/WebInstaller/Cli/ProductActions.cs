/*
 * Names the product-level actions the CLI distinguishes. These pair install and uninstall of
 * add-ons, sets and components, and add product install, uninstall, update and add-on listing.
 */
namespace JaldeMex.WebInstaller.Cli
{
    internal enum ProductActions
    {
        InstallAddOn,
        InstallAddOns,
        InstallLatestAddOns,
        UnInstallAddOns,
        UnInstallLatestAddOns,
        GetAvailableAddOns,
        InstallProduct,
        UnInstallProduct,
        InstallSets,
        UnInstallSets,
        InstallLatestComponents,
        InstallComponents,
        UnInstallLatestComponents,
        UnInstallComponents,
        UpdateProduct
    }
}
