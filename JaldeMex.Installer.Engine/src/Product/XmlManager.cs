/*
 * Keeps a local repository of installer manifests in step with a download server and parses them
 * for the engine. DownloadBasicXmlFiles must run first: it fixes the repository path and
 * installation type, then fetches or reads ProductList.sepl and fetches each product's version
 * list. DownloadProductSpecification then pulls one product version's specification, component
 * list, CDS data and add-on manifests, and validates the specification's XML signature. Along the
 * way, non-admin runs copy the manifests they used into a per-version-label folder under the
 * shared settings path. GetSourceMode decides whether files are downloaded, and DownloadFile
 * refuses any path that resolves outside the repository folder.
 */
using JaldeMex.Installer.Environment;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using AutoMapper;
using JaldeMex.Installer.Cryptography;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.Properties;
using JaldeMex.Installer.Manifest;
using JaldeMex.Installer.Manifest.AddOn;
using JaldeMex.Installer.Manifest.ProductComponentList;
using JaldeMex.Installer.Manifest.ProductList;
using JaldeMex.Installer.Manifest.ProductVersionList;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using JaldeMex.Installer.Utilities;

namespace JaldeMex.Installer.Engine.Product
{
    /// <summary>
    /// This class is in charge of getting and maintaining the local repository used for installing your product. Basically, your local repository has 
    /// all the files from the server. When you need to install a product or an addOn, the process is done by using those files.
    /// </summary>
    class XmlManager
    {
        /// <summary>
        /// Root of the per-label snapshot folders; CopyFile and
        /// CreateBasicProductSpecificationFiles write under SelectedVersions\&lt;version label&gt;.
        /// </summary>
        private static readonly string LocalSelectedVersionsFolder = Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller", "SelectedVersions");
        private const string ProductListFileName = "ProductList.sepl";
        private const string ProductVersionListFileName = "ProductVersionList.xml";

        private readonly IDownloadService _downloadManager;
        /// <summary>
        /// _product and _version are set only by DownloadProductSpecification; UpdateAddOnList,
        /// CopyFile and the add-on readers dereference them, so they need that call first.
        /// </summary>
        private IProduct _product;
        /// <summary>
        /// Captured once at construction; DownloadFile resolves every relative manifest path
        /// against it.
        /// </summary>
        private readonly Uri _serverUri;
        /// <summary>
        /// Set by DownloadBasicXmlFiles or UpdateLocalRepositoryPath; most methods dereference it,
        /// so one of those must have run first.
        /// </summary>
        private Uri _localRepositoryPathUri;
        private InstallerProductConfiguration _version;

        internal XmlManager(IDownloadService downloadManagerService)
        {
            this._downloadManager = downloadManagerService;
            this._serverUri = this._downloadManager.GetServerUri();

            // Properties start as empty manifests and lists, so callers can read them before any
            // download.
            this.InitializeProperties();
        }

        /// <summary>
        /// A repository at exactly this path is treated as Online by GetSourceMode, even for
        /// non-admin installs.
        /// </summary>
        internal string GetDefaultTempPath { get; } = Path.Combine(SpecialFolders.TempPathAllUsers.FullName, "ESMEI");
        internal ProductManifest ProductList { get; private set; }

        internal ProductVersionListManifest ProductVersionListManifest { get; private set; }

        internal ProductComponentList ProductComponentList { get; private set; }

        internal ICollection<ComponentInfo> AddOnComponentManifestList { get; private set; }

        internal ICollection<ComponentInfo> AddOnComponentReleaseNoteList { get; private set; }

        internal InstallationType InstallationType { get; private set; }

        private void InitializeProperties()
        {
            this.ProductList = new ProductManifest();
            this.ProductVersionListManifest = new ProductVersionListManifest();
            this.ProductComponentList = new ProductComponentList();
            this.AddOnComponentManifestList = new List<ComponentInfo>();
            this.AddOnComponentReleaseNoteList = new List<ComponentInfo>();
        }

