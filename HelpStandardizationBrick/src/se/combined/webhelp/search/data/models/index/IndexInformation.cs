using System.Collections.Generic;
using Newtonsoft.Json;

namespace se.combined.webhelp.search.data.models.index
{
	/// <summary>
	/// Root of the combined index written to JSON. Null collections are left out of the output
	/// rather than written as null.
	/// </summary>
	public class IndexInformation
	{
    public IndexInformation()
    {
      // Only the help list is created here; IndexGroups stays null until set, so "groups" is
      // omitted when no groups were assigned.
      HelpInfo = new List<IndexHelpInfo>();
    }

		/// <summary>
		/// All the helps that are referenced
		/// </summary>
		[JsonProperty("helps", NullValueHandling = NullValueHandling.Ignore)]
		public IEnumerable<IndexHelpInfo> HelpInfo { get; set; }

		/// <summary>
		/// Grouping of indice
		/// </summary>
		[JsonProperty("groups", NullValueHandling = NullValueHandling.Ignore)]
		public IEnumerable<IndexEntryGroup> IndexGroups { get; set; }
	}
}
