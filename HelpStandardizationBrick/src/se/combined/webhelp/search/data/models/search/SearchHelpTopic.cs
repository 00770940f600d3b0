/*
 * Describes one topic of a help. Only Key, Title, Reference, Content and Context reach the JSON;
 * OutId and HelpId stay in memory. SearchCompressor overwrites Key when it renumbers topics across
 * merged files.
 */
using Newtonsoft.Json;

namespace se.combined.webhelp.search.data.models.search
{
    public class SearchHelpTopic
    {
        [JsonProperty("id")]
        public int Key { get; set; }

        [JsonIgnore]
        public string OutId { get; set; }

        [JsonIgnore]
        public string HelpId { get; set; }

        [JsonProperty("ttl")]
        public string Title { get; set; }

        [JsonProperty("tpc")]
        public string Reference { get; set; }

        [JsonProperty("ct")]
        public string Content { get; set; }

        [JsonProperty("cx")]
        public string Context { get; set; }
    }
}
