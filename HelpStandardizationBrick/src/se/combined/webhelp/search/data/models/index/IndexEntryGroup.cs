/*
 * Pairs a group name ("ix") with its index entries ("idx"). Both keys are written even when the
 * value is null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace se.combined.webhelp.search.data.models.index
{
    public class IndexEntryGroup
    {
        [JsonProperty("ix")]
        public string GroupName { get; set; }

        [JsonProperty("idx")]
        public IEnumerable<IndexEntry> IndexEntries { get; set; }
    }
}
