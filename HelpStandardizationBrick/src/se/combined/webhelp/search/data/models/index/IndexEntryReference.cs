using Newtonsoft.Json;
using se.combined.webhelp.utilities.extensions;

namespace se.combined.webhelp.search.data.models.index
{
	/// <summary>
	/// Only Key and Anchor reach the JSON; the help id and layout are folded into the key.
	/// </summary>
	public class IndexEntryReference
	{
		private string _key;

		/// <summary>
		/// Identification of the reference
		/// </summary>
		[JsonProperty("id")]
		public string Key
		{
			get
			{
				// The key is derived once, only when it is unset and both parts are present; later
				// changes to HelpId or FullLayout do not update it.
				if(string.IsNullOrEmpty(_key) && !string.IsNullOrEmpty(HelpId) && !string.IsNullOrEmpty(FullLayout))
				{
					_key = (HelpId + "/" + FullLayout).Shorten();
				}
				return _key;
			}
			set { _key = value; }
		}

		/// <summary>
		/// Identification of the help
		/// </summary>
		[JsonIgnore]
		public string HelpId { get; set; }
		
		/// <summary>
		/// Title of the index entries reference
		/// </summary>
		[JsonIgnore]
		public string Title { get; set; }

		/// <summary>
		/// Relative url reference to the topic
		/// </summary>
		[JsonIgnore]
		public string Reference {
			// With a null Anchor the result still ends in "#".
			get { return FullLayout + "#" + Anchor; }
		}

		/// <summary>
		/// Full layout package reference of the topic
		/// </summary>
		[JsonIgnore]
		public string FullLayout { get; set; }

		/// <summary>
		/// Anchor of the topic
		/// </summary>
		[JsonProperty("a")]
		public string Anchor { get; set; }
	}
}
