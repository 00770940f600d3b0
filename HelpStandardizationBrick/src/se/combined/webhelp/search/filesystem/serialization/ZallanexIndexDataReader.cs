using System.Collections.Generic;
using System.Linq;
using se.combined.webhelp.search.data.models.index;
using se.combined.webhelp.utilities.extensions;

namespace se.combined.webhelp.search.filesystem.serialization
{
    /// <summary>
    /// Joins the keyword-index data of several help packages into one index.
    /// </summary>
    public class ZallanexIndexDataReader
    {
        /// <summary>
        /// Help packages are kept once per HelpId. Entries with the same key are joined (their
        /// topic references and sub-entries merged the same way), then all entries are grouped
        /// again by the grouping rules, groups sorted by the group comparer and entries by key.
        /// </summary>
        public IndexInformation Merge(IEnumerable<IndexInformation> indexInformations)
        {
            var infos = indexInformations.ToArray();

            var entries = MergeEntries(infos
                .Where(x => x.IndexGroups != null)
                .SelectMany(x => x.IndexGroups)
                .Where(g => g?.IndexEntries != null)
                .SelectMany(g => g.IndexEntries));

            var groups = entries
                .GroupBy(e => new IndexEntryGroupingRules(e))
                .Select(g => new IndexEntryGroup
                {
                    GroupName = g.Key.GroupName,
                    IndexEntries = g.OrderBy(e => e.Key).ToList()
                })
                .OrderBy(g => g, new IndexEntryGroupComparer())
                .ToList();

            return new IndexInformation
            {
                HelpInfo = infos.Where(x => x.HelpInfo != null).SelectMany(x => x.HelpInfo).DistinctObjects(h => h.HelpId).ToList(),
                IndexGroups = groups
            };
        }

        private static List<IndexEntry> MergeEntries(IEnumerable<IndexEntry> entries)
        {
            return entries
                .Where(e => e?.Key != null)
                .GroupBy(e => e.Key)
                .Select(g => new IndexEntry
                {
                    Key = g.Key,
                    ReferenceInfo = g.SelectMany(e => e.ReferenceInfo).DistinctObjects(r => r.Key + "#" + r.Anchor).ToList(),
                    SubEntries = MergeEntries(g.SelectMany(e => e.SubEntries)).OrderBy(e => e.Key).ToList()
                })
                .ToList();
        }
    }
}
