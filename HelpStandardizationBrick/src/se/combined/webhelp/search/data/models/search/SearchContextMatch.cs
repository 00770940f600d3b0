/*
 * Records a piece of context text and a match count. The count is an int, so it is always written,
 * even when it is zero.
 */
using Newtonsoft.Json;

namespace se.combined.webhelp.search.data.models.search
{
    public class SearchContextMatch
    {
        [JsonProperty("cx", NullValueHandling = NullValueHandling.Ignore)]
        public string Context { get; set; }

        [JsonProperty("i", NullValueHandling = NullValueHandling.Ignore)]
        public int MatchCount { get; set; }
    }
}
