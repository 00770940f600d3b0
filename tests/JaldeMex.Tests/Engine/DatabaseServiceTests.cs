using System;
using System.IO;
using System.Linq;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Manifest.CDSPackage;
using JaldeMex.Installer.Utilities;
using Xunit;

namespace JaldeMex.Tests.Engine
{
    public class DatabaseServiceTests : IDisposable
    {
        private const string Product = "P1-2.1.0-105";

        private const string ProductList =
            "<ProductList><Product id=\"P1\"><Name lang=\"en\">Sample Suite</Name><Description lang=\"en\">Sample</Description>" +
            "<ProductVersionList file=\"P1/ProductVersionList.xml\" /><SupportedLanguages><Language Tag=\"en\" InstallerParameter=\"LANGUAGE_EN=1\" />" +
            "</SupportedLanguages></Product></ProductList>";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "DatabaseServiceTests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        // A second service on the same file stands for the installer started again.
        private DatabaseService Open()
        {
            var databaseService = new DatabaseService();
            databaseService.CreateDatabase(_folder, "Installer.json");
            return databaseService;
        }

        private DatabaseService OpenWithProduct()
        {
            var databaseService = Open();
            databaseService.AddProductInfoToDb(new InstallerProductConfiguration { Label = Product, Id = "P1", Version = "2.1.0", Build = "105" }, ProductList);
            return databaseService;
        }

        [Fact]
        public void ProductWithItsComponentsAndStatusSurvivesAReopen()
        {
            var databaseService = OpenWithProduct();
            databaseService.AddProductComponent(Product, new ComponentInfo { Label = "C1", Name = "Runtime" });
            databaseService.UpdateProductStatus(databaseService.GetAvailableProducts().Single(), true, "/repository");

            var product = Open().GetAvailableProducts().Single();

            Assert.Equal("Sample Suite", product.Name);
            Assert.True(product.IsInstalled);
            Assert.Equal("/repository", product.InstallationPath);
            Assert.Equal("Runtime", product.Components.Single(x => x.Label == "C1").Name);

            Open().DeleteProduct(Product);
            Assert.Empty(Open().GetAvailableProducts());
        }

        [Fact]
        public void UpdatingAProductThatIsNotStoredFails()
        {
            Assert.Throws<DatabaseServiceException>(() => Open().UpdateProductLanguages(Product, "en"));
        }

        [Fact]
        public void PendingActionsSurviveAReopenUntilDeleted()
        {
            var databaseService = OpenWithProduct();
            databaseService.AddPendingAction(Product, new ComponentInfo { Label = "C1", Name = "Runtime" }, "/repository", InstallerAction.Install);
            databaseService.AddPendingAction(Product, new ComponentInfo { Label = "C2", Name = "Library" }, "/repository", InstallerAction.UnInstall);

            var pending = Open().GetPendingActions();
            Assert.Equal(new[] { "C1", "C2" }, pending.Select(x => x.ValviliaLabel));
            Assert.Equal("Sample Suite", pending.First().ProductName);

            Open().DeletePendingAction("C1", InstallerAction.Install);
            Assert.Equal("C2", Open().GetPendingActions().Single().ValviliaLabel);

            Open().ClearPendingActions();
            Assert.Empty(Open().GetPendingActions());
        }

        [Fact]
        public void InstalledItemStaysUntilItsLastSourceAndTargetAreRemoved()
        {
            var databaseService = Open();
            databaseService.AddInstalledBasicItem("item@2.1", "C1", Product, null);
            databaseService.AddInstalledBasicItem("item@2.1", "C2", Product, null);

            Open().RemoveBasicComponentItemSource("item@2.1", "C1");
            Assert.False(Open().IsBaseComponentInstalled("C1", Product));
            Assert.True(Open().IsBaseComponentInstalled("C2", Product));

            // An updated product takes over the items of the old one.
            Open().UpdateBasicInstalledItems(Product, "P1-2.2.0-1");
            Assert.True(Open().IsBaseComponentInstalled("C2", "P1-2.2.0-1"));

            Open().RemoveBasicComponentItemTarget("item@2.1", "P1-2.2.0-1");
            Assert.Empty(Open().GetInstalledBasicComponentItems("C2"));
        }

        [Fact]
        public void DeletingAnAddOnDeletesTheComponentsItsContainerHolds()
        {
            var databaseService = Open();
            databaseService.AddProductComponent(databaseService.AddOnDatabaseText, new ComponentInfo { Label = "A1", Name = "AddOn" });
            databaseService.AddChildContainerComponent(new ComponentInfo { Label = "X1", Name = "Held" }, "A1");

            Assert.True(Open().GetParentAddOns(null).Single(x => x.Label == "A1").IsAddOn);
            Assert.Equal(new[] { "A1", "X1" }, Open().GetAddOns(null).Select(x => x.Label));

            Assert.Equal(new[] { "A1", "X1" }, Open().DeleteAddOn("A1"));
            Assert.Empty(Open().GetAddOns(null));
            Assert.Null(Open().DeleteAddOn("A1"));
        }

        [Fact]
        public void ImportedCDSPackageIsKeptWithItsManifestPerProduct()
        {
            var package = new Package
            {
                Strings = new[] { new PackageString { Id = "Name", Neutral = "Sample Tools" } },
                General = new PackageGeneral { Id = "3f1c2b7e-5d4a-4c1b-9e0f-2a6b8c7d9e01", Version = "1.0.0.0", Name = "$Name" },
                TargetDirectoryDefinitions = new[] { new PackageTargetDirectoryDefinition { Id = 1, DefaultValue = "Samples" } },
                Components = new[] { new PackageComponent { Items = new PackageComponentItems
                {
                    Items = new PackageComponentItem[] { new PackageComponentItemsLibrary { Path = "Libraries/Sample.library" } },
                    ItemsElementName = new[] { ItemsChoiceType.Library }
                } } }
            };
            Open().AddCDSPackage(new CDSPackageManifest(package, 42, "SampleTools_1.0.0.0", null), Product);

            var stored = Open().GetCDSPackage("SampleTools_1.0.0.0", Product);
            Assert.Equal("Sample Tools", stored.Manifest.General.NameNeutral);
            Assert.Equal(42, stored.UncompressedSize);
            Assert.False(Open().IsCDSPackageForProductImported("SampleTools_1.0.0.0", "P2-1.0.0-1"));

            // Installed means items of the package were recorded for the product.
            Assert.False(Open().IsCDSPackageForProductInstalled("SampleTools_1.0.0.0", Product));
            Open().AddInstalledBasicItem("Sample.library@2.1", "SampleTools_1.0.0.0", Product, "Libraries/Sample.library");
            Assert.True(Open().IsCDSPackageForProductInstalled("SampleTools_1.0.0.0", Product));

            Open().RemoveCDSPackage("SampleTools_1.0.0.0", Product);
            Assert.Empty(Open().GetAllCDSPackagesForProduct(Product));
        }
    }
}