        /// <summary>
        /// Resets every manifest property, then fills ProductList and, when the source is online,
        /// refreshes each product's ProductVersionList in the repository.
        /// </summary>
        internal void DownloadBasicXmlFiles(string localRepository, InstallationType installationType)
        {
            this._localRepositoryPathUri = new Uri(localRepository);
            // Set before the first GetSourceMode call, because that method returns Online for
            // every Admin install regardless of the path.
            this.InstallationType = installationType;
            this.InitializeProperties();

            // A local install whose repository still counts as Online, with the server unreachable
            // and no cached ProductList.sepl, has nothing to read; returning leaves ProductList as
            // the empty manifest instead of failing in deserialization.
            if (this.InstallationType == InstallationType.Local && this.GetSourceMode(this._localRepositoryPathUri.LocalPath) == SourceMode.Online &&
                !this._downloadManager.GetServerResponse() && 
                !File.Exists(Path.Combine(this._localRepositoryPathUri.LocalPath,
                    ProductListFileName)))
            {
                return;
            }
            switch (this.GetSourceMode(this._localRepositoryPathUri.LocalPath))
            {
                case SourceMode.Online:
                    // When the product list downloads, each product's version list is fetched too;
                    // those DownloadFile results are ignored, so a missing version list only shows
                    // up later in ReadProductVersionListXml.
                    if (this.DownloadFile(ProductListFileName))
                    {
                        this.ReadProductListXml();
                        foreach (var product in this.ProductList.ProductList)
                        {
                            this.DownloadFile(product.ProductVersionList.File);
                        }
                    }
                    else if (File.Exists(Path.Combine(this._localRepositoryPathUri.LocalPath, ProductListFileName)))
                    {
                        // The download failed but an earlier copy exists, so the cached list is
                        // read and no version lists are refreshed.
                        this.ReadProductListXml();
                    }
                    break;
                default:
                    // Local and Network repositories are read in place; nothing is downloaded.
                    this.ReadProductListXml();
                    break;
            }
        }

        /// <summary>
        /// A null version does nothing. The order matters: the snapshot files are built from the
        /// repository copies of ProductList.sepl and ProductVersionList.xml, and the component list
        /// must be read before CDS data and add-ons because reading it clears
        /// AddOnComponentManifestList, which UpdateAddOnList then refills.
        /// </summary>
        internal void DownloadProductSpecification(IProduct product, InstallerProductConfiguration version)
        {
            this._product = product;
            this._version = version;

            try
            {
                if (version != null)
                {
                    this.CreateBasicProductSpecificationFiles(product, this._version.ProductSpecification);

                    // Absolute repository path of the specification; it is both parsed and
                    // signature-checked from here.
                    string filePath = Path.Combine(this._localRepositoryPathUri.LocalPath, this._product.Id, this._version.ProductSpecification);

                    if (this.DownloadFile(Path.Combine(this._product.Id, this._version.ProductSpecification)))
                    {
                        // The snapshot copy happens only when DownloadFile reports success, which
                        // includes every non-online source.
                        this.CopyFile(filePath, Path.Combine(this._product.Id, this._version.ProductSpecification));
                    }

                    this.ReadProductComponentListXml(this._version.ProductSpecification);

                    this.UpdateCDSPackagesInformation();

                    this.UpdateAddOnList();

                    // Check Signature
                    this._version.IsSignatureValid = Signing.ValidateXmlSignatureOfXmlFile(filePath, this._version.PublicKey);
                    // The signature is checked last, after the manifests are parsed and the
                    // properties updated; a failure is logged and rethrown by the first catch.
                    if (!this._version.IsSignatureValid)
                    {
                        throw new SignatureException(Resources.ErrorSignatureOfProductSpecWrong);
                    }
                }
            }
            catch (SignatureException exception)
            {
                JaldeMex.Installer.Logging.UpdateLog.Error(exception.Message + System.Environment.NewLine + exception.StackTrace);
                throw;
            }
            catch (Exception exception)
            {
                // Any other failure, such as a missing or unreadable file, is only logged, so the
                // caller continues with whatever properties were set before the error.
                JaldeMex.Installer.Logging.UpdateLog.Error(exception.Message + System.Environment.NewLine + exception.StackTrace);
            }
        }

