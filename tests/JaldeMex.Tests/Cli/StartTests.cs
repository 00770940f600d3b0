using Xunit;

namespace JaldeMex.Tests.Cli
{
    [Collection("Cli")]
    public class StartTests
    {
        private readonly CliFixture _cli;

        public StartTests(CliFixture cli)
        {
            _cli = cli;
        }

        [Fact]
        public void HelpListsTheVerbsOfEveryGroup()
        {
            var (exitCode, output) = _cli.Cli("help");

            Assert.Equal(0, exitCode);
            Assert.Contains("Install-Product", output);
            Assert.Contains("Import-CDSPackage", output);
            Assert.Contains("Get-InstalledProductList", output);
        }

        [Fact]
        public void InstallerVersionIsReportedFromWindowsInstaller()
        {
            Assert.Contains("could not hook into EventLogInstaller", _cli.Cli("Get-MEIVersionNumber").Output);

            string package = System.IO.Path.Combine(_cli.Home, "installer.msi");
            System.IO.File.WriteAllText(package, "ProductName=Installer\nProductCode={11111111-2222-3333-4444-555555555555}\n" +
                "UpgradeCode=" + JaldeMex.Installer.Environment.SpecialGuids.MeiUpgradeCodeGuid.ToString("B") + "\nProductVersion=3.1.0\n");
            Assert.Equal(0, _cli.Run("msiexec.exe", "/i " + package + " INSTALLDIR=" + _cli.Home + "/installer /qn").ExitCode);
            try
            {
                Assert.Contains("Machine Expert Installer Version: 3.1.0", _cli.Cli("Get-MEIVersionNumber").Output);
            }
            finally
            {
                _cli.Run("msiexec.exe", "/x {11111111-2222-3333-4444-555555555555} /qn");
            }
        }

        [Fact]
        public void InstalledProductListIsEmptyOnAFreshMachine()
        {
            var (exitCode, output) = _cli.Cli("Get-InstalledProductList");

            Assert.Equal(0, exitCode);
            Assert.Contains("Product Name  Product Id  Product Version  Product Build", output);
        }
    }
}
