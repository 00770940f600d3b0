using System.CodeDom.Compiler;
using System.IO;
using System.Xml;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using JaldeMex.RepositoryService.Client;
using Microsoft.CSharp;
using Valvilia.Common.RemotingTypes;
using Xunit;

namespace JaldeMex.Tests.Repository
{
    /// <summary>
    /// Each artefact kind goes through the client's BaseValviliaHandler, as the engine calls it,
    /// to the repository service running in its own process.
    /// </summary>
    [Collection("RepositoryService")]
    public class RepositoryServiceTests
    {
        private readonly RepositoryServiceFixture fixture;

        public RepositoryServiceTests(RepositoryServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        private string SampleLibraries => Path.Combine(fixture.RepoRoot, "stubs", "server", "source", "components", "SampleLibraries_1.0.0.0_100");

        /// <summary>
        /// Installs, checks, uninstalls and checks again; returns the install result.
        /// </summary>
        private RemotingResult RoundTrip(string unpackedPath, InstallationItem item, XmlDocument manifest = null)
        {
            using (var handler = new BaseValviliaHandler())
            {
                var installed = handler.InstallItem(unpackedPath, fixture.TargetConfiguration, item, manifest);
                Assert.Null(installed.Exception);
                Assert.Equal(ItemAvailability.Available, handler.GetItemAvailabilityForTargetConfiguration(fixture.TargetConfiguration, item));
                var removed = handler.UninstallItem(fixture.TargetConfiguration, item);
                Assert.Null(removed.Exception);
                Assert.Equal(ItemAvailability.NotAvailable, handler.GetItemAvailabilityForTargetConfiguration(fixture.TargetConfiguration, item));
                return installed;
            }
        }

        private string Write(string relativePath, string content)
        {
            string path = Path.Combine(fixture.WorkPath, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void ServiceStartedAgainForAnotherProductInThisProcessIsPresent()
        {
            string path = Path.Combine(fixture.RepoRoot, "JaldeMex.RepositoryService", "bin", "Debug");
            RepositoryServiceHandler.StartUp(path, "Other Product", new System.Version(2, 0));
            Assert.True(RepositoryServiceHandler.WaitForRepositoryServiceIsPresent(60000));
            RepositoryServiceHandler.StartUp(path, "Repository Tests", new System.Version(1, 0, 0, 0));
            Assert.True(RepositoryServiceHandler.WaitForRepositoryServiceIsPresent(60000));
        }

        [Fact]
        public void LibraryIsInstalledAndRemovedThroughTheService()
        {
            var item = new InstallationItem { ArtifactType = ArtifactType.Library, LocalPath = "Repository/SampleLib.library" };
            Assert.Equal("SampleLib, 1.0.0.0 (Sample Vendor)", RoundTrip(SampleLibraries, item).DisplayName);
        }

        [Fact]
        public void DeviceDescriptionIsInstalledAndRemovedThroughTheService()
        {
            var item = new InstallationItem { ArtifactType = ArtifactType.DeviceDescription, LocalPath = "Repository/SampleDevice.devdesc.xml" };
            Assert.Equal("4096/0000 0001/1.0.0.0", RoundTrip(SampleLibraries, item).DeviceID);
        }

        [Fact]
        public void EdesignRuleAssemblyIsInstalledAndRemovedThroughTheService()
        {
            string source = Write("rules/Rules.cs", "[assembly: System.Reflection.AssemblyProduct(\"Valve Rules\")]\n" +
                "[assembly: System.Reflection.AssemblyCompany(\"Sample Vendor\")]\n[assembly: System.Reflection.AssemblyVersion(\"2.3.0.0\")]\n" +
                "[assembly: System.Reflection.AssemblyFileVersion(\"2.3.0.0\")]\npublic class Rule { }\n");
            var options = new CompilerParameters { OutputAssembly = Path.Combine(fixture.WorkPath, "edesign", "Valve.rule.dll") };
            Directory.CreateDirectory(Path.GetDirectoryName(options.OutputAssembly));
            Assert.False(new CSharpCodeProvider().CompileAssemblyFromFile(options, source).Errors.HasErrors);

            var item = new InstallationItem { ArtifactType = ArtifactType.EdesignRuleAssembly, LocalPath = "edesign/Valve.rule.dll" };
            Assert.Equal("Valve Rules, 2.3.0.0 (Sample Vendor)", RoundTrip(fixture.WorkPath, item).DisplayName);
        }

        [Fact]
        public void EdesignModuleDescriptionIsInstalledAndRemovedThroughTheService()
        {
            Write("edesign/Valve.moduledesc.xml", "<ModuleDescription><ModuleIdentification><Title>Valve</Title>" +
                "<Version>1.2.0.0</Version><Vendor>Sample Vendor</Vendor></ModuleIdentification></ModuleDescription>");
            var item = new InstallationItem { ArtifactType = ArtifactType.EdesignModuleDescription, LocalPath = "edesign/Valve.moduledesc.xml" };
            Assert.Equal("Valve, 1.2.0.0 (Sample Vendor)", RoundTrip(fixture.WorkPath, item).DisplayName);
        }

        [Fact]
        public void SmartTemplateIsInstalledAndRemovedThroughTheService()
        {
            Write("smarttemplate/Sample Vendor_Conveyor_1.0.0.0.stmodule", "conveyor module");
            var item = new InstallationItem { ArtifactType = ArtifactType.SmartTemplateModule, LocalPath = "smarttemplate/Sample Vendor_Conveyor_1.0.0.0.stmodule" };
            Assert.Equal("Sample Vendor_Conveyor_1.0.0.0.stmodule", RoundTrip(fixture.WorkPath, item).DisplayName);
        }

        [Theory]
        [InlineData(ArtifactType.ProjectTemplate, "Project Templates")]
        [InlineData(ArtifactType.Example, "Learning Center/Examples")]
        [InlineData(ArtifactType.PublicDocument, "Documents")]
        public void FileItemIsPlacedBelowItsFolderAndRemoved(ArtifactType artifactType, string folder)
        {
            Write("files/Line/" + artifactType + ".txt", "content");
            var item = new InstallationItem { ArtifactType = artifactType, LocalPath = "files/Line/" + artifactType + ".txt" };
            string placed = Path.Combine(SpecialFolders.DocumentsPathAllUsers.FullName, "Repository Tests", fixture.TargetConfiguration.GetVersionDirectoryName(), folder, "Line", artifactType + ".txt");
            using (var handler = new BaseValviliaHandler())
            {
                handler.InstallItem(fixture.WorkPath, fixture.TargetConfiguration, item, null);
                Assert.True(File.Exists(placed));
                handler.UninstallItem(fixture.TargetConfiguration, item);
                Assert.False(Directory.Exists(Path.GetDirectoryName(placed)));
            }
        }

        [Fact]
        public void FirmwareIsRepackedIntoTheFirmwareRepositoryAndRemoved()
        {
            string manifest = File.ReadAllText(Path.Combine(SampleLibraries, "META-INF", "manifest.xml")).Replace("<Category>Libraries</Category>", "<Category>Repository Tests</Category>");
            Write("firmware/META-INF/manifest.xml", manifest);
            Write("firmware/content/controller.fw", "firmware image");
            var document = new XmlDocument();
            document.LoadXml(manifest);
            var item = new InstallationItem { ArtifactType = ArtifactType.Firmware };
            RoundTrip(Path.Combine(fixture.WorkPath, "firmware"), item, document);
            Assert.Equal(Path.Combine("Repository Tests", "SampleLibraries_1.0.0.0.sefirmware"), item.UniqueId);
        }

        [Fact]
        public void OnlineHelpFileIsPlacedAndRemoved()
        {
            Write("help/OnlineHelp/ALL/en/start.htm", "<html/>");
            var item = new InstallationItem { ArtifactType = ArtifactType.OnlineHelpFile, LocalPath = "OnlineHelp/ALL/en/start.htm", Revision = "1" };
            Assert.Equal(RepositoryActionResult.ACTION_SUCCEEDED, RoundTrip(Path.Combine(fixture.WorkPath, "help"), item).RepositoryActionResult);
        }

        [Fact]
        public void UninstallOfALibraryThatIsNotInstalledIsIgnored()
        {
            var item = new InstallationItem { ArtifactType = ArtifactType.Library, UniqueId = "Missing, 1.0.0.0 (Sample Vendor)" };
            using (var handler = new BaseValviliaHandler())
            {
                Assert.Equal(RepositoryActionResult.NotRemovedButIgnored, handler.UninstallItem(fixture.TargetConfiguration, item).RepositoryActionResult);
            }
        }
    }
}
