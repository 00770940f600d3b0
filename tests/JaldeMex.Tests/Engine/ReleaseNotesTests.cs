using System.IO;
using System.Linq;
using JaldeMex.Tests.Cli;
using Xunit;

namespace JaldeMex.Tests.Engine
{
    /// <summary>
    /// The release-notes button of the desktop installer's pages, which opens the folder that GetReleaseNotesPath
    /// answers (the online source is the download server, which CliFixture serves).
    /// </summary>
    [Collection("Engine")]
    public class ReleaseNotesTests : IClassFixture<CliFixture>
    {
        private readonly EngineFixture _fixture;

        public ReleaseNotesTests(EngineFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void ReleaseNotesFolderHoldsTheSelectedVersionsNotesFromTheServerAndFromAFolderSource()
        {
            string notes = File.ReadAllText(Path.Combine(_fixture.ServerPath, "SampleSuite", "ReleaseNotes", "2.1.0_en.html"));
            foreach (bool online in new[] { true, false })
            {
                var facade = _fixture.NewFacade();
                facade.UpdateProductList(online ? facade.GetDefaultPath().LocalPath : _fixture.ServerPath);
                var version = facade.GetAvailableVersions("SampleSuite").First(v => v.Version == "2.1.0");
                facade.CreateService(version.Label, version.Id);

                string folder = facade.GetReleaseNotesPath();

                Assert.Equal(new[] { "2.1.0_en.html" }, Directory.GetFiles(folder).Select(Path.GetFileName));
                Assert.Equal(notes, File.ReadAllText(Path.Combine(folder, "2.1.0_en.html")));
                Directory.Delete(folder, true);
            }
        }
    }
}
