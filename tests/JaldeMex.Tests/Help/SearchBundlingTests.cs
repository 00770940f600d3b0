using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using se.combined.webhelp.search.data.models.index;
using se.combined.webhelp.search.data.models.search;
using se.combined.webhelp.search.filesystem.compression;
using Xunit;

namespace JaldeMex.Tests.Help
{
    /// <summary>
    /// Bundling the search and keyword-index data of the two English sample books.
    /// </summary>
    public class SearchBundlingTests : IDisposable
    {
        private readonly string _target = Path.Combine(Path.GetTempPath(), "helpbundle-" + Guid.NewGuid().ToString("N"));
        private readonly string _books = Path.Combine(HelpStandardizationTests.FindSampleHelpSource(), "source", "SampleSuite", "V2.1", "en");

        public void Dispose()
        {
            if (Directory.Exists(_target)) Directory.Delete(_target, true);
        }

        /// <summary>The JSON passed to the loader function: line 5 of the bundled script.</summary>
        private static T ReadBundle<T>(string file)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllLines(file)[4]);
        }

        [Fact]
        public void SearchDataOfTwoBooksIsMergedWithTopicsRenumbered()
        {
            var target = Path.Combine(_target, "search.js");

            new SearchCompressor().Bundle(new[] { "BookA", "BookB" }.Select(b => Path.Combine(_books, b, "search.json")), target);

            var merged = ReadBundle<SearchInformation>(target);
            Assert.Equal(new[] { 1, 2, 3, 4 }, merged.HelpInfo.SelectMany(h => h.ReferenceInfo).Select(t => t.Key));
            // "install" is word 1 of book A (topic 1) and word 2 of book B (its topics 2 and 1, now 4 and 3)
            Assert.Equal(new[] { 1, 4, 3 }, merged.SearchWords.Single(w => w.Word == "install").Matches.Select(m => m.Key));
            Assert.Equal(new[] { "install", "project", "runtime" }, merged.SearchWords.Select(w => w.Word));
            Assert.Single(merged.StopWords);
        }

        [Fact]
        public void IndexEntriesOfTwoBooksAreJoinedByKeyAndGrouped()
        {
            var target = Path.Combine(_target, "index.js");

            new IndexGroupCompressor().Bundle(new[] { "BookA", "BookB" }.Select(b => Path.Combine(_books, b, "index.json")), target);

            var merged = ReadBundle<IndexInformation>(target);
            Assert.Equal(new[] { "I", "P", "R" }, merged.IndexGroups.Select(g => g.GroupName));
            var installation = merged.IndexGroups.First().IndexEntries.Single();
            Assert.Equal(new[] { "BookA-1", "BookB-2" }, installation.ReferenceInfo.Select(r => r.Key));
            Assert.Equal(2, merged.HelpInfo.Count());
        }
    }
}
