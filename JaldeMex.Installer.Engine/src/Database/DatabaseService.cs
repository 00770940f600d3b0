using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using AutoMapper;
using Ionic.Zip;
using JaldeMex.Installer.Data;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Manifest.CDSPackage;
using JaldeMex.Installer.Manifest.ProductList;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using JaldeMex.Installer.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace JaldeMex.Installer.Engine.Database
{
    /// <summary>
    /// The installer's store: products with their components and product specification files,
    /// add-ons and the components their containers hold, installed basic items, pending actions,
    /// CDS packages, container installation states and local offer codes. The store is one JSON
    /// file, read and written whole on every call, so each reader gets its own copies and every
    /// change is on disk at once. Manifests are kept as their XML text.
    /// </summary>
    public class DatabaseService : IBaseService
    {
        #region Class variables

        private const string DefaultDatabaseName = "InstallerDatabase.json";

        private readonly object _sync = new object();

        private readonly JsonSerializer _serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new StoreContractResolver(),
            Converters = { new ManifestXmlConverter() },
            Formatting = Newtonsoft.Json.Formatting.Indented
        });

        private string _databaseFile;

        #endregion

        /// <summary>
        /// Sets up the mapping from a package manifest to the component it describes, which the product handler
        /// and the catalogue reader use.
        /// </summary>
        static DatabaseService()
        {
            Mapper.Initialize(cfg => cfg.CreateMap<ValviliaPackage, ComponentInfo>()
                .ForMember(d => d.Version, o => o.MapFrom(s => s.XmlVersion))
                .ForMember(d => d.Build, o => o.MapFrom(s => s.XmlBuild))
                .ForMember(d => d.ValviliaFile, o => o.MapFrom(s => s.ValviliaFile != null ? s.ValviliaFile.File : null))
                .ForMember(d => d.Label, o => o.MapFrom(s => s.ValviliaFile != null ? Path.GetFileNameWithoutExtension(s.ValviliaFile.File) : null))
                .ForMember(d => d.Manifest, o => o.MapFrom(s => ManifestText(s))));
        }

        /// <summary>
        /// The package's manifest as XML text, which the item handlers read (firmware takes its name, version and category from it).
        /// </summary>
        private static string ManifestText(ValviliaPackage package)
        {
            ValviliaPackage.WriteManifestToString(out var manifest, package);
            return manifest;
        }

        /// <summary>
        /// Opens the installer's database in the web installer's data folder; nothing is written
        /// until the first change.
        /// </summary>
        public DatabaseService()
        {
            _databaseFile = Path.Combine(WebInstallerFolder, DefaultDatabaseName);
        }

        /// <summary>
        /// Gets the label under which add-ons are stored in place of a product label.
        /// </summary>
        public string AddOnDatabaseText
        {
            get { return "AddOn"; }
        }

        private static string WebInstallerFolder
        {
            get { return Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller"); }
        }

        /// <summary>
        /// Uses the database file databaseName in directoryPath, creating it empty when missing.
        /// </summary>
        public void CreateDatabase(string directoryPath, string databaseName)
        {
            lock (_sync)
            {
                _databaseFile = Path.Combine(directoryPath, databaseName);
                if (!File.Exists(_databaseFile))
                {
                    Save(new Store());
                }
            }
        }

        #region Products

        /// <summary>
        /// Adds the product, with the product list it was read from. Name and languages that the
        /// configuration does not carry are taken from that product list.
        /// </summary>
        public void AddProductInfoToDb(IInstallerProductConfiguration productConfiguration, string installationConfiguration)
        {
            var product = JObject.FromObject(productConfiguration, _serializer);
            product.Remove("Components");
            product["InstallerConfigurations"] = installationConfiguration;

            var manifestProduct = ReadProductList(installationConfiguration)?.ProductList.FirstOrDefault(x => x.Id == productConfiguration.Id);
            if (manifestProduct != null)
            {
                if (string.IsNullOrEmpty(productConfiguration.Name))
                {
                    product["Name"] = manifestProduct.Name["en"];
                }

                product["AvailableLanguages"] = new JObject(manifestProduct.SupportedLanguages.Languages
                    .Select(language => new JProperty(language.Tag, language.InstallerParameter)));
            }

            Change(store =>
            {
                store.Products.RemoveAll(x => x.Label == productConfiguration.Label);
                store.Products.Add(new ProductRecord { Label = productConfiguration.Label, Product = product });
            });
        }

        /// <summary>
        /// Gets every stored product with its components.
        /// </summary>
        public List<InstallerProductConfiguration> GetAvailableProducts()
        {
            return Read(store => store.Products.Select(record =>
            {
                var product = (JObject)record.Product.DeepClone();
                product["Components"] = JArray.FromObject(record.Components, _serializer);
                return product.ToObject<InstallerProductConfiguration>(_serializer);
            }).ToList());
        }

        /// <summary>
        /// Drops stored product records that hold no product to use: no label or no product data.
        /// </summary>
        public void VerifyExistedProductDataValidOrNot()
        {
            Change(store => store.Products.RemoveAll(x => string.IsNullOrEmpty(x.Label) || x.Product == null));
        }

        /// <summary>
        /// Deletes the product with its components and product specification files.
        /// </summary>
        public void DeleteProduct(string productLabel)
        {
            Change(store => store.Products.RemoveAll(x => x.Label == productLabel));
        }

        /// <summary>
        /// Adds the component to the product, or to the add-ons when productLabel is
        /// <see cref="AddOnDatabaseText"/>. A component stored before under the same label is replaced.
        /// </summary>
        public void AddProductComponent(string productLabel, ComponentInfo component)
        {
            Change(store =>
            {
                var components = productLabel == AddOnDatabaseText ? store.AddOns : GetProduct(store, productLabel).Components;
                components.RemoveAll(x => x.Label == component.Label);
                components.Add(component);
            });
        }

        /// <summary>
        /// Updates the product installation status, and its location when one is given.
        /// </summary>
        public void UpdateProductStatus(InstallerProductConfiguration product, bool isProductInstalled, string installedLocation = null)
        {
            Change(store =>
            {
                var record = GetProduct(store, product.Label);
                record.Product["IsInstalled"] = isProductInstalled;
                if (installedLocation != null)
                {
                    record.Product["InstallationPath"] = installedLocation;
                }
            });
        }

        /// <summary>
        /// Sets the installed languages of the product.
        /// </summary>
        public void UpdateProductLanguages(string productLabel, string languages)
        {
            Change(store => GetProduct(store, productLabel).Product["InstalledLanguages"] = languages);
        }

        /// <summary>
        /// Stores the product specification files that were laid down for the product in the
        /// selected-versions folder of the web installer, as one zip archive. Nothing is stored when
        /// that folder is missing.
        /// </summary>
        public void InsertProductSpecificationFiles(string productLabel, string localRepositoryPath)
        {
            var folder = Path.Combine(WebInstallerFolder, "SelectedVersions", productLabel);
            byte[] data = null;
            if (Directory.Exists(folder))
            {
                using (var zip = new ZipFile())
                using (var stream = new MemoryStream())
                {
                    zip.AddDirectory(folder);
                    zip.Save(stream);
                    data = stream.ToArray();
                }
            }

            Change(store => GetProduct(store, productLabel).SpecificationFiles = data);
        }

        /// <summary>
        /// Gets the zip archive of the product specification files, or null when none is stored.
        /// </summary>
        public byte[] GetProductSpecificationFilesData(string existedProductKey)
        {
            return Read(store => store.Products.FirstOrDefault(x => x.Label == existedProductKey)?.SpecificationFiles);
        }

        #endregion

        #region Add-ons and containers

        /// <summary>
        /// Gets the add-ons with the components their containers hold. Add-ons are stored for
        /// every product; the product is not used to filter them.
        /// </summary>
        public IReadOnlyCollection<ComponentInfo> GetAddOns(InstallerProductConfiguration productInfo)
        {
            return Read(store =>
            {
                var addOns = store.AddOns.Concat(store.ChildContainerComponents.Select(x => x.Component)).ToList();
                addOns.ForEach(x => x.IsAddOn = true);
                return addOns;
            });
        }

        /// <summary>
        /// Gets the add-ons that hold child container components.
        /// </summary>
        public IReadOnlyCollection<ComponentInfo> GetParentAddOns(InstallerProductConfiguration productInfo)
        {
            return Read(store =>
            {
                store.AddOns.ForEach(x => x.IsAddOn = true);
                return store.AddOns.Where(x => store.ChildContainerComponents.Any(c => c.ContainerLabel == x.Label)).ToList();
            });
        }

        /// <summary>
        /// Adds a component held by the container component.
        /// </summary>
        public void AddChildContainerComponent(ComponentInfo containerManifests, string componentLabel)
        {
            Change(store =>
            {
                store.ChildContainerComponents.RemoveAll(x => x.ContainerLabel == componentLabel && x.Component.Label == containerManifests.Label);
                store.ChildContainerComponents.Add(new ChildContainerComponent { ContainerLabel = componentLabel, Component = containerManifests });
            });
        }

        /// <summary>
        /// Gets the components held by the container component.
        /// </summary>
        public IReadOnlyCollection<ComponentInfo> GetChildContainerComponents(string containerComponentLabel)
        {
            return Read(store => store.ChildContainerComponents.Where(x => x.ContainerLabel == containerComponentLabel)
                .Select(x => x.Component).ToList());
        }

        /// <summary>
        /// Deletes the add-on and the components its container holds. Returns the labels of the
        /// add-on and of the held components that no other add-on holds, or null when no such
        /// add-on is stored.
        /// </summary>
        public IEnumerable<string> DeleteAddOn(string parentAddOnLabel)
        {
            List<string> deleted = null;
            Change(store =>
            {
                if (store.AddOns.RemoveAll(x => x.Label == parentAddOnLabel) == 0)
                {
                    return;
                }

                var children = store.ChildContainerComponents.Where(x => x.ContainerLabel == parentAddOnLabel).ToList();
                store.ChildContainerComponents.RemoveAll(children.Contains);
                deleted = new List<string> { parentAddOnLabel };
                deleted.AddRange(children.Select(x => x.Component.Label)
                    .Where(label => store.ChildContainerComponents.All(x => x.Component.Label != label)));
                store.InstalledContainers.Remove(parentAddOnLabel);
            });
            return deleted;
        }

        /// <summary>
        /// Records whether the container is installed.
        /// </summary>
        public void UpdateContainerValviliaInstallationStatus(string containerLabel, bool isInstalled)
        {
            Change(store =>
            {
                store.InstalledContainers.Remove(containerLabel);
                if (isInstalled)
                {
                    store.InstalledContainers.Add(containerLabel);
                }
            });
        }

        /// <summary>
        /// Determines whether the container is installed.
        /// </summary>
        public bool IsContainerValviliaInstalled(string containerLabel)
        {
            return Read(store => store.InstalledContainers.Contains(containerLabel));
        }

        #endregion

        #region Installed basic items

        /// <summary>
        /// Records that the component (or CDS package) installed the item for the product. One
        /// record is kept per item, listing every source and target.
        /// </summary>
        public void AddInstalledBasicItem(string uniqueDatabaseKey, string componentLabel, string productLabel, string sourceItem)
        {
            Change(store =>
            {
                var item = store.InstalledBasicItems.FirstOrDefault(x => x.UniqueId == uniqueDatabaseKey);
                if (item == null)
                {
                    item = new InstalledComponent { UniqueId = uniqueDatabaseKey };
                    store.InstalledBasicItems.Add(item);
                }

                item.SourceItem = sourceItem ?? item.SourceItem;
                if (!item.SourceComponents.Contains(componentLabel))
                {
                    item.SourceComponents.Add(componentLabel);
                }

                if (!item.TargetProducts.Contains(productLabel))
                {
                    item.TargetProducts.Add(productLabel);
                }
            });
        }

        /// <summary>
        /// Gets the installed items of which the component is a source.
        /// </summary>
        public IReadOnlyCollection<InstalledComponent> GetInstalledBasicComponentItems(string componentLabel)
        {
            return Read(store => store.InstalledBasicItems.Where(x => x.SourceComponents.Contains(componentLabel)).ToList());
        }

        /// <summary>
        /// Removes the component from the sources of the item; the item goes with its last source.
        /// </summary>
        public void RemoveBasicComponentItemSource(string uniqueId, string componentLabel)
        {
            Change(store =>
            {
                store.InstalledBasicItems.Where(x => x.UniqueId == uniqueId).ToList().ForEach(x => x.SourceComponents.Remove(componentLabel));
                store.InstalledBasicItems.RemoveAll(x => x.SourceComponents.Count == 0);
            });
        }

        /// <summary>
        /// Removes the product from the targets of the item; the item goes with its last target.
        /// </summary>
        public void RemoveBasicComponentItemTarget(string uniqueId, string productLabel)
        {
            Change(store =>
            {
                store.InstalledBasicItems.Where(x => x.UniqueId == uniqueId).ToList().ForEach(x => x.TargetProducts.Remove(productLabel));
                store.InstalledBasicItems.RemoveAll(x => x.TargetProducts.Count == 0);
            });
        }

        /// <summary>
        /// Moves the installed items of the old product to the new product.
        /// </summary>
        public void UpdateBasicInstalledItems(string oldProductLabel, string newProductLabel)
        {
            Change(store =>
            {
                foreach (var item in store.InstalledBasicItems.Where(x => x.TargetProducts.Remove(oldProductLabel)))
                {
                    if (!item.TargetProducts.Contains(newProductLabel))
                    {
                        item.TargetProducts.Add(newProductLabel);
                    }
                }
            });
        }

        /// <summary>
        /// Determines whether the component installed items for the product.
        /// </summary>
        public bool IsBaseComponentInstalled(string componentLabel, string productLabel)
        {
            return Read(store => store.InstalledBasicItems.Any(x => x.SourceComponents.Contains(componentLabel) && x.TargetProducts.Contains(productLabel)));
        }

        #endregion

        #region Pending actions

        /// <summary>
        /// Adds the pending action of the component, replacing the same action stored before.
        /// </summary>
        public void AddPendingAction(string productLabel, IComponentInfo component, string localRepository, InstallerAction pendingAction)
        {
            Change(store =>
            {
                store.PendingActions.RemoveAll(x => x.ProductLabel == productLabel && x.ValviliaLabel == component.Label && IsAction(x, pendingAction));
                store.PendingActions.Add(new ComponentPendingAction
                {
                    ProductLabel = productLabel,
                    ProductName = store.Products.FirstOrDefault(x => x.Label == productLabel)?.Product.Value<string>("Name"),
                    ValviliaLabel = component.Label,
                    ValviliaName = component.Name,
                    SourcePath = localRepository,
                    Action = pendingAction.ToString()
                });
            });
        }

        /// <summary>
        /// Gets the pending actions.
        /// </summary>
        public IReadOnlyCollection<ComponentPendingAction> GetPendingActions()
        {
            return Read(store => store.PendingActions);
        }

        /// <summary>
        /// Deletes the pending action of the component.
        /// </summary>
        public void DeletePendingAction(string componentLabel, InstallerAction installerAction)
        {
            Change(store => store.PendingActions.RemoveAll(x => x.ValviliaLabel == componentLabel && IsAction(x, installerAction)));
        }

        /// <summary>
        /// Clears the pending actions.
        /// </summary>
        public void ClearPendingActions()
        {
            Change(store => store.PendingActions.Clear());
        }

        private static bool IsAction(ComponentPendingAction pendingAction, InstallerAction installerAction)
        {
            return (InstallerAction)Enum.Parse(typeof(InstallerAction), pendingAction.Action) == installerAction;
        }

        #endregion

        #region CDS packages

        /// <summary>
        /// Adds the imported CDS package to the product.
        /// </summary>
        public void AddCDSPackage(CDSPackageManifest cdsPackageManifest, string productLabel)
        {
            Change(store =>
            {
                store.CDSPackages.RemoveAll(x => x.ProductLabel == productLabel && x.Package.PackageLabel == cdsPackageManifest.PackageLabel);
                store.CDSPackages.Add(new CDSPackageRecord { ProductLabel = productLabel, Package = cdsPackageManifest });
            });
        }

        /// <summary>
        /// Removes the CDS package from the product.
        /// </summary>
        public void RemoveCDSPackage(string cdsPackageLabel, string productLabel)
        {
            Change(store => store.CDSPackages.RemoveAll(x => x.ProductLabel == productLabel && x.Package.PackageLabel == cdsPackageLabel));
        }

        /// <summary>
        /// Gets the CDS package imported for the product, or null.
        /// </summary>
        public CDSPackageManifest GetCDSPackage(string cdsPackageLabel, string productLabel)
        {
            return GetAllCDSPackagesForProduct(productLabel).FirstOrDefault(x => x.PackageLabel == cdsPackageLabel);
        }

        /// <summary>
        /// Gets the CDS packages imported for the product.
        /// </summary>
        public List<CDSPackageManifest> GetAllCDSPackagesForProduct(string productLabel)
        {
            return Read(store => store.CDSPackages.Where(x => x.ProductLabel == productLabel).Select(x => x.Package).ToList());
        }

        /// <summary>
        /// Determines whether the CDS package is imported for the product.
        /// </summary>
        public bool IsCDSPackageForProductImported(string cdsPackageLabel, string productLabel)
        {
            return GetCDSPackage(cdsPackageLabel, productLabel) != null;
        }

        /// <summary>
        /// Determines whether items of the CDS package are installed for the product.
        /// </summary>
        public bool IsCDSPackageForProductInstalled(string cdsPackageLabel, string productLabel)
        {
            return IsBaseComponentInstalled(cdsPackageLabel, productLabel);
        }

        #endregion

        #region Local offer codes

        /// <summary>
        /// Adds the local offer code.
        /// </summary>
        public void AddLocalOfferCode(string localOfferCode)
        {
            Change(store =>
            {
                if (!store.LocalOfferCodes.Contains(localOfferCode))
                {
                    store.LocalOfferCodes.Add(localOfferCode);
                }
            });
        }

        /// <summary>
        /// Gets the local offer codes.
        /// </summary>
        public IEnumerable<string> GetLocalOfferCodes()
        {
            return Read(store => store.LocalOfferCodes);
        }

        #endregion

        #region Store

        private static ProductRecord GetProduct(Store store, string productLabel)
        {
            var record = store.Products.FirstOrDefault(x => x.Label == productLabel);
            if (record == null)
            {
                throw new DatabaseServiceException("Product not found in the database: " + productLabel);
            }

            return record;
        }

        private static ProductManifest ReadProductList(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return null;
            }

            using (var reader = new StringReader(content))
            {
                return (ProductManifest)new XmlSerializer(typeof(ProductManifest)).Deserialize(reader);
            }
        }

        private T Read<T>(Func<Store, T> read)
        {
            lock (_sync)
            {
                return read(Load());
            }
        }

        private void Change(Action<Store> change)
        {
            lock (_sync)
            {
                var store = Load();
                change(store);
                Save(store);
            }
        }

        private Store Load()
        {
            if (!File.Exists(_databaseFile))
            {
                return new Store();
            }

            using (var reader = new JsonTextReader(File.OpenText(_databaseFile)))
            {
                return _serializer.Deserialize<Store>(reader) ?? new Store();
            }
        }

        private void Save(Store store)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_databaseFile)));
            var temporaryFile = _databaseFile + ".tmp";
            using (var writer = File.CreateText(temporaryFile))
            {
                _serializer.Serialize(writer, store);
            }

            if (File.Exists(_databaseFile))
            {
                File.Delete(_databaseFile);
            }

            File.Move(temporaryFile, _databaseFile);
        }

        private class Store
        {
            public List<ProductRecord> Products { get; set; } = new List<ProductRecord>();
            public List<ComponentInfo> AddOns { get; set; } = new List<ComponentInfo>();
            public List<ChildContainerComponent> ChildContainerComponents { get; set; } = new List<ChildContainerComponent>();
            public List<string> InstalledContainers { get; set; } = new List<string>();
            public List<InstalledComponent> InstalledBasicItems { get; set; } = new List<InstalledComponent>();
            public List<ComponentPendingAction> PendingActions { get; set; } = new List<ComponentPendingAction>();
            public List<CDSPackageRecord> CDSPackages { get; set; } = new List<CDSPackageRecord>();
            public List<string> LocalOfferCodes { get; set; } = new List<string>();
        }

        private class ProductRecord
        {
            public string Label { get; set; }
            public JObject Product { get; set; }
            public List<ComponentInfo> Components { get; set; } = new List<ComponentInfo>();
            public byte[] SpecificationFiles { get; set; }
        }

        private class ChildContainerComponent
        {
            public string ContainerLabel { get; set; }
            public ComponentInfo Component { get; set; }
        }

        private class CDSPackageRecord
        {
            public string ProductLabel { get; set; }
            public CDSPackageManifest Package { get; set; }
        }

        /// <summary>
        /// Stores the properties that have a setter, public or not (a product's component list is
        /// set only inside its own assembly), and leaves out XML nodes and computed properties.
        /// </summary>
        private class StoreContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                var propertyInfo = member as PropertyInfo;
                if (propertyInfo != null)
                {
                    property.Writable = propertyInfo.GetSetMethod(true) != null;
                    property.Ignored = !property.Writable || typeof(XmlNode).IsAssignableFrom(propertyInfo.PropertyType);
                }

                return property;
            }
        }

        /// <summary>
        /// Keeps component and CDS package manifests, and the class paths and translations of a component, as their
        /// XML text.
        /// </summary>
        private class ManifestXmlConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(ValviliaPackage) || objectType == typeof(Package) || objectType == typeof(ClassPathes) ||
                       objectType == typeof(Translations);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                string xml;
                if (value is Package)
                {
                    Package.WriteManifestToString(out xml, (Package)value);
                }
                else
                {
                    using (var stringWriter = new StringWriter())
                    {
                        new XmlSerializer(value.GetType()).Serialize(stringWriter, value);
                        xml = stringWriter.ToString();
                    }
                }

                writer.WriteValue(xml);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var xml = (string)reader.Value;
                if (xml == null)
                {
                    return null;
                }

                if (objectType == typeof(Package))
                {
                    return Package.ReadManifestFromString(xml);
                }

                using (var stringReader = new StringReader(xml))
                {
                    return new XmlSerializer(objectType).Deserialize(stringReader);
                }
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// The store holds no open file or connection between calls, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
