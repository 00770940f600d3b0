using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Tests.Cli;
using Xunit;

namespace JaldeMex.Tests.Engine
{
    /// <summary>
    /// The desktop installer's offline-medium page and recovery page, through the engine members they call
    /// (the page reads the catalogue from the download server, which CliFixture serves).
    /// </summary>
    [Collection("Engine")]
    public class OfflineMediumAndRecoveryTests : IClassFixture<CliFixture>
    {
        private readonly EngineFixture _fixture;

        public OfflineMediumAndRecoveryTests(EngineFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task OfflineMediumIsMadeAndAFolderWithAnEarlierDownloadAsksFirst()
        {
            string medium = Path.Combine(_fixture.Home, "medium");
            var facade = _fixture.NewFacade();
            var raised = new List<string>();
            facade.ExecutionStartedEvent += (s, e) => raised.Add("started");
            facade.OfflineMediumCreationCompletedEvent += (s, e) => raised.Add("completed " + e.IsActionSuccessfully);
            facade.PendingComponentStartDownloadConfirmationEvent += (s, e) => raised.Add("confirm");

            facade.SetCreateOfflineMediumType();
            facade.UpdateProductList(facade.GetLocalRepositoryPath().LocalPath);
            var version = facade.GetAvailableVersions("SampleTools").Single();
            facade.CreateService(version.Label, version.Id);
            await facade.UpdateDestinationPath(medium);
            Assert.True(await facade.CreateOfflineMedium(medium));
            await facade.UpdateDestinationPath(medium);

            Assert.Equal(new[] { "started", "completed True", "confirm" }, raised);
            Assert.True(File.Exists(Path.Combine(medium, "SampleTools", "Components", "SampleToolsCore_1.0.0.0_10.valvilia")));
            Directory.Delete(medium, true);
        }

        [Fact]
        public void RecoveryRetriesAFailedActionOnAFreshEngineAndReportsIt()
        {
            var facade = _fixture.NewFacade();
            facade.UpdateProductList(_fixture.ServerPath);
            // A file where the install folder should go makes the msi stand-in fail.
            string blocker = Path.Combine(_fixture.Home, "blocker");
            File.WriteAllText(blocker, "");
            var version = facade.GetAvailableVersions("SampleSuite").OrderBy(v => new Version(v.Build)).Last();
            facade.CreateService(version.Label, version.Id);
            facade.InsertIntoDb(new List<string> { "en" });
            facade.SetCompleteInstallationType();
            facade.UpdateInstallDirX86(Path.Combine(blocker, "Suite"));
            Assert.Throws<ComponentServiceException>(() => facade.InstallLatestComponents(version.Label, new[] { "SampleRuntime" }, SortTypeDto.Name));
            File.Delete(blocker);

            using (var scope = _fixture.NewScope())
            {
                var completed = new List<bool>();
                var recovered = scope.Resolve<Facade>();
                recovered.PendingActionsCompletedEvent += (s, e) => completed.Add(e.IsActionSuccessfully);
                var componentService = scope.Resolve<ComponentService>();
                var pending = componentService.GetPendingComponentList().ToList();
                Assert.NotEmpty(pending);

                componentService.ExecutePendingActions(pending);

                Assert.Equal(new[] { true }, completed);
                Assert.Empty(componentService.GetPendingComponentList());
                Assert.True(File.Exists(Path.Combine(_fixture.Data, "msi", "Products", "{B469CD4B-3B88-4BB2-958E-D33EF6127CCC}.txt")));
                recovered.UninstallProduct(version.Label, true);
                Assert.Empty(recovered.GetInstalledVersions());
            }
        }
    }
}
