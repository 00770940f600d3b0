using System.Linq;
using System.Xml.Schema;
using JaldeMex.Installer.Manifest.CDSPackage;
using Xunit;

namespace JaldeMex.Tests.Manifest
{
    public class CDSPackageManifestTests
    {
        [Fact]
        public void WrittenManifestValidatesAgainstTheSchemaAndReadsBack()
        {
            var package = new Package
            {
                Strings = new[] { new PackageString { Id = "Name", Neutral = "Sample Tools" } },
                General = new PackageGeneral { Id = "3f1c2b7e-5d4a-4c1b-9e0f-2a6b8c7d9e01", Version = "1.0.0.0", Name = "$Name" },
                TargetDirectoryDefinitions = new[] { new PackageTargetDirectoryDefinition { Id = 1, DefaultValue = "Samples" } },
                Components = new[] { new PackageComponent { Items = new PackageComponentItems
                {
                    Items = new PackageComponentItem[]
                    {
                        new PackageComponentItemsLibrary { Path = "Libraries/Sample.library" },
                        new PackageComponentItemsFile { Path = "Files/readme.txt", TargetFolder = "$1" },
                        new PackageComponentItemsFolder { Path = "Folder", TargetFolder = "$1/Folder" }
                    },
                    ItemsElementName = new[] { ItemsChoiceType.Library, ItemsChoiceType.File, ItemsChoiceType.Folder }
                } } }
            };

            Package.WriteManifestToString(out string text, package);
            Package read = Package.ReadManifestFromString(text);

            Assert.Equal("Sample Tools", read.General.NameNeutral);
            Assert.Equal(new[] { "Library", "File", "Folder" }, read.Components.Single().Items.InstallableItems.Select(i => i.TypeName));
            Assert.Equal("Samples/Folder", read.ResolveTargetDirectoryReference(((PackageComponentItemsFolder)read.Components[0].Items.Items[2]).TargetFolder));
            Assert.Equal("Costs in $", read.ResolveTargetDirectoryReference("Costs in $"));
        }

        [Fact]
        public void ManifestThatBreaksTheSchemaIsRefused()
        {
            var error = Assert.Throws<System.InvalidOperationException>(() => Package.ReadManifestFromString(
                "<Package><General><Id>x</Id><Version>1.0</Version><Name>n</Name></General><Components><Component><Items><Unknown /></Items></Component></Components></Package>"));
            Assert.IsType<XmlSchemaValidationException>(error.InnerException);
        }
    }
}
