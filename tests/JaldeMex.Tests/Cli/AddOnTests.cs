using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        private const string ToolLabel = "SampleAddOnTool_1.0.0.0_1";
        private static readonly Dictionary<CliFixture, (int, string)> Imports = new Dictionary<CliFixture, (int, string)>();
        private readonly CliFixture _cli;

        public AddOnTests(CliFixture cli)
        {
            _cli = cli;
        }

        private string AddOnFile => Path.Combine(_cli.ServerPath, "SampleSuite", "AddOns", "SampleAddOn", AddOnLabel + ".valvilia");

        private string GlobalRepository => Path.Combine(_cli.Home, "data", "CommonApplicationData", "JaldeMex", "Installer", "GlobalRepository");

        [Fact]
        public void InstallAddOnImportsTheFileAndInstallsWhatItHolds()
        {
            var (exitCode, output) = ImportAddOn();

            Assert.True(exitCode == 0, output);
            Assert.Contains("Add-On Installation Completed", output);
            Assert.True(File.Exists(Path.Combine(GlobalRepository, AddOnLabel + ".valvilia")));
            Assert.True(File.Exists(Path.Combine(GlobalRepository, ToolLabel + ".valvilia")));
            Assert.True(IsInstalled(AddOnLabel) && IsInstalled(ToolLabel));

            // importing it again is refused and keeps the stored copy
            (exitCode, output) = _cli.Cli("Install-AddOn", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--componentPath", AddOnFile);
            Assert.Contains(AddOnLabel + " is already imported.", output);
            Assert.True(File.Exists(Path.Combine(GlobalRepository, AddOnLabel + ".valvilia")));
        }

        [Fact]
        public void InstallAddOnWithAPathThatDoesNotExistIsRefused()
        {
            var (exitCode, output) = _cli.Cli("Install-AddOn", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--componentPath", Path.Combine(_cli.Home, "Missing.valvilia"));

            Assert.NotEqual(0, exitCode);
            Assert.Contains("Missing.valvilia path is not valid or imported file for Missing.valvilia is not found.", output);
        }

        [Fact]
        public void AddOnsAreUninstalledAndInstalledByLabel()
        {
            ImportAddOn();

            var (exitCode, output) = _cli.Cli("UnInstall-AddOns", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--addOns", AddOnLabel + ";" + ToolLabel);
            Assert.True(exitCode == 0, output);
            Assert.Contains("Add-On Uninstallation Completed", output);
            Assert.False(IsInstalled(AddOnLabel) || IsInstalled(ToolLabel));

            // a stored container whose manifest no longer matches its signature is refused from a folder source too
            string stored = Path.Combine(GlobalRepository, AddOnLabel + ".valvilia");
            byte[] original = File.ReadAllBytes(stored);
            using (var zip = new ZipFile(stored))
            {
                ZipEntry manifest = zip.Cast<ZipEntry>().First(e => e.Name.ToLowerInvariant() == "meta-inf/manifest.xml");
                string altered = Path.Combine(_cli.Home, "manifest.xml");
                using (var reader = new StreamReader(zip.GetInputStream(manifest)))
                {
                    File.WriteAllText(altered, reader.ReadToEnd().Replace("Sample add-on container", "Altered add-on container"));
                }
                zip.BeginUpdate();
                zip.Add(altered, manifest.Name);
                zip.CommitUpdate();
            }
            (exitCode, output) = _cli.Cli("Install-AddOns", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--addOns", AddOnLabel, "--source", _cli.SourceFile);
            File.WriteAllBytes(stored, original);
            Assert.NotEqual(0, exitCode);
            Assert.Contains("The signature of component SampleAddOn is not correct.", output);
            Assert.False(IsInstalled(AddOnLabel));

            // the tool brings the container that holds it
            (exitCode, output) = _cli.Cli("Install-AddOns", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--addOns", ToolLabel);
            Assert.True(exitCode == 0, output);
            Assert.True(IsInstalled(AddOnLabel) && IsInstalled(ToolLabel));
        }

        [Fact]
        public void LatestAddOnsAreUninstalledAndInstalledByName()
        {
            ImportAddOn();

            var (exitCode, output) = _cli.Cli("UnInstall-LatestAddOns", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--addOns", "SampleAddOn;SampleAddOnTool");
            Assert.True(exitCode == 0, output);
            Assert.False(IsInstalled(AddOnLabel) || IsInstalled(ToolLabel));

            (exitCode, output) = _cli.Cli("Install-LatestAddOns", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--addOns", "SampleAddOn");
            Assert.True(exitCode == 0, output);
            Assert.Contains("Add-On Installation Completed", output);
            Assert.True(IsInstalled(AddOnLabel) && IsInstalled(ToolLabel));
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

        /// <summary>
        /// Installs the product's runtime (the add-on requires Sample Suite 2.x installed), then imports and installs the
        /// sample add-on, once for the collection; answers what the import printed.
        /// </summary>
        private (int ExitCode, string Output) ImportAddOn()
        {
            lock (Imports)
            {
                if (!Imports.TryGetValue(_cli, out var import))
                {
                    var (exitCode, output) = _cli.Cli("Install-LatestComponents", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--components", "SampleRuntime");
                    Assert.True(exitCode == 0, output);
                    import = _cli.Cli("Install-AddOn", "--productId", "SampleSuite", "--productVersion", "2.1.0", "--componentPath", AddOnFile);
                    Imports.Add(_cli, import);
                }

                return import;
            }
        }

        /// <summary>
        /// Whether the installer's detailed list shows the component with this label as installed.
        /// </summary>
        private bool IsInstalled(string label)
        {
            string line = _cli.Cli("Get-ProductDetailedList").Output.Split('\n').First(l => l.Contains(label));
            return line.TrimEnd().EndsWith("True");
        }
    }

    [CollectionDefinition("CliAddOns")]
    public sealed class CliAddOnsCollection : ICollectionFixture<CliFixture>
    {
    }
}
