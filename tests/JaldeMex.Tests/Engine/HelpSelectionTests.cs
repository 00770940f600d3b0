using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Tests.Cli;
using Xunit;

namespace JaldeMex.Tests.Engine
{
    /// <summary>
    /// The feature-selection page's help languages on an installed SampleSuite (the help comes from the download
    /// server, which CliFixture serves).
    /// </summary>
    [Collection("Engine")]
    public class HelpSelectionTests : IClassFixture<CliFixture>
    {
        private readonly EngineFixture _fixture;

        public HelpSelectionTests(EngineFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void HelpLanguageSelectedAloneIsExecutable()
        {
            var facade = _fixture.NewFacade();
            facade.UpdateProductList(_fixture.ServerPath);
            var version = facade.GetAvailableVersions("SampleSuite").OrderBy(v => new Version(v.Build)).Last();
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
    }
}
