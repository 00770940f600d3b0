using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace se.combined.webhelp.search.data.models.index
{
	/// <summary>
	/// Information per Help System indexed
	/// </summary>
	public class IndexHelpInfo
	{
		/// <summary>
		/// Both collections are created lazily by their getters, so reading them never yields null
		/// even after a null is assigned.
		/// </summary>
		private IEnumerable<IndexHelpTopic>	_referenceInfo;

		private IEnumerable<Breadcrumb>	breadcrumbs;

		/// <summary>
		/// Key of the help/product
		/// </summary>
		[JsonProperty("id")]
		public string HelpId { get; set; }

		/// <summary>
		/// Version of the Help/document/SPL-file
		/// </summary>
		[JsonProperty("ver")]
		public string HelpVersion { get; set; }

		/// <summary>
		/// Language of the help/document/SPL-file
		/// </summary>
		[JsonProperty("lng")]
		public string HelpLanguage { get; set; }

		/// <summary>
		/// Title of the product
		/// </summary>
		[JsonProperty("ttl")]
		public string HelpTitle { get; set; }
		
		/// <summary>
		/// Product name
		/// </summary>
		[JsonProperty("n")]
		public string HelpName { get; set; }

		/// <summary>
		/// The Topics within the help/manual
		/// </summary>
		[JsonProperty("tpcs", NullValueHandling = NullValueHandling.Ignore)]
		public IEnumerable<IndexHelpTopic> ReferenceInfo
		{
			// Because the getter never returns null, NullValueHandling.Ignore alone would still
			// write an empty "tpcs" array.
			get { return _referenceInfo ?? (_referenceInfo = new List<IndexHelpTopic>()); }
			set { _referenceInfo = value; }
		}

		/// <summary>
		/// Json.NET calls this by naming convention; returning false drops "tpcs" when there are no
		/// topics, keeping the JSON compact.
		/// </summary>
		public bool ShouldSerializeReferenceInfo()
		{
			return ReferenceInfo.Any();
		}

		/// <summary>
		/// The Breadcrumbs within the help/manual
		/// </summary>
		[JsonProperty("bc", NullValueHandling = NullValueHandling.Ignore)]
		public IEnumerable<Breadcrumb> Breadcrumbs
		{
			// No ShouldSerialize method exists for breadcrumbs, so an empty "bc" array is still
			// written.
			get { return breadcrumbs ?? (breadcrumbs = new List<Breadcrumb>()); }
			set { breadcrumbs = value; }
		}
	}
}
