using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace JaldeMex.Tests.Cli
{
    /// <summary>
    /// The add-on verbs, the local offer code, the offline medium and the log collection, each through the command
    /// line against the sample repository, in a home of their own (the add-on verbs need Sample Suite 2.1 installed).
    /// </summary>
    [Collection("CliAddOns")]
    public class AddOnTests
    {
        private const string AddOnLabel = "SampleAddOn_1.0.0.0_1";
        private readonly CliFixture _cli;

        public AddOnTests(CliFixture cli)
        {
            _cli = cli;
        }

        private string AddOnFile => Path.Combine(_cli.ServerPath, "SampleSuite", "AddOns", "SampleAddOn", AddOnLabel + ".valvilia");

        private string GlobalRepositoryAddOn => Path.Combine(_cli.Home, "data", "CommonApplicationData", "JaldeMex", "GlobalRepository", AddOnLabel + ".valvilia");

        [Fact]
        public void InstallAddOnImportsTheFileAndInstallsIt()
        {
            EnsureProductInstalled();

            var (exitCode, output) = _cli.Cli("Install-AddOn", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--componentPath", AddOnFile);

            Assert.True(exitCode == 0, output);
            Assert.Contains("Add-On Installation Completed", output);
            Assert.True(File.Exists(GlobalRepositoryAddOn));
            Assert.Contains("AddOn/Patch", _cli.Cli("Get-ProductComponentsStatus").Output);
        }

        [Fact]
        public void InstallAddOnWithAPathThatDoesNotExistIsRefused()
        {
            var (exitCode, output) = _cli.Cli("Install-AddOn", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--componentPath", Path.Combine(_cli.Home, "Missing.valvilia"));

            Assert.NotEqual(0, exitCode);
            Assert.Contains("Missing.valvilia path is not valid or imported file for Missing.valvilia is not found.", output);
        }

        [Fact]
        public void LatestAddOnsAreInstalledAndUninstalledByName()
        {
            EnsureProductInstalled();

            var (exitCode, output) = _cli.Cli("Install-LatestAddOns", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--addOns", "SampleAddOn");
            Assert.True(exitCode == 0, output);
            Assert.Contains("Add-On Installation Completed", output);

            (exitCode, output) = _cli.Cli("UnInstall-LatestAddOns", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--addOns", "SampleAddOn");
            Assert.True(exitCode == 0, output);
            Assert.Contains("Add-On Uninstallation Completed", output);
        }

        [Fact]
        public void AddOnsAreInstalledAndUninstalledByLabel()
        {
            EnsureProductInstalled();

            var (exitCode, output) = _cli.Cli("Install-AddOns", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--addOns", AddOnLabel);
            Assert.True(exitCode == 0, output);

            (exitCode, output) = _cli.Cli("UnInstall-AddOns", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--addOns", AddOnLabel);
            Assert.True(exitCode == 0, output);
            Assert.Contains("Add-On Uninstallation Completed", output);
        }

        [Fact]
        public void LocalOfferCodeIsRefused()
        {
            var (exitCode, output) = _cli.Cli("loc", "--code", "ABCD-1234-EFGH", "--productId", "SampleSuite", "--productVersion", "2.1.0");

            Assert.NotEqual(0, exitCode);
            Assert.Contains("*** Incorrect Location :-", output);
        }

        [Fact]
        public void OfflineMediumHoldsTheComponentsAndCanBeMadeAgain()
        {
            string medium = Path.Combine(_cli.Home, "medium");

            var (exitCode, output) = _cli.Cli("CreateOfflineMedium", "--productId", "SampleSuite", "--destinationPath", medium);
            Assert.True(exitCode == 0, output);
            Assert.True(File.Exists(Path.Combine(medium, "SampleSuite", "Components", "SampleRuntime_1.1.0.0_105.valvilia")));
            Assert.True(File.Exists(Path.Combine(medium, "offlineMedium", "MachineExpertInstallerSetup.exe")));
            Assert.True(File.Exists(Path.Combine(medium, "ProductList.sepl")));

            (exitCode, output) = _cli.Cli("CreateOfflineMedium", "--productId", "SampleSuite", "--destinationPath", medium);
            Assert.True(exitCode == 0, output);
            Assert.Contains("Build Folder Successfully", output);
        }

        [Fact]
        public void CollectLogFilesZipsTheInstallerLog()
        {
            string zipFile = Path.Combine(_cli.Home, "logs.zip");

            var (exitCode, output) = _cli.Cli("CollectLogFiles", "--zipFilePath", zipFile);

            Assert.True(exitCode == 0, output);
            using (var zip = new ZipFile(zipFile))
            {
                Assert.NotNull(zip.GetEntry("MachineExpertInstaller.log"));
            }
        }

        private void EnsureProductInstalled()
        {
            if (!_cli.Cli("Get-InstalledProductList").Output.Contains("SampleSuite"))
            {
                var (exitCode, output) = _cli.Cli("Install-Product", "--productId", "SampleSuite", "--productVersion", "2.1.0");
                Assert.True(exitCode == 0, output);
            }
        }
    }

    [CollectionDefinition("CliAddOns")]
    public sealed class CliAddOnsCollection : ICollectionFixture<CliFixture>
    {
    }
}
