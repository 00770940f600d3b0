using System.Collections.ObjectModel;

namespace HelpStandardizationBrick.SiteMapHelpers
{
    /// <summary>
    /// The help structure (folders and books) of one language of the sitemap.
    /// </summary>
    public class LanguageCollectionOfHelpStructs
    {
        public string Language { get; set; }

        public ObservableCollection<HelpStructItem> HelpStruct { get; set; }
    }
}
