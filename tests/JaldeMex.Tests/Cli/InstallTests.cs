using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace JaldeMex.Tests.Cli
{
    /// <summary>
    /// Installs, updates and uninstalls the sample products, sets and components through the command line, in a
    /// home of its own where the msi stand-in records the installer's own repository-service package (so the
    /// engine finds and starts the repository service for the repository items). Each test leaves the machine as it found it.
    /// </summary>
    [Collection("CliInstall")]
    public class InstallTests
    {
        private const string Runtime11 = "{B469CD4B-3B88-4BB2-958E-D33EF6127CCC}";
        private const string Runtime10 = "{8C2DEF45-062D-431E-9C78-36ADCC9FE011}";
        private const string ToolsCore = "{46CC3E2D-FE74-4F6D-9F9C-828136DB9071}";
        private readonly CliFixture _cli;

        public InstallTests(CliFixture cli)
        {
            _cli = cli;
            // The installer's own repository-service package, as recorded by the msi stand-in, tells the engine where the repository service is.
            Assert.Equal(0, _cli.Run("msiexec.exe", "/i \"" + Path.Combine(_cli.RepoRoot, "stubs", "msi", "RepositoryService.msi") + "\" INSTALLDIR=\"" +
                Path.Combine(_cli.RepoRoot, "JaldeMex.RepositoryService", "bin", "Debug", "RepositoryService", "CoDeSysV3.5SP10") + "\" /qn").ExitCode);
        }

        private string Data => Path.Combine(_cli.Home, "data");

        private bool IsRecorded(string productCode) => File.Exists(Path.Combine(Data, "msi", "Products", productCode + ".txt"));

        private string Repository => Path.Combine(Data, "CommonApplicationData", "JaldeMex", "SampleSuite");

        private string Library => Path.Combine(Repository, "Managed Libraries", "Sample Vendor", "SampleLib", "1.0.0.0", "SampleLib.library");

        private string Device => Path.Combine(Repository, "Devices", "4096", "0000 0001", "1.0.0.0", "SampleDevice.devdesc.xml");

        private string Firmware => Path.Combine(Data, "CommonApplicationData", "JaldeMex", "FirmwareRepository", "Libraries", "SampleLibraries_1.0.0.0.sefirmware");

        private string Installed() => _cli.Cli("Get-InstalledProductList").Output;

        [Fact]
        public void ProductIsInstalledWithLanguagesAndFolderAndUninstalled()
        {
            string folder = Path.Combine(_cli.Home, "apps", "Suite");
            var (exitCode, output) = _cli.Cli("Install-Product", "--productId", "SampleSuite", "--languages", "de", "--installationPathApplication", folder,
                "--offlineHelpLanguages", "en");
            string helpLanguage = Path.Combine(Data, "ProgramFiles", "JaldeMex", "OnlineHelp", "SampleSuite", "V2.1", "en");
            string help = Path.Combine(helpLanguage, "BookA", "topic1.htm");

            Assert.True(exitCode == 0, output);
            Assert.Contains("Installation Completed Successfully", output);
            string parameters = Regex.Match(File.ReadAllText(Path.Combine(Data, "CommonApplicationData", "JaldeMex", "Temp", "MachineExpertInstaller.log")), "install parameter:.*", RegexOptions.RightToLeft).Value;
            Assert.Contains("LANGUAGE_DE=1", parameters);
            Assert.DoesNotContain("LANGUAGE_EN=1", parameters);
            Assert.True(File.Exists(Path.Combine(folder, "SampleRuntime", "readme.txt")));
            Assert.True(File.Exists(Library) && File.Exists(Device) && File.Exists(Firmware) && File.Exists(help));
            // The command ends only once the help is in place, with its merged search and index.
            Assert.True(File.Exists(Path.Combine(helpLanguage, "BookB", "topic1.htm")) && File.Exists(Path.Combine(helpLanguage, "HelpBrick-search.js")) &&
                File.Exists(Path.Combine(helpLanguage, "HelpBrick-index.js")));
            Assert.Matches(@"Sample Suite\s+SampleSuite\s+2\.1\.0\s+2\.1\.0\.105", Installed());
            Assert.Matches(@"SampleLibraries\s+1\.0\.0\.0\s+1\.0\.0\.100\s+SampleLibraries_1\.0\.0\.0_100\s+Product\s+True", _cli.Cli("Get-ProductDetailedList").Output);

            output = _cli.Cli("UnInstall-Product", "--productId", "SampleSuite", "--productVersion", "2.1.0").Output;

            Assert.Contains("Product uninstalled completely", output);
            Assert.False(IsRecorded(Runtime11) || File.Exists(Library) || File.Exists(Device) || File.Exists(Firmware) || File.Exists(help));
            Assert.DoesNotMatch(@"Sample Suite\s+SampleSuite", Installed());
        }

        [Fact]
        public void UpdateReplacesTheOlderBuildOfTheVersion()
        {
            Assert.Contains("Installation Completed Successfully", _cli.Cli("Install-Product", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--productBuild", "2.1.0.100").Output);
            Assert.True(IsRecorded(Runtime10));

            var (_, output) = _cli.Cli("Update-Product", "--productId", "SampleSuite");

            Assert.Contains("successfully updated", output);
            Assert.True(IsRecorded(Runtime11) && !IsRecorded(Runtime10));
            string installed = Installed();
            Assert.Matches(@"SampleSuite\s+2\.1\.0\s+2\.1\.0\.105", installed);
            Assert.DoesNotMatch(@"2\.1\.0\.100", installed);

            _cli.Cli("UnInstall-Product", "--productId", "SampleSuite", "--productVersion", "2.1.0");
            Assert.False(IsRecorded(Runtime11) || File.Exists(Library));
        }

        [Fact]
        public void SetsAndComponentsAreInstalledAndUninstalled()
        {
            Assert.Contains("Installation Completed Successfully", _cli.Cli("Install-Sets", "--productId", "SampleSuite", "--sets", "Libraries").Output);
            Assert.True(File.Exists(Library) && !IsRecorded(Runtime11));
            Assert.Matches(@"Runtime\s+NotInstalled\s+Libraries\s+Installed", _cli.Cli("Get-ProductDetailedList").Output);
            _cli.Cli("UnInstall-Sets", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--sets", "Libraries");
            Assert.False(File.Exists(Library));

            _cli.Cli("Install-Components", "--productId", "SampleSuite", "--components", "SampleRuntime_1.1.0.0_105");
            Assert.True(IsRecorded(Runtime11) && !File.Exists(Library));
            _cli.Cli("UnInstall-Components", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--components", "SampleRuntime_1.1.0.0_105");
            Assert.False(IsRecorded(Runtime11));

            _cli.Cli("Install-LatestComponents", "--productId", "SampleSuite", "--components", "SampleRuntime;SampleLibraries");
            Assert.True(IsRecorded(Runtime11) && File.Exists(Library));
            _cli.Cli("UnInstall-LatestComponents", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--components", "SampleRuntime");
            Assert.True(!IsRecorded(Runtime11) && File.Exists(Library));
            Assert.Matches(@"Runtime\s+NotInstalled\s+Libraries\s+Installed", _cli.Cli("Get-ProductDetailedList").Output);

            _cli.Cli("UnInstall-Product", "--productId", "SampleSuite", "--productVersion", "2.1.0");
            Assert.False(File.Exists(Library));
        }

        [Fact]
        public void SharedComponentStaysUnlessSharedComponentsAreRemoved()
        {
            _cli.Cli("Install-Product", "--productId", "SampleSuite");
            Assert.Contains("Installation Completed Successfully", _cli.Cli("Install-Product", "--productId", "SampleTools").Output);
            Assert.True(IsRecorded(ToolsCore) && IsRecorded(Runtime11));

            _cli.Cli("UnInstall-Product", "--productId", "SampleTools", "--productVersion", "1.0.0");
            Assert.True(!IsRecorded(ToolsCore) && IsRecorded(Runtime11));

            _cli.Cli("UnInstall-Product", "--productId", "SampleTools", "--productVersion", "1.0.0", "--removeSharedComponents");
            Assert.False(IsRecorded(Runtime11));
            Assert.DoesNotMatch(@"Sample Tools\s+SampleTools", Installed());

            _cli.Cli("UnInstall-Product", "--productId", "SampleSuite", "--productVersion", "2.1.0");
            Assert.False(File.Exists(Library));
        }

        [Fact]
        public void FailedActionIsRetriedByTheNextInstallOrCleared()
        {
            // A file where the install folder should go makes the msi stand-in fail the runtime's package.
            string blocker = Path.Combine(_cli.Home, "blocker");
            File.WriteAllText(blocker, "");
            var (exitCode, output) = _cli.Cli("Install-Product", "--productId", "SampleSuite", "--installationPathApplication", Path.Combine(blocker, "Suite"));
            Assert.NotEqual(0, exitCode);
            Assert.False(IsRecorded(Runtime11));
            File.Delete(blocker);

            output = _cli.Cli("Install-Sets", "--productId", "SampleSuite", "--sets", "Libraries").Output;

            Assert.Contains("Executing Machine Expert Installer pending actions", output);
            Assert.Contains("Pending Actions execution completed", output);
            Assert.True(IsRecorded(Runtime11) && File.Exists(Library));

            _cli.Cli("UnInstall-LatestComponents", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--components", "SampleRuntime");
            File.WriteAllText(blocker, "");
            _cli.Cli("Install-LatestComponents", "--productId", "SampleSuite", "--components", "SampleRuntime", "--installationPathApplication", Path.Combine(blocker, "Suite"));
            File.Delete(blocker);
            output = _cli.Cli("UnInstall-Product", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--ignorePendingActions").Output;

            Assert.DoesNotContain("Executing Machine Expert Installer pending actions", output);
            Assert.Contains("Product uninstalled completely", output);
            Assert.False(IsRecorded(Runtime11) || File.Exists(Library));
            Assert.Contains("No installation actions were passed", _cli.Cli("Install-Sets", "--productId", "SampleSuite", "--sets", "Libraries").Output);
            _cli.Cli("UnInstall-Product", "--productId", "SampleSuite", "--productVersion", "2.1.0");
        }

        [Fact]
        public void ComponentWithWrongChecksumIsNotInstalled()
        {
            string copy = Path.Combine(_cli.Home, "altered");
            CliFixture.CopyFolder(_cli.ServerPath, copy);
            File.AppendAllText(Path.Combine(copy, "SampleSuite", "Components", "SampleRuntime_1.1.0.0_105.valvilia"), "x");

            var (exitCode, output) = _cli.Cli("Install-Product", "--productId", "SampleSuite", "--source", Path.Combine(copy, "ProductList.sepl"));

            Assert.NotEqual(0, exitCode);
            Assert.Contains("The signature of component SampleRuntime is not correct.", output);
            Assert.False(IsRecorded(Runtime11));
            _cli.Cli("UnInstall-Product", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--ignorePendingActions");
        }
    }

    [CollectionDefinition("CliInstall")]
    public sealed class CliInstallCollection : ICollectionFixture<CliFixture>
    {
    }
}
