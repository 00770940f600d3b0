using System.Collections.Generic;
using System.Diagnostics;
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
    /// The desktop installer's Modify page and its start option OpenCustomizePage --installComponents, through the engine
    /// calls they make on an installed product (the components and the help come from the download server, which
    /// CliFixture serves).
    /// </summary>
    [Collection("Engine")]
    public class ModifyInstalledProductTests : IClassFixture<CliFixture>
    {
        private readonly EngineFixture _fixture;

        public ModifyInstalledProductTests(EngineFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void SetLeftOutIsInstalledFromTheSourceOfTheVersionOpenedFromItsStoredFiles()
        {
            // The installer's own repository-service package, as the msi stand-in records it, for the library set.
            string repositoryService = Path.Combine(_fixture.RepoRoot, "JaldeMex.RepositoryService", "bin", "Debug", "RepositoryService", "CoDeSysV3.5SP10");
            Msiexec($"/i \"{Path.Combine(_fixture.RepoRoot, "stubs", "msi", "RepositoryService.msi")}\" INSTALLDIR=\"{repositoryService}\" /qn");
            string library = Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "SampleSuite", "Managed Libraries", "Sample Vendor", "SampleLib", "1.0.0.0", "SampleLib.library");
            var facade = _fixture.NewFacade();
            facade.UpdateProductList(facade.GetLocalRepositoryPath().LocalPath);
            var version = facade.GetAvailableVersions("SampleSuite").First(v => v.Version == "2.1.0");
            facade.CreateService(version.Label, version.Id);
            facade.InsertIntoDb(new List<string> { "en" });
            facade.SetCompleteInstallationType();
            facade.SelectSetForInstallation("Runtime");
            facade.ExecuteComponents();
            Assert.False(File.Exists(library));

            // As the Modify page opens the installed version.
            facade = _fixture.NewFacade();
            facade.SetCustomInstallationType();
            facade.UpdateProductList(Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller", version.Label));
            facade.CreateService(version.Label, version.Id);
            // The page's check of the source before it executes: the server the version was installed from.
            Assert.Equal(SourceMode.WebDeploymentServer, facade.GetProductSourceMode(facade.GetLocalRepositoryPath().OriginalString));
            facade.SelectSetForInstallation("Libraries");
            facade.ExecuteComponents();
            Assert.True(File.Exists(library));
            facade.UninstallComponents(version.Label, new[] { "SampleLibraries" }, SortTypeDto.Name);
            Assert.False(File.Exists(library));

            // As the start option OpenCustomizePage --installComponents SampleLibraries does.
            facade = _fixture.NewFacade();
            facade.CreateService(version.Label, version.Id);
            facade.InstallLatestComponents(version.Label, new[] { "SampleLibraries" }, SortTypeDto.Name);
            Assert.True(File.Exists(library));

            facade.UninstallProduct(version.Label, true);
            Assert.Empty(_fixture.NewFacade().GetInstalledVersions());
            Msiexec("/x {5D0C9E1A-7B3F-4E2A-9C61-2F8E4A7B1D03} /qn");
            SourceAndSignatureTests.DeleteStoredSpecification(version.Label);
        }

        [Fact]
        public void HelpLanguageSelectedAloneIsExecutable()
        {
            var facade = _fixture.NewFacade();
            facade.UpdateProductList(_fixture.ServerPath);
            var version = facade.GetAvailableVersions("SampleSuite").OrderBy(v => new System.Version(v.Build)).Last();
            facade.CreateService(version.Label, version.Id);
            facade.InsertIntoDb(new List<string> { "en" });
            facade.SetCompleteInstallationType();
            facade.InstallLatestComponents(version.Label, new[] { "SampleRuntime" }, SortTypeDto.Name);

            facade = _fixture.NewFacade();
            facade.SetCustomInstallationType();
            facade.UpdateProductList(_fixture.ServerPath);
            facade.CreateService(version.Label, version.Id);
            Assert.False(facade.IsExecutionPossible());
            facade.SetSelectedHelpLanguagesForInstallation(new List<string> { "en" });
            Assert.True(facade.IsExecutionPossible());
            facade.ExecuteComponents();

            Assert.Equal(new[] { "en" }, facade.GetInstalledHelpLanguages());
            facade.UninstallProduct(version.Label, true);
            Assert.Empty(facade.GetInstalledHelpLanguages());
        }

        private void Msiexec(string arguments)
        {
            using (var msiexec = Process.Start(new ProcessStartInfo(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "msiexec.exe"), arguments) { UseShellExecute = false }))
            {
                msiexec.WaitForExit();
                Assert.Equal(0, msiexec.ExitCode);
            }
        }
    }
}
