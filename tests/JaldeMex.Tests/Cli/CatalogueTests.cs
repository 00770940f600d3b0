using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace JaldeMex.Tests.Cli
{
    /// <summary>
    /// The catalogue verbs against the sample repository, through the server stand-in or --source, on a machine
    /// where nothing is installed (a home of their own).
    /// </summary>
    [Collection("Catalogue")]
    public class CatalogueTests
    {
        private readonly CliFixture _cli;

        public CatalogueTests(CliFixture cli)
        {
            _cli = cli;
        }

        [Fact]
        public void AvailableProductsComeFromTheServer()
        {
            var (exitCode, output) = _cli.Cli("Get-AvailableProducts");

            Assert.Equal(0, exitCode);
            Assert.Matches(@"Sample Suite\s+SampleSuite", output);
            Assert.Matches(@"Sample Tools\s+SampleTools", output);
        }

        [Fact]
        public void AvailableVersionsFromASourceFileListTheLatestFirst()
        {
            string output = _cli.Cli("Get-AvailableVersions", "--productId", "SampleSuite", "--source", _cli.SourceFile).Output;

            int latest = Regex.Match(output, @"Sample Suite\s+2\.1\.0\s+2\.1\.0\.105\s+False").Index;
            int older = Regex.Match(output, @"Sample Suite\s+2\.0\.0\s+2\.0\.0\.100\s+False").Index;
            Assert.True(latest > 0 && older > latest, output);
        }

        [Fact]
        public void AvailableSetsOfAChosenVersionComeFromTheServer()
        {
            string output = _cli.Cli("Get-AvailableSets", "--productId", "SampleSuite", "--productVersion", "2.0.0").Output;

            Assert.Matches(@"Set Name\s+-+\s+Runtime\s+Libraries", output);
        }

        [Fact]
        public void AvailableComponentsFromASourceFileAreThoseOfTheLatestVersion()
        {
            string output = _cli.Cli("Get-AvailableComponents", "--productId", "SampleSuite", "--source", _cli.SourceFile).Output;

            Assert.Matches(@"SampleRuntime\s+1\.1\.0\.0\s+1\.1\.0\.105", output);
            Assert.Matches(@"SampleLibraries\s+1\.0\.0\.0\s+1\.0\.0\.100", output);
        }

        [Fact]
        public void AvailableAddOnsComeFromTheProductsAddOnList()
        {
            string output = _cli.Cli("Get-AvailableAddOns", "--productId", "SampleSuite").Output;

            Assert.Matches(@"SampleAddOn\s+1\.0\.0\.0\s+1\.0\.0\.1\s+SampleAddOn_1\.0\.0\.0_1", output);
        }

        [Fact]
        public void ProductDetailedListReportsThatNothingIsInstalled()
        {
            Assert.Contains("could not find status of the installed products", _cli.Cli("Get-ProductDetailedList").Output);
        }

        [Fact]
        public void AnAlteredProductSpecificationIsRefused()
        {
            string copy = Path.Combine(_cli.Home, "altered");
            _cli.Run("cp", "-r " + _cli.ServerPath + " " + copy);
            string specification = Path.Combine(copy, "SampleSuite", "SampleSuite-2.1.0-2.1.0.105.xml");
            File.WriteAllText(specification, File.ReadAllText(specification).Replace("<MsiVersionString>1.1.0<", "<MsiVersionString>9.9.9<"));

            var (exitCode, output) = _cli.Cli("Get-AvailableAddOns", "--productId", "SampleSuite", "--source", Path.Combine(copy, "ProductList.sepl"));

            Assert.NotEqual(0, exitCode);
            Assert.Contains("The signature of the product specification file is wrong.", output);
        }

        [Fact]
        public void AProductIdTheCatalogueLacksIsReported()
        {
            Assert.Contains("Specified product is not available at selected source.",
                _cli.Cli("Get-AvailableVersions", "--productId", "NoSuchProduct").Output);
        }

        [Fact]
        public void AMissingSourceFileIsReported()
        {
            string missing = Path.Combine(_cli.Home, "nowhere", "ProductList.sepl");

            Assert.Contains("*** Local Repository Path :- " + missing, _cli.Cli("Get-AvailableProducts", "--source", missing).Output);
        }

        [Fact]
        public void AServerThatDoesNotAnswerIsReported()
        {
            string bin = Path.Combine(_cli.Home, "bin");
            _cli.Run("cp", "-r . " + bin);
            string config = Path.Combine(bin, "JaldeMex.Installer.Cli.exe.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("127.0.0.1:8765", "127.0.0.1:9"));

            Assert.Contains("Error occured during the communication with the server",
                _cli.Run("mono", Path.Combine(bin, "JaldeMex.Installer.Cli.exe") + " Get-AvailableProducts").Output);
        }
    }

    [CollectionDefinition("Catalogue")]
    public sealed class CatalogueCollection : ICollectionFixture<CliFixture>
    {
    }
}
