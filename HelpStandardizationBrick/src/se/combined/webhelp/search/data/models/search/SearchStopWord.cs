/*
 * Wraps one stop word, which its converter reads and writes as a bare JSON string instead of an
 * object.
 */
using Newtonsoft.Json;

namespace se.combined.webhelp.search.data.models.search
{
    [JsonConverter(typeof(se.combined.webhelp.search.data.serialization.SearchStopWordsJsonConverter))]
    public class SearchStopWord
    {
        public SearchStopWord(string word)
        {
            this.Word = word;
        }

        [JsonProperty("w", NullValueHandling = NullValueHandling.Ignore)]
        public string Word { get; set; }
    }
}
