/*
 * Holds one step of a help's breadcrumb trail with short JSON keys. "tpc" is left out when
 * Reference is null.
 */
using Newtonsoft.Json;

namespace se.combined.webhelp.search.data.models
{
    public class Breadcrumb
    {
        [JsonProperty("id")]
        public string FolderId { get; set; }

        [JsonProperty("n")]
        public string FolderName { get; set; }

        [JsonProperty("tpc", NullValueHandling = NullValueHandling.Ignore)]
        public string Reference { get; set; }

        [JsonProperty("ttl")]
        public string Title { get; set; }
    }
}
