using System.IO;
using Xunit;

namespace JaldeMex.Tests.Cli
{
    /// <summary>
    /// The CDS package verbs through the command line, on the sample package (stubs/server/CDSPackages) and the
    /// sample product it is compatible with (Sample Suite 2.1.0), installed once for the collection; the package's library
    /// goes through the repository service, which the engine starts for the CDS verbs too.
    /// </summary>
    [Collection("CliCds")]
    public class CdsPackageTests
    {
        private const string Label = "SamplePackage_1.0.0.0";
        private readonly CliFixture _cli;

        public CdsPackageTests(CliFixture cli)
        {
            _cli = cli;
            if (!_cli.Cli("Get-InstalledProductList").Output.Contains("SampleSuite"))
            {
                // The installer's own repository-service package, as recorded by the msi stand-in, tells the engine where the repository service is.
                Assert.Equal(0, _cli.Run("msiexec.exe", "/i \"" + Path.Combine(_cli.RepoRoot, "stubs", "msi", "RepositoryService.msi") + "\" INSTALLDIR=\"" +
                    Path.Combine(_cli.RepoRoot, "JaldeMex.RepositoryService", "bin", "Debug", "RepositoryService", "CoDeSysV3.5SP10") + "\" /qn").ExitCode);
                string output = _cli.Cli("Install-Product", "--productId", "SampleSuite", "--productVersion", "2.1.0").Output;
                Assert.True(output.Contains("Installation Completed Successfully"), output);
            }
        }

        private string PackagePath => Path.Combine(_cli.ServerPath, "CDSPackages", Label + ".package");

        /// <summary>
        /// The package's items as placed below the product's folders: its file and folder items under the
        /// Logic Builder folder, its library in the managed library repository.
        /// </summary>
        private int PlacedItems()
        {
            string data = Path.Combine(_cli.Home, "data");
            if (!Directory.Exists(data))
            {
                return 0;
            }

            int count = 0;
            foreach (var file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
            {
                if (file.Contains(Path.Combine("LogicBuilder", "SamplePackage")) || file.Contains(Path.Combine("Managed Libraries", "Sample Vendor", "SamplePackageLib")))
                {
                    count++;
                }
            }

            return count;
        }

        private (int ExitCode, string Output) Verb(string verb, params string[] more)
        {
            var args = new System.Collections.Generic.List<string> { verb };
            args.AddRange(more);
            args.AddRange(new[] { "--productId", "SampleSuite", "--productVersion", "2.1.0" });
            return _cli.Cli(args.ToArray());
        }

        [Fact]
        public void PackageIsImportedListedInstalledUninstalledAndRemoved()
        {
            var import = Verb("Import-CDSPackage", "--cdsPackagePath", PackagePath);
            Assert.Contains("Package Import Completed", import.Output);
            Assert.Contains(Label, Verb("Get-AvailableCDSPackages").Output);

            Assert.Contains("CoDeSys Package Installation Completed", Verb("Install-CDSPackage", "--cdsPackageLabel", Label).Output);
            Assert.Equal(4, PlacedItems());

            Assert.Contains("Package Uninstallation Completed", Verb("UnInstall-CDSPackage", "--cdsPackageLabel", Label).Output);
            Assert.Equal(0, PlacedItems());

            Assert.Contains("Package Remove Completed", Verb("Remove-CDSPackage", "--cdsPackageLabel", Label).Output);
            Assert.DoesNotContain(Label, Verb("Get-AvailableCDSPackages").Output);
        }

        [Fact]
        public void ImportAndInstallPlacesTheItems()
        {
            var output = Verb("ImportAndInstall-CDSPackage", "--cdsPackagePath", PackagePath).Output;
            try
            {
                Assert.Contains("CoDeSys Package Installation Completed", output);
                Assert.Equal(4, PlacedItems());
            }
            finally
            {
                Verb("UnInstall-CDSPackage", "--cdsPackageLabel", Label);
                Verb("Remove-CDSPackage", "--cdsPackageLabel", Label);
            }
        }

        [Fact]
        public void ImportingAFileThatIsNotAPackageIsRefused()
        {
            string file = Path.Combine(_cli.Home, "notes.package");
            File.WriteAllText(file, "not a package");

            var (exitCode, output) = Verb("Import-CDSPackage", "--cdsPackagePath", file);

            Assert.NotEqual(0, exitCode);
            Assert.Contains("CoDeSys Package (CDS) could not be imported", output);
            Assert.Contains("Error parsing manifest of package or package not supported", output);
        }
    }

    [CollectionDefinition("CliCds")]
    public sealed class CliCdsCollection : ICollectionFixture<CliFixture>
    {
    }
}
