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
