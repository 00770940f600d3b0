/*
 * Names the product operations the CLI distinguishes: add-ons, whole products, sets, components,
 * updates, CDS packages and log collection. No explicit values are assigned, so members are
 * numbered from zero in declaration order, and reordering them changes those numbers.
 */
namespace JaldeMex.Installer.Cli
{
    enum ProductActions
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
        UpdateProduct,
        ImportCDSPackage,
        RemoveCDSPackage,
        InstallCDSPackage,
        GetAvailableCDSPackages,
        UnInstallCDSPackage,
        ImportAndInstallCDSPackage,
        CollectLogFiles
    }
}
