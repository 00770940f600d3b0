/*
 * Represents an index entry as a tree: an entry has a key, the topics it points to and nested
 * sub-entries of the same type. Both collections are created empty on first read, so callers never
 * get null from them. The ShouldSerialize methods make Json.NET drop "tpcs" or "idx" whenever the
 * matching collection is empty.
 */
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace se.combined.webhelp.search.data.models.index
{
    public class IndexEntry
    {
        private IEnumerable<IndexEntryReference> _referenceInfo;
        private IEnumerable<IndexEntry> _subEntries;

        [JsonProperty("id")]
        public string Key { get; set; }

        [JsonProperty("tpcs", NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<IndexEntryReference> ReferenceInfo
        {
            get
            {
                if (_referenceInfo == null)
                {
                    _referenceInfo = new List<IndexEntryReference>();
                }

                return this._referenceInfo;
            }
            // Null may be assigned here; the next read replaces it with a fresh empty list.
            set
            {
                _referenceInfo = value;
            }
        }

        public bool ShouldSerializeReferenceInfo()
        {
            return ReferenceInfo.Any();
        }

        [JsonProperty("idx", NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<IndexEntry> SubEntries
        {
            get
            {
                if (_subEntries == null)
                {
                    _subEntries = new List<IndexEntry>();
                }

                return _subEntries;
            }
            set
            {
                _subEntries = value;
            }
        }

        public bool ShouldSerializeSubEntries()
        {
            return SubEntries.Any();
        }
    }
}
