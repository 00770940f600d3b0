/*
 * Describes one help in the search data: its id, version, language, title, name, topics and
 * breadcrumb trail. Both collections are created empty on first read. That lets SearchCompressor
 * walk ReferenceInfo without getting a null result.
 */
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace se.combined.webhelp.search.data.models.search
{
    public class SearchHelpInfo
    {
        private IEnumerable<SearchHelpTopic> _referenceInfo;
        private IEnumerable<Breadcrumb> breadcrumbs;

        [JsonProperty("id")]
        public string HelpId { get; set; }

        [JsonProperty("ver")]
        public string HelpVersion { get; set; }

        [JsonProperty("lng")]
        public string HelpLanguage { get; set; }

        [JsonProperty("ttl")]
        public string HelpTitle { get; set; }

        [JsonProperty("n")]
        public string HelpName { get; set; }

        [JsonProperty("tpcs", NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<SearchHelpTopic> ReferenceInfo
        {
            get
            {
                if (_referenceInfo == null)
                {
                    _referenceInfo = new List<SearchHelpTopic>();                    
                }

                return this._referenceInfo;
            }
            set
            {
                _referenceInfo = value;
            }
        }

        /// <summary>
        /// Json.NET finds this method by its naming convention and skips "tpcs" when the help has
        /// no topics.
        /// </summary>
        public bool ShouldSerializeReferenceInfo()
        {
            return ReferenceInfo.Any();
        }

        /// <summary>
        /// No ShouldSerialize method exists for this property, so an empty trail is written as an
        /// empty array rather than left out.
        /// </summary>
        [JsonProperty("bc", NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<Breadcrumb> Breadcrumbs
        {
            get
            {
                if (breadcrumbs == null)
                {
                    breadcrumbs = new List<Breadcrumb>();
                }
                return this.breadcrumbs;
            }
            set
            {
                this.breadcrumbs = value;
            }
        }
    }
}
