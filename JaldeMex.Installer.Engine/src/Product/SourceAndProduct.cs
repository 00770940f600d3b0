/*
 * Wraps one XmlManager, built from the given download service, and turns its parsed manifests into
 * installer-facing objects: SapProduct entries from the product list and
 * InstallerProductConfiguration entries from one product's version list. UpdateProductList has to
 * fill the manager's ProductList first; until then GetProductList is empty and GetVersionList
 * finds no product. GetVersionList looks the product up through GetProductList, asks the manager
 * to read that product's version list, then reads ProductVersionListManifest back from it. The
 * other members pass straight through to the same manager, so every call shares its state.
 */
using JaldeMex.Installer.Data;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Manifest.ProductComponentList;
using JaldeMex.Installer.Manifest.ProductVersionList;
using JaldeMex.Installer.Utilities;
using System.Collections.Generic;
using System.Linq;
using ManifestProduct = JaldeMex.Installer.Manifest.ProductList.Product;

namespace JaldeMex.Installer.Engine.Product
{
    internal class SourceAndProduct
    {
        /// <summary>
        /// The single manager behind every member; the getters read whatever product, version and
        /// component manifests it currently holds.
        /// </summary>
        private readonly XmlManager _xmlManager;

        /// <summary>
        ///     Constructor.
        ///     Creates instance of XmlManager for internal use.
        /// </summary>
        internal SourceAndProduct(IDownloadService downloadManagerService)
        {
            _xmlManager = new XmlManager(downloadManagerService);
        }

        /// <summary>
        ///     Updates manifest of available products.
        ///     Creates list of products - can be accessed via GetProductList property below.
        /// </summary>
        internal void UpdateProductList(string localRepository, InstallationType installationType)
        {
            _xmlManager.DownloadBasicXmlFiles(localRepository, installationType);
        }

        /// <summary>
        ///     Retrieves a list of <see cref="SapProduct" /> objects from the xmlManager instance.
        /// </summary>
        internal IReadOnlyCollection<SapProduct> GetProductList
        {
            get
            {
                var productList = new List<SapProduct>();
                // Gives an empty list rather than null when no product list has been loaded, for
                // example before UpdateProductList has run.
                if (_xmlManager.ProductList == null)
                    return productList;

                // The list and its SapProduct objects are rebuilt on every read of this property,
                // so GetVersionList's two reads each build their own copies.
                foreach (ManifestProduct product in _xmlManager.ProductList.ProductList)
                {
                    // Name and Description take the "en" entry, and the full translation maps are
                    // kept next to them for other languages.
                    productList.Add(new SapProduct
                    {
                        Id = product.Id,
                        Name = product.Name["en"],
                        NameWithTranslations = product.Name,
                        Description = product.Description["en"],
                        DescriptionWithTranslations = product.Description,
                        CustomRegistryKeys = product.CustomRegistryKeys
                    });
                    // Maps each supported language tag to its installer parameter; because this is
                    // a Dictionary, a tag listed twice for one product makes Add throw.
                    productList.Last().AvailableLanguages = new Dictionary<string, string>();

                    foreach (var language in product.SupportedLanguages.Languages)
                        productList.Last().AvailableLanguages.Add(language.Tag, language.InstallerParameter);
                }

                return productList;
            }
        }

        /// <summary>
        ///     GetDefaultTempPath property.
        /// </summary>
        internal string GetDefaultTempPath => _xmlManager.GetDefaultTempPath;

