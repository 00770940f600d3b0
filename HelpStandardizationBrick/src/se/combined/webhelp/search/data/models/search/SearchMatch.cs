/*
 * Links a word to a topic by key and carries a score. Through SearchMatchJsonConverter it is
 * written as a two-number array [Key, Scoring], so every other property exists only in memory.
 * SearchCompressor uses OrgId as a holding slot while it renumbers topic keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace se.combined.webhelp.search.data.models.search
{
    [JsonConverter(typeof(se.combined.webhelp.search.data.serialization.SearchMatchJsonConverter))]
    public class SearchMatch
    {
        /// <summary>
        /// The value -1 marks a key that was never set, which lets the getter fall back to OutId.
        /// </summary>
        private int _key = -1;
        private IEnumerable<SearchContextMatch> _contextMatches;

        [JsonProperty("id")]
        public int Key
        {
            get
            {
                // The fallback applies only while the key is negative. With _key -1 and OutId 7,
                // the getter stores and returns 7; once Key is set to 0 or more, OutId is ignored.
                if (_key < 0)
                {
                    if (OutId != null)
                    {
                        _key = OutId ?? -1;
                    }
                }

                return _key;
            }
            set
            {
                _key = value;
            }
        }

        [JsonIgnore]
        public string HelpId { get; set; }

        [JsonIgnore]
        public int OrgId { get; set; }

        [JsonIgnore]
        public int? OutId { get; set; }

        [JsonIgnore]
        public string Path { get; set; }

        [JsonIgnore]
        public string Title { get; set; }

        [JsonIgnore]
        public string Content { get; set; }

        [JsonIgnore]
        public string Context { get; set; }

        [JsonProperty("s", NullValueHandling = NullValueHandling.Ignore)]
        public int Scoring { get; set; }

        [JsonIgnore]
        public IEnumerable<SearchContextMatch> ContextMatches
        {
            get
            {
                if (_contextMatches == null)
                {
                    _contextMatches = new List<SearchContextMatch>();
                }
                return this._contextMatches;
            }
            set
            {
                this._contextMatches = value;
            }
        }
    }
}
