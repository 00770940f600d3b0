using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Installer.Engine.Facade;
using Xunit;

namespace JaldeMex.Tests.Engine
{
    /// <summary>
    /// The feature-selection page's calls on SampleTools (components of the msi stand-in only, so no repository
    /// service is needed), stored as the page finds a product; each test removes it again.
    /// </summary>
    [Collection("Engine")]
    public class FeatureSelectionTests : IDisposable
    {
        private readonly EngineFixture _fixture;

        public FeatureSelectionTests(EngineFixture fixture)
        {
            _fixture = fixture;
        }

        private Facade Open(bool store = false)
        {
            var facade = _fixture.NewFacade();
            facade.UpdateProductList(_fixture.ServerPath);
            var version = facade.GetAvailableVersions("SampleTools").Single();
            facade.CreateService(version.Label, version.Id);
            if (store)
            {
                facade.InsertIntoDb(new List<string> { "en" });
                facade.SetCompleteInstallationType();
            }

            return facade;
        }

        public void Dispose()
        {
            var facade = Open();
            facade.UninstallProduct(facade.GetSelectedVersion().Label, true);
        }

        [Fact]
        public void ClassPathesAndTranslationsOfAStoredComponentReachTheDto()
        {
            var core = Open(true).GetInstalledVersions().Single(v => v.Id == "SampleTools").Components.Single(c => c.Name == "SampleToolsCore");

            Assert.Equal(new[] { "Tools", "SampleToolsCore" }, core.ClassPathes.Single().ClassPathElement.Select(e => e.Translation));
            Assert.Equal("Tools", core.Translations.Translation.Single().Key);
            Assert.Equal("Werkzeuge", core.Translations.Translation.Single().Translations["de"]);
            Assert.Equal("Sample tools core (stand-in MSI).", core.Description);
            Assert.Empty(core.Requirements.RequiresProduct);
        }

        [Fact]
        public void InstalledSetIsReportedCheckedAndCanBeChosenForRemoval()
        {
            var facade = Open(true);
            facade.SelectSetForInstallation("Core");
            facade.ExecuteComponents();

            facade = Open();
            facade.SetCustomInstallationType();
            var core = facade.GetAvailableSets().Single(s => s.Name == "Core");
            Assert.True(core.Installed && core.IsInstall && !core.IsUnInstall);
            Assert.False(facade.GetAvailableSets().Single(s => s.Name == "Runtime").IsInstall);

            facade.SelectSetForUninstallation("Core");
            core = facade.GetAvailableSets().Single(s => s.Name == "Core");
            Assert.True(!core.IsInstall && core.IsUnInstall && facade.IsExecutionPossible());
        }

        [Fact]
        public void PageDefaultSetStaysSelectedInTheEngineAfterCleanUp()
        {
            var facade = Open(true);

            // As the page's default selection: clean up, then the set it marked (the first).
            facade.CleanUpSelection();
            facade.SelectSetForInstallation(facade.GetAvailableSets().First().Name);

            Assert.Equal(new[] { true, false }, facade.GetAvailableSets().Select(s => s.IsInstall));
            Assert.True(facade.IsExecutionPossible());
        }

        [Fact]
        public void VersionWithoutOnlineHelpHasNoHelpLanguages()
        {
            var facade = Open(true);

            Assert.Empty(facade.GetAvailableHelpLanguages());
            Assert.Empty(facade.GetInstalledHelpLanguages());
        }
    }
}
