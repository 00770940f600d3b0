using Newtonsoft.Json;

namespace se.combined.webhelp.search.data.models.index
{
	/// <summary>
	/// The topics of the manual/Help
	/// </summary>
	public class IndexHelpTopic
	{		
		/// <summary>
		/// Key for referring to this Topic
		/// </summary>
		[JsonProperty("id")]
		public string Key { get; set; }
		
		/// <summary>
		/// Key of the help/product
		/// </summary>
		[JsonIgnore]
		public string HelpId { get; set; }

		/// <summary>
		/// Title of the topic
		/// </summary>
		[JsonProperty("ttl")]
		public string Title { get; set; }

		/// <summary>
		/// Reference URL to the Topic
		/// </summary>
		[JsonProperty("tpc")]
		public string Reference { get; set; }
	}
}
