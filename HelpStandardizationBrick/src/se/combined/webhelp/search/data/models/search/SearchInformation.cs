using System.Collections.Generic;
using Newtonsoft.Json;

namespace se.combined.webhelp.search.data.models.search
{
    public class SearchInformation
    {
        /// <summary>
        /// HelpInfo starts as an empty list, so data without "helps" still has a list. SearchWords
        /// and StopWords stay null when they are absent, which is why SearchCompressor checks them
        /// before use.
        /// </summary>
        public SearchInformation()
        {
            HelpInfo = new List<SearchHelpInfo>();
        }

        [JsonProperty("helps", NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<SearchHelpInfo> HelpInfo { get; set; }

        [JsonProperty("words", NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<SearchWord> SearchWords { get; set; }

        [JsonProperty("stopwords", NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<SearchStopWord> StopWords { get; set; }
    }
}