        /// <summary>
        ///     Retrieves a list of <see cref="InstallerProductConfiguration" /> from version list xml file, which is read via
        ///     <see cref="XmlManager.ReadProductVersionListXml(string)" />.
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        internal List<InstallerProductConfiguration> GetVersionList(string productId)
        {
            var versionList = new List<InstallerProductConfiguration>();
            // A null id and an id that matches no listed product both end with an empty list, not
            // an exception.
            if (productId == null)
                return versionList;
            if (GetProductList.Count(x => x.Id.Equals(productId)) <= 0)
                return versionList;

            // First cannot fail here because the count check above has already proved a match
            // exists.
            var selectedProduct = GetProductList.First(x => x.Id.Equals(productId));
            // If the manager cannot read this product's version list, the caller gets an empty
            // list.
            if (!_xmlManager.ReadProductVersionListXml(selectedProduct.Id))
                return versionList;
            foreach (var productVersion in _xmlManager.ProductVersionListManifest.ProductVersionList)
            {
                // Fallbacks when a section is absent: no online help gives OnlineHelpAvailable
                // false and MaxHelpDownloadPathLength 89; no installation path gives false
                // selectability flags and MaxInstallDirLength 0. HasAdvertisement is true only for
                // a non-empty AdvertisementHtml file name, and Label is derived from the product
                // specification file name.
                versionList.Add(new InstallerProductConfiguration
                {
                    Id = selectedProduct.Id, Build = productVersion.Build, Version = productVersion.Id,
                    MeiMinimumInstalledVersion =
                        productVersion.MachineExpertInstaller != null ? productVersion.MachineExpertInstaller.MinVersion : string.Empty, // Any MchExp installations are fine if we don't have a version requirement
                    Name = selectedProduct.Name,
                    NameWithTranslations = selectedProduct.NameWithTranslations,
                    DescriptionWithTranslations = productVersion.Description,
                    ProductSpecification = productVersion.ProductSpecification.File,
                    AddOnList = productVersion.AddOnList?.File,
                    ReleaseInformation = new Dictionary<string, string>(),
                    DocumentationPath = productVersion.Documentation,
                    Label = Converters.CreateProductLabel(productVersion.ProductSpecification.File),
                    AvailableLanguages = selectedProduct.AvailableLanguages,
                    OnlineHelpServer = productVersion.OnlineHelpInformation?.Server,
                    OnlineHelpProduct = productVersion.OnlineHelpInformation?.Product,
                    OnlineHelpVersion = productVersion.OnlineHelpInformation?.Version,
                    OnlineHelpDownloadPath = productVersion.OnlineHelpInformation?.DownloadPath,
                    OnlineHelpAvailable = productVersion.OnlineHelpInformation != null,
                    MaxHelpDownloadPathLength = productVersion.OnlineHelpInformation?.MaxHelpDownloadPathLength ?? 89,
                    IsHelpDownloadPathSelectable = productVersion.OnlineHelpInformation?.IsHelpDownloadPathSelectable ?? false,
                    HelpDownloadPathRegistryKey = productVersion.OnlineHelpInformation?.HelpDownloadPathRegistryKey,
                    PublicKey = productVersion.PublicKey?.StringContent,
                    IsInstallDirSelectable = productVersion.InstallationPath != null ? productVersion.InstallationPath.IsInstallDirSelectable : false,
                    IsOptionalComponentsDriveSelectable = productVersion.InstallationPath != null ? productVersion.InstallationPath.IsOptionalComponentsDriveSelectable : false,
                    MaxInstallDirLength = productVersion.InstallationPath != null ? productVersion.InstallationPath.MaxInstallDirLength : 0,
                    AdvertisementFile = productVersion.AdvertisementFile?.Select(x => x.File).ToList(),
                    AdvertisementHtml = productVersion.AdvertisementHtml?.File,
                    HasAdvertisement = !string.IsNullOrEmpty(productVersion.AdvertisementHtml?.File),
                    VersionName = productVersion.Name
                });
                versionList.Last().ReleaseInformation = new Dictionary<string, string>();
                // Null entries are skipped; each remaining language may appear only once per
                // version, since a repeated language makes Add throw.
                foreach (var releaseInformation in productVersion.ReleaseInformation)
                {
                    if (releaseInformation != null)
                        versionList.Last().ReleaseInformation.Add(releaseInformation.Language, releaseInformation.File);
                }
            }

            // Sorts newest first by Version and then by Build, both parsed as System.Version, so
            // "1.10.0" ranks above "1.9.0", where plain string order would reverse them; a value
            // that is not a valid version string makes the Version constructor throw.
            versionList = versionList.OrderByDescending(x => new System.Version(x.Version)).ThenByDescending(x => new System.Version(x.Build)).ToList();
            return versionList;
        }

        /// <summary>
        ///     Downloads a <see cref="IProduct" />s specification using the retrieved version as a base.
        ///     Calls <see cref="XmlManager.DownloadProductSpecification(IProduct, InstallerProductConfiguration)" />.
        /// </summary>
        /// <param name="product"></param>
        /// <param name="version"></param>
        internal void DownloadProductSpecification(IProduct product, InstallerProductConfiguration version)
        {
            // Forwards to the manager together with the chosen version, so the specification it
            // fetches is the one that version names.
            _xmlManager.DownloadProductSpecification(product, version);
        }

        /// <summary>
        ///     Retrieves the <see cref="ProductComponentList" /> object from the xmlmanager instance.
        /// </summary>
        internal ProductComponentList GetProductComponentListManifest => _xmlManager.ProductComponentList;

        /// <summary>
        ///     Retrieves a list of <see cref="Data.Structures.ComponentInfo" /> objects from the xmlmanager instance.
        /// </summary>
        internal IReadOnlyCollection<Data.Structures.ComponentInfo> GetAddOnComponentManifestList => _xmlManager.AddOnComponentManifestList.ToList();

        /// <summary>
        ///     Updates the local repository path of <see cref="XmlManager" />
        ///     Calls <see cref="XmlManager.UpdateLocalRepositoryPath(string)" />.
        /// </summary>
        /// <param name="newLocalRepositoryPath"></param>
        internal void UpdateLocalRepositoryPath(string newLocalRepositoryPath)
        {
            // Changes the repository path inside the shared manager, so later manager calls made
            // through this class use the new path.
            _xmlManager.UpdateLocalRepositoryPath(newLocalRepositoryPath);
        }

        /// <summary>
        ///     Retrieves source mode by calling <see cref="XmlManager.GetSourceMode(string)" />.
        /// </summary>
        /// <returns></returns>
        internal SourceMode GetSourceMode(string localRepositoryPath) => _xmlManager.GetSourceMode(localRepositoryPath);
    }
}