        private void UpdateCDSPackagesInformation()
        {
            // Support is flagged exactly when the component list carries CDS information;
            // otherwise the server and packages both become null.
            this._version.AreCDSPackagesSupported = this.ProductComponentList.CDSPackagesInformation != null;
            this._version.CDSStoreServer = ProductComponentList.CDSPackagesInformation?.CDSStoreServer;
            this._version.CodesysPackages = ProductComponentList.CDSPackagesInformation?.CodesysPackages;
        }

        /// <summary>
        /// Appends rather than replaces: AddOnComponentManifestList is cleared only in
        /// ReadProductComponentListXml, so calling this twice without that step duplicates entries.
        /// </summary>
        internal void UpdateAddOnList()
        {
            AddOnListManifest addOnListManifest = new AddOnListManifest();
            // Falls back to AddOnList.xml in the product folder when the version names no add-on
            // list.
            string addOnListPath = this._version.AddOnList ?? Path.Combine("AddOnList.xml");

            // If the list cannot be fetched, the empty manifest created above means no add-ons are
            // added.
            if (this.DownloadFile(Path.Combine(this._product.Id, addOnListPath)))
            {
                addOnListManifest = this.GetAddOnList(Path.Combine(this._product.Id, addOnListPath));
            }

            List<AddOnVersionList> addOnVersionListManifest = new List<AddOnVersionList>();

            if (addOnListManifest?.AddOnList != null && addOnListManifest.AddOnList.Count > 0)
            {
                foreach (var addOnItem in addOnListManifest.AddOnList)
                {
                    // Add-ons whose version list fails to download are skipped without notice.
                    if (this.DownloadFile(Path.Combine(this._product.Id, addOnItem.AddOnVersionList.File)))
                    {
                        addOnVersionListManifest.Add(this.GetAddOnVersionList(addOnItem));
                    }
                }

                foreach (var item in addOnVersionListManifest)
                {
                    if (item != null)
                    {
                        foreach (AddOnVersion version in item.VersionList)
                        {
                            // Each version's specification is downloaded and mapped; a failed
                            // download skips just that version.
                            if (this.DownloadFile(Path.Combine(this._product.Id, version.AddOnSpecificationFile.File)))
                            {
                                ComponentInfo componentManifest = this.GetAddOnComponentListManifest(version);
                                if (componentManifest != null)
                                {
                                    this.AddOnComponentManifestList.Add(componentManifest);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds trimmed copies for the selected label:
        /// SelectedVersions\&lt;label&gt;\ProductList.sepl holding only this product's Product
        /// element, and SelectedVersions\&lt;label&gt;\&lt;id&gt;\ProductVersionList.xml holding
        /// only the Version whose ProductSpecification file matches. For label "2.1" and product
        /// "P1" these are SelectedVersions\2.1\ProductList.sepl and
        /// SelectedVersions\2.1\P1\ProductVersionList.xml.
        /// </summary>
        private void CreateBasicProductSpecificationFiles(IProduct product, string productSpecificationFile)
        {
            // Don't create XML files when it is an admin-deploy installation
            if (this.InstallationType != InstallationType.Admin)
            {
                // Create directory for basic xml files for future use.
                string customFilePath = Path.Combine(LocalSelectedVersionsFolder, this._version.Label, product.Id, ProductVersionListFileName);
                string customFileProductList = Path.Combine(LocalSelectedVersionsFolder, this._version.Label, ProductListFileName);

                // When both snapshot files for this label already exist they are kept, so the
                // first run for a label decides their content.
                if (this.InstallationType == InstallationType.Admin || Directory.Exists(Path.Combine(LocalSelectedVersionsFolder, this._version.Label)))
                {
                    if (File.Exists(customFileProductList) && File.Exists(customFilePath))
                    {
                        return;
                    }
                }

                DirectoryInfo directory = Directory.CreateDirectory(Path.Combine(LocalSelectedVersionsFolder, this._version.Label));
                directory.Attributes = FileAttributes.Normal;

                // Searches the repository's product list for the Product element whose id
                // attribute equals the product id.
                var existedNode = GetChildXmlNodeGetResponse(
                    Path.Combine(this._localRepositoryPathUri.LocalPath, ProductListFileName), "Product",
                    "id", product.Id, "Attributes");

                CreateXmlFile(customFileProductList, existedNode, "ProductList");

                DirectoryInfo productVersionDirectory = Directory.CreateDirectory(Path.Combine(LocalSelectedVersionsFolder, this._version.Label, product.Id));
                productVersionDirectory.Attributes = FileAttributes.Normal;

                // With searchBy other than "Attributes" and tag "Version", matching is on the file
                // attribute of each Version's ProductSpecification child.
                existedNode = GetChildXmlNodeGetResponse(
                    Path.Combine(this._localRepositoryPathUri.LocalPath, product.Id,
                    ProductVersionListFileName), "Version", "file",
                    productSpecificationFile, "childNode");

                CreateXmlFile(customFilePath, existedNode, "ProductVersionList");
            }
        }

        /// <summary>
        /// Writes existedNode wrapped in a new root element named parentNode, indented and without
        /// an XML declaration; when no node was found, nothing is written and no file is created or
        /// changed.
        /// </summary>
        private static void CreateXmlFile(string productListPath, XmlNode existedNode, string parentNode)
        {
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings
            {
                Indent = true,
                OmitXmlDeclaration = true
            };
            if (existedNode == null)
            {
                return;
            }

            using (XmlWriter writer = XmlWriter.Create(productListPath, xmlWriterSettings))
            {
                writer?.WriteStartElement(parentNode);
                writer?.WriteAttributeString("xmlns", "xsi", null, "http://installer.example/industrybusiness/machinesolutions");
                existedNode.WriteTo(writer);
                writer?.WriteEndElement();
            }
        }

        /// <summary>
        /// Copies the add-on specification into the snapshot folder, deserializes it, maps its
        /// package description to a ComponentInfo with AutoMapper, then attaches the release note
        /// reference from the add-on version entry.
        /// </summary>
        private ComponentInfo GetAddOnComponentListManifest(AddOnVersion item)
        {
            string manifestFilePath = Path.Combine(this._localRepositoryPathUri.LocalPath, this._product.Id, item.AddOnSpecificationFile.File);
            this.CopyFile(manifestFilePath, Path.Combine(this._product.Id, item.AddOnSpecificationFile.File));

            ComponentInfo component = Mapper.Map<ValviliaPackage, ComponentInfo>(GenericSerializer<AddOnComponentListManifest>.ReadManifestFromFile(manifestFilePath, typeof(AddOnComponentListManifest)).ContainerComponent.ValviliaPackage);
            //copy the addOn Release note path from the AddOnlist manifest file to component.ListAddOnReleaseNote
            component.ListAddOnReleaseNote = item.AddOnReleaseNote;
            return component;
        }

        private AddOnVersionList GetAddOnVersionList(AddOn addOn)
        {
            string manifestFilePath = Path.Combine(this._localRepositoryPathUri.LocalPath, this._product.Id, addOn.AddOnVersionList.File);
            // The destination is already rooted, so Path.Combine inside CopyFile returns it
            // unchanged and the copy lands at exactly this path.
            this.CopyFile(manifestFilePath, Path.Combine(LocalSelectedVersionsFolder, this._version.Label, this._product.Id, addOn.AddOnVersionList.File));
            return GenericSerializer<AddOnVersionList>.ReadManifestFromFile(manifestFilePath, typeof(AddOnVersionList));
        }

        /// <summary>
        /// Reads the add-on list from the repository after snapshotting it; the same relative path
        /// places the snapshot under the label folder.
        /// </summary>
        private AddOnListManifest GetAddOnList(string relativePathAddOnList)
        {
            string manifestFilePath = Path.Combine(this._localRepositoryPathUri.LocalPath, relativePathAddOnList);
            this.CopyFile(manifestFilePath, Path.Combine(LocalSelectedVersionsFolder, this._version.Label, relativePathAddOnList));
            return GenericSerializer<AddOnListManifest>.ReadManifestFromFile(manifestFilePath, typeof(AddOnListManifest));
        }

        /// <summary>
        /// Copies a repository file to SelectedVersions\&lt;label&gt;\&lt;destinationPath&gt;.
        /// Admin installs and destinations that resolve outside the SelectedVersions folder are
        /// skipped, an absent source is ignored, and an existing copy is never overwritten.
        /// </summary>
        private void CopyFile(string sourcePath, string destinationPath)
        {
            string path = Path.Combine(LocalSelectedVersionsFolder, this._version.Label, destinationPath);

            if (this.InstallationType == InstallationType.Admin || !IsWithinFolder(LocalSelectedVersionsFolder, path))
            {
                return;
            }

            if (File.Exists(sourcePath) && !File.Exists(path) && this.InstallationType != InstallationType.Admin)
            {
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path) ?? throw new InvalidOperationException());
                }

                File.Copy(sourcePath, path, true);

                // Resets the copy's attributes to Normal, so it carries no read-only or hidden
                // flag.
                File.SetAttributes(path, FileAttributes.Normal);
            }
        }

        private void ReadProductComponentListXml(string productSpecificationFile)
        {
            string filePath = Path.Combine(this._localRepositoryPathUri.LocalPath, this._product.Id, productSpecificationFile);
            this.ProductComponentList = null;
            this.ProductComponentList = GenericSerializer<ProductComponentList>.ReadManifestFromFile(filePath, typeof(ProductComponentList));
            this.AddOnComponentManifestList = new List<ComponentInfo>();
            this.AddPrerequisites();
        }

        /// <summary>
        /// Prerequisites becomes the component names of the last set with a non-null Visibility.
        /// With sets A (visible), B (null) and C (visible) it is C's list; with no such set it
        /// keeps the deserialized value.
        /// </summary>
        private void AddPrerequisites()
        {
            if (this.ProductComponentList?.Sets == null)
            {
                return;
            }
            foreach (var set in this.ProductComponentList.Sets)
            {
                if (set.Visibility != null)
                {
                    this.ProductComponentList.Prerequisites = set.ComponentNameList;
                }
            }
        }

        private void ReadProductListXml()
        {
            string filePath = Path.Combine(this._localRepositoryPathUri.LocalPath, ProductListFileName);
            this.ProductList = GenericSerializer<ProductManifest>.ReadManifestFromFile(filePath, typeof(ProductManifest));
        }

        /// <summary>
        /// Returns false when the serializer yields no manifest for &lt;repository&gt;\&lt;product
        /// id&gt;\ProductVersionList.xml; ProductVersionListManifest is replaced either way.
        /// </summary>
        internal bool ReadProductVersionListXml(string productId)
        {
            string filePath = Path.Combine(this._localRepositoryPathUri.LocalPath, productId, ProductVersionListFileName);
            this.ProductVersionListManifest = GenericSerializer<ProductVersionListManifest>.ReadManifestFromFile(filePath, typeof(ProductVersionListManifest));
            return this.ProductVersionListManifest != null;
        }

        /// <summary>
        /// Empty list when no product list was read or it has no entries.
        /// </summary>
        internal IReadOnlyCollection<string> GetProductIdList => this.ProductList?.ProductList?.Select(product => product.Id).ToList() ?? new List<string>();

        /// <summary>
        /// The root gets exactly one trailing separator, so C:\Repo accepts C:\Repo\a.xml but not
        /// C:\RepoOld\a.xml. Full paths collapse "..", so "..\x" relative to the repository fails.
        /// The comparison ignores case.
        /// </summary>
        private static bool IsWithinFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns whether the file at relativePath can be used from the repository. Targets
        /// outside the repository give false. Non-online sources give true without checking that
        /// the file exists. Online sources need both the server and the specific file to respond,
        /// and then report the download's IsFileReadyToUse.
        /// </summary>
        private bool DownloadFile(string relativePath)
        {
            string destinationPath = Path.Combine(this._localRepositoryPathUri.LocalPath, relativePath);
            if (!IsWithinFolder(this._localRepositoryPathUri.LocalPath, destinationPath))
            {
                return false;
            }

            SourceMode sourceMode = this.GetSourceMode(this._localRepositoryPathUri.LocalPath);
            if (sourceMode != SourceMode.Online)
            {
                return true;
            }

            Uri fileServerUri = new Uri(this._serverUri, relativePath);

            if (sourceMode == SourceMode.Online)
            {
                if (!this._downloadManager.GetServerResponse() || !this._downloadManager.GetServerResponse(fileServerUri))
                {
                    return false;
                }
            }

            Uri fileDestinationUri = new Uri(destinationPath);
            return this._downloadManager.StartDownload(fileServerUri, fileDestinationUri).IsFileReadyToUse;
        }

        /// <summary>
        /// Loads the whole XML file and returns the first element named tagName that matches, or
        /// null. With searchBy "Attributes" the element's own attribute is compared. Otherwise a
        /// "Version" tag compares the attribute on its ProductSpecification child, and any other
        /// tag compares the one on its ProductVersionList child; a missing child never matches.
        /// </summary>
        internal static XmlNode GetChildXmlNodeGetResponse(string xmlPath, string tagName, string attribute, string value, string searchBy)
        {
            XmlNode xmlNodeGetResponse = null;
            using (var xmlReader = XmlReader.Create(xmlPath))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(xmlReader);
                XmlNodeList xmlNodeList = xmlDoc.GetElementsByTagName(tagName);

                if (xmlNodeList.Count > 0)
                {
                    foreach (XmlElement parentNode in xmlNodeList)
                    {
                        if (searchBy == "Attributes")
                        {
                            if (parentNode.Attributes[attribute].Value != value)
                            {
                                continue;
                            }
                            xmlNodeGetResponse = parentNode;

                            break;
                        }

                        if (tagName == "Version")
                        {
                            if (parentNode["ProductSpecification"]?.Attributes[attribute].Value != value)
                            {
                                continue;
                            }
                            xmlNodeGetResponse = parentNode;

                            break;
                        }

                        if (parentNode["ProductVersionList"]?.Attributes[attribute].Value != value)
                        {
                            continue;
                        }
                        xmlNodeGetResponse = parentNode;

                        break;

                    }
                }
            }

            return xmlNodeGetResponse;
        }

        /// <summary>
        /// Only the path changes; loaded manifests are kept, and later reads, downloads and
        /// GetSourceMode calls use the new location.
        /// </summary>
        internal void UpdateLocalRepositoryPath(string newLocalRepositoryPath)
        {
            this._localRepositoryPathUri = new Uri(newLocalRepositoryPath);
        }

        /// <summary>
        /// Admin installs and the default temp folder count as Online. A path whose full form
        /// equals one of the entries from Utility.GetDrives counts as Local. Everything else is
        /// Network.
        /// </summary>
        internal SourceMode GetSourceMode(string localRepositoryPath)
        {
            if (this.InstallationType == InstallationType.Admin)
            {
                return SourceMode.Online;
            }

            // Check if the installation is from temp folder (ESE)
            if (String.Equals(Path.GetFullPath(localRepositoryPath),
                Path.GetFullPath(this.GetDefaultTempPath), StringComparison.CurrentCultureIgnoreCase))
            {
                return SourceMode.Online;
            }

            // Check if path exists on a local hard drive (Silent or Admin-Deploy Mode)
            if (Utility.GetDrives().Count(drivePath => Path.GetFullPath(drivePath) == Path.GetFullPath(localRepositoryPath)) != 0)
            {
                return SourceMode.Local;
            }

            // Otherwise, is a network installation (Admin-Deploy Mode)
            return SourceMode.Network;
        }
    }
}
