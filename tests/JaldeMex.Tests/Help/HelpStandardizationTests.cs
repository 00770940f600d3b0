using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using HelpStandardizationBrick;
using Xunit;

namespace JaldeMex.Tests.Help
{
    /// <summary>
    /// The help jobs through HelpStandardization, with the sample help source of stubs/server/help
    /// read as a local folder (product SampleSuite, help version V2.1, languages en and de).
    /// </summary>
    public class HelpStandardizationTests : IDisposable
    {
        private readonly string _localHelp = Path.Combine(Path.GetTempPath(), "helptests-" + Guid.NewGuid().ToString("N"));
        private readonly HelpStandardization _help;

        public HelpStandardizationTests()
        {
            _help = new HelpStandardization(new Uri(_localHelp + "/"), "SampleSuite", "V2.1")
            {
                OfflineHelpManagement = true,
                OfflineHelpSourcePath = new Uri(FindSampleHelpSource() + "/")
            };
        }

        public void Dispose()
        {
            if (Directory.Exists(_localHelp)) Directory.Delete(_localHelp, true);
        }

        internal static string FindSampleHelpSource()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var help = Path.Combine(dir.FullName, "stubs", "server", "help");
                if (Directory.Exists(help)) return help;
            }
            throw new DirectoryNotFoundException("stubs/server/help");
        }

        private string Version(params string[] parts) => Path.Combine(new[] { _localHelp, "SampleSuite", "V2.1" }.Concat(parts).ToArray());

        [Fact]
        public void InstallingALanguageExtractsItsBooksAndMergesTheirSearch()
        {
            bool? finishedSuccessfully = null;
            _help.HelpProgressFinishedEventHandler += (s, e) => finishedSuccessfully = e.HelpProgressingFinishedSuccessfully;

            _help.InstallLanguageSpecificHelp(new List<string> { "en" });

            Assert.True(finishedSuccessfully);
            Assert.True(File.Exists(Version("en", "BookA", "index.htm")));
            Assert.True(File.Exists(Version("en", "BookB", "index.htm")));
            Assert.False(Directory.Exists(Version("de")));
            Assert.Empty(Directory.GetFiles(Version(), "*.zip", SearchOption.AllDirectories));
            var search = File.ReadAllText(Version("en", "HelpBrick-search.js"));
            Assert.Contains("\"project\"", search);
            Assert.Contains("\"runtime\"", search);
            var visibility = XDocument.Load(Version("HelpBrick-sitemap.xml")).Descendants("HelpBook")
                .ToDictionary(b => b.Attribute("id").Value, b => b.Element("HelpBookVisibility").Value);
            Assert.Equal("true", visibility["en-BookA"]);
            Assert.Equal("false", visibility["de-BookA"]);
            Assert.Equal(true, _help.GetInfoAboutInstalledHelp().Single(l => l.Language == "en").InstallationStatus);
        }

        [Fact]
        public void DeletingALanguageRemovesItsFolder()
        {
            _help.InstallLanguageSpecificHelp(new List<string> { "en" });

            _help.DeleteLanguageSpecificLocalHelp(new List<string> { "en" });

            Assert.False(Directory.Exists(Version("en")));
            Assert.Equal(false, _help.GetInfoAboutInstalledHelp().Single(l => l.Language == "en").InstallationStatus);
        }

        [Fact]
        public void DeletingABookKeepsTheOtherAndItsSearch()
        {
            _help.InstallLanguageSpecificHelp(new List<string> { "en" });

            File.WriteAllText(Version("en", "BookC.pdf"), "%PDF");

            _help.DeleteLocalHelpBooks("en", new List<string> { "BookA", "BookC" });

            Assert.False(Directory.Exists(Version("en", "BookA")));
            Assert.False(File.Exists(Version("en", "BookC.pdf")));
            Assert.True(Directory.Exists(Version("en", "BookB")));
            var search = File.ReadAllText(Version("en", "HelpBrick-search.js"));
            Assert.DoesNotContain("\"project\"", search);
            Assert.Contains("\"runtime\"", search);
        }

        [Fact]
        public void ABookFoundOnDiskBecomesVisibleInTheLocalSitemap()
        {
            Directory.CreateDirectory(Version("de", "BookB"));

            var german = _help.GetInfoAboutInstalledHelp().Single(l => l.Language == "de");

            Assert.Null(german.InstallationStatus);
            Assert.Equal(new[] { "BookB" }, german.InstalledHelpBooks);
            var book = XDocument.Load(Version("HelpBrick-sitemap.xml")).Descendants("HelpBook").Single(b => b.Attribute("id").Value == "de-BookB");
            Assert.Equal("true", book.Element("HelpBookVisibility").Value);
        }

        [Fact]
        public void AnUnknownLanguageInstallsNothing()
        {
            _help.InstallLanguageSpecificHelp(new List<string> { "fr" });

            Assert.False(Directory.Exists(Version("fr")));
            Assert.Equal(new[] { "en", "de" }, _help.GetAvailableHelpLanguages());
        }
    }
}
