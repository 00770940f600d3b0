using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace HelpStandardizationBrick.SiteMapHelpers
{
    /// <summary>
    /// Filters a (cloned) help structure to the items whose name holds the search text.
    /// </summary>
    internal static class SearchLogic
    {
        /// <summary>
        /// Removes, in place, every item that neither matches nor has a matching descendant. A
        /// matching folder keeps all of its children. The comparison ignores case.
        /// </summary>
        internal static void SearchHelpStruct(string searchText, ObservableCollection<HelpStructItem> helpStruct)
        {
            for (var i = helpStruct.Count - 1; i > -1; i--)
            {
                if (!KeepItem(searchText, helpStruct[i]))
                {
                    helpStruct.RemoveAt(i);
                }
            }
        }

        private static bool KeepItem(string searchText, HelpStructItem item)
        {
            if (item.Name != null && item.Name.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            SearchHelpStruct(searchText, item.HelpStructItemChilds);
            return item.HelpStructItemChilds.Any();
        }
    }
}
