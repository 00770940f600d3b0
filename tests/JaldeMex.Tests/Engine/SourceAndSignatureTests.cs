using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Utilities;
using JaldeMex.Tests.Cli;
using Xunit;

namespace JaldeMex.Tests.Engine
{
    /// <summary>
    /// What the desktop installer asks of the Facade: an installed product opened with no catalogue loaded, the modes
    /// of its sources, and the signature failure of a specification.
    /// </summary>
    [Collection("Engine")]
    public class SourceAndSignatureTests
    {
        private readonly EngineFixture _fixture;

        public SourceAndSignatureTests(EngineFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void InstalledProductIsOpenedOnAFreshEngineWithNoCatalogueLoaded()
        {
            var facade = _fixture.NewFacade();
            facade.UpdateProductList(_fixture.ServerPath);
            var version = facade.GetAvailableVersions("SampleSuite").First();
            facade.CreateService(version.Label, version.Id);
            facade.InsertIntoDb(new List<string>());
            facade.SetCompleteInstallationType();
            facade.InstallLatestComponents(version.Label, new[] { "SampleRuntime" }, SortTypeDto.Name);

            // As the desktop installer's OpenAddOnPage / OpenCustomizePage do, started again.
            facade = _fixture.NewFacade();
            facade.CreateService(version.Label, version.Id);

            Assert.Equal(version.Label, facade.GetSelectedVersion().Label);
            Assert.True(facade.IsProductSpecificationFilesExists());
            Assert.True(facade.GetAvailableComponents().Single(c => c.Name == "SampleRuntime").IsInstalled);

            facade.SetCustomInstallationType();
            facade.UninstallProduct(version.Label, true);
            Assert.Empty(_fixture.NewFacade().GetInstalledVersions());
            DeleteStoredSpecification(version.Label);
        }

        [Fact]
        public void FolderSourceIsNoWebDeploymentServerAndInternetIsNamedAsTheDesktopInstallerReadsIt()
        {
            var facade = _fixture.NewFacade();
            facade.UpdateProductList(_fixture.ServerPath);

            Assert.Equal(SourceMode.Network, facade.GetSourceMode());
            Assert.NotEqual(SourceMode.WebDeploymentServer, facade.GetProductSourceMode(_fixture.ServerPath));
            Assert.Equal(SourceMode.WebDeploymentServer, facade.GetProductSourceMode(facade.GetDefaultPath().LocalPath));
            Assert.Equal("Online", facade.GetSourceList().First());
            Assert.Equal("Internet", SourceMode.Internet.ToString());
        }

        [Fact]
        public void TamperedSpecificationThrowsSignatureOrChecksumException()
        {
            string copy = Path.Combine(_fixture.Home, "tampered");
            CliFixture.CopyFolder(_fixture.ServerPath, copy);
            string specification = Path.Combine(copy, "SampleSuite", "SampleSuite-2.0.0-2.0.0.100.xml");
            File.WriteAllText(specification, File.ReadAllText(specification).Replace("</Description>", " (altered)</Description>"));

            var facade = _fixture.NewFacade();
            facade.UpdateProductList(copy);
            var version = facade.GetAvailableVersions("SampleSuite").Single(v => v.Version == "2.0.0");

            Assert.Throws<SignatureOrChecksumException>(() => facade.CreateService(version.Label, version.Id));
            DeleteStoredSpecification(version.Label);
        }

        // The specification files that the engine keeps per version, so the next test finds the data folder as it was.
        internal static void DeleteStoredSpecification(string label)
        {
            string webInstaller = Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller");
            foreach (string folder in new[] { Path.Combine(webInstaller, label), Path.Combine(webInstaller, "SelectedVersions", label) })
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
