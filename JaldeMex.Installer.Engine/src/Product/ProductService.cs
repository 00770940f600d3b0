using AutoMapper;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.DTOs;
using JaldeMex.Installer.Engine.SourceHandler;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Manifest;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using JaldeMex.Installer.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JaldeMex.Installer.Engine.Product
{
    /// <summary>
    /// The catalogue as the engine sees it: the source it is read from, the products and versions it offers,
    /// and the product and version that were chosen, with their specification.
    /// </summary>
    public class ProductService : IBaseService, IProductService
    {
        private readonly SourceAndProduct _sourceAndProduct;
        private readonly ReleaseNotesHandler _releaseNotesHandler;
        private readonly Component.AddOnHandler _addOnHandler;
        private readonly IProductHandler _productHandler;

        public ProductService(IDownloadService downloadService, IProductHandler productHandler)
        {
            _productHandler = productHandler;
            _sourceAndProduct = new SourceAndProduct(downloadService);
            _releaseNotesHandler = new ReleaseNotesHandler(downloadService);
            _addOnHandler = new Component.AddOnHandler(downloadService);
            DefaultPathUri = new Uri(_sourceAndProduct.GetDefaultTempPath);
            LocalRepositoryPathUri = DefaultPathUri;
            SourceMode = GetProductSourceMode(DefaultPathUri.LocalPath);
        }

        /// <summary>
        /// Where the product list was read from; the local repository path may move on (e.g. to an offline medium).
        /// </summary>
        public SourceMode SourceMode { get; private set; }

        public InstallationType InstallationType { get; private set; } = InstallationType.CompleteInstallation;

        public Uri LocalRepositoryPathUri { get; private set; }

        public Uri DefaultPathUri { get; }

        public IProduct SelectedProduct { get; private set; }

        public InstallerProductConfiguration SelectedVersion { get; private set; }

        public ProductManifestDTO ProductComponentList
        {
            get
            {
                var manifest = _sourceAndProduct.GetProductComponentListManifest;
                return new ProductManifestDTO
                {
                    ComponentList = Mapper.Map<List<ValviliaPackage>, List<ComponentInfo>>(manifest?.ComponentList ?? new List<ValviliaPackage>()),
                    Sets = manifest?.Sets?.Select(set => new SetDTO
                    {
                        Name = ToDto(set.Name),
                        Description = ToDto(set.Description),
                        ShortDescription = ToDto(set.ShortDescription),
                        Visibility = set.Visibility,
                        IsLicenseSet = set.IsLicenseSet,
                        ComponentNameList = set.ComponentNameList?.Select(c => new ComponentNameDTO { Name = c.Name }).ToList()
                    }).ToList() ?? new List<SetDTO>()
                };
            }
        }

        /// <summary>
        /// The online source, every drive that holds a product, and the entry that lets the user browse for a folder.
        /// </summary>
        public IReadOnlyCollection<Source> SourceList =>
            new[] { new Source(SourceMode.Online.ToString(), SourceMode.Online) }
                .Concat(Utility.GetDrives().Select(drive => new Source(drive, SourceMode.Drive)))
                .Append(new Source("Browse from local or network folder", SourceMode.BrowseFromLocalOrNetworkFolder)).ToList();

        public IReadOnlyCollection<SapProduct> AvailableProducts => _sourceAndProduct.GetProductList;

        public IReadOnlyCollection<ComponentInfo> AddOnComponentList => _sourceAndProduct.GetAddOnComponentManifestList;

        public void UpdateLocalRepositoryPath(string repositoryPath)
        {
            LocalRepositoryPathUri = new Uri(repositoryPath);
            _sourceAndProduct.UpdateLocalRepositoryPath(repositoryPath);
        }

        public void UpdateServiceBasicRequirements(string newLocalRepositoryPath, InstallationType installationType)
        {
            InstallationType = installationType;
            UpdateLocalRepositoryPath(newLocalRepositoryPath);
        }

        public void UpdateProductList(string localRepositoryPath)
        {
            LocalRepositoryPathUri = new Uri(localRepositoryPath);
            SourceMode = GetProductSourceMode(localRepositoryPath);
            _sourceAndProduct.UpdateProductList(localRepositoryPath, InstallationType);
        }

        /// <summary>
        /// Chooses the version with this label of the product with this id, and reads its specification. A version that
        /// the loaded catalogue doesn't hold (an installed one) is read from the files the installer stored for it; as
        /// those hold no components, the repository then moves on to the source the version was installed from.
        /// </summary>
        public void CreateService(string productLabel, string productId)
        {
            string storedPath = Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller", productLabel);
            if (GetVersionList(productId).All(v => v.Label != productLabel))
            {
                UpdateProductList(storedPath);
            }

            var product = AvailableProducts.First(p => p.Id == productId);
            CreateService(product, GetVersionList(productId).First(v => v.Label == productLabel));
            string installationPath = _productHandler.AvailableProducts.FirstOrDefault(p => p.Label == productLabel)?.InstallationPath;
            if (LocalRepositoryPathUri == new Uri(storedPath) && !string.IsNullOrEmpty(installationPath))
            {
                UpdateLocalRepositoryPath(installationPath);
                SourceMode = GetProductSourceMode(installationPath);
            }
        }

        public void CreateService(IProduct product, InstallerProductConfiguration version)
        {
            SelectedProduct = product;
            SelectedVersion = version;
            _sourceAndProduct.DownloadProductSpecification(product, version);
        }

        public List<InstallerProductConfiguration> GetVersionList(string productId) => _sourceAndProduct.GetVersionList(productId);

        public SourceMode GetProductSourceMode(string localRepositoryPath) => _sourceAndProduct.GetSourceMode(localRepositoryPath);

        public string GetReleaseNotesPath()
        {
            var version = new Version(SelectedVersion.Version);
            if (SourceMode == SourceMode.Online)
            {
                _releaseNotesHandler.DownloadReleaseNotes(SelectedVersion.ReleaseInformation, version, SelectedProduct.Name, SelectedProduct.Id);
            }
            else
            {
                _releaseNotesHandler.CopyReleaseNotes(Path.Combine(LocalRepositoryPathUri.LocalPath, SelectedProduct.Id), SelectedVersion.ReleaseInformation, version, SelectedProduct.Name);
            }
            return _releaseNotesHandler.GetOfflineReleaseNotesPath(version, SelectedProduct.Name);
        }

        public string GetAddOnReleaseNotesPath(string addOnName) =>
            _addOnHandler.GetAddOnReleaseNoteOfflinePath(new Version(SelectedVersion.Version), SelectedProduct.Name, addOnName);

        public void Dispose()
        {
        }

        private static IReadOnlyCollection<ElementWithLangDTO> ToDto(IEnumerable<ElementWithLang> elements) =>
            elements?.Select(e => new ElementWithLangDTO { Language = e.Language, Text = e.Text }).ToList();
    }
}
