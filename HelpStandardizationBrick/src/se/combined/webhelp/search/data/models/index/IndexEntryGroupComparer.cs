using System.Collections.Generic;

namespace se.combined.webhelp.search.data.models.index
{
    /// <summary>
    /// Orders index groups by name, placing the symbol and digit groups after the ordinary names.
    /// </summary>
    public class IndexEntryGroupComparer : IComparer<IndexEntryGroup>
    {
        public int Compare(IndexEntryGroup x, IndexEntryGroup y)
        {
            if (x == null && y == null)
            {
                return 0;
            }
            // Null groups sort before all others.
            if (x == null && y != null)
            {
                return -1;
            }
            if (x != null && y == null)
            {
                return 1;
            }

            string gx = x.GroupName;
            if (gx == IndexEntryGroupingRules.SYMBOLS_GROUP_NAME)
            {
                // This character sorts after most group names, so the symbol group sorts after the
                // other groups.
                gx = "ﻼ"; // Unicode defined 'ARABIC LIGATURE LAM WITH ALEF FINAL FORM' (0xFEFC)
            }
            else if (gx == IndexEntryGroupingRules.NUMBERS_GROUP_NAME)
            {
                // This character is one below the symbol group's replacement, so digits come just
                // before symbols.
                gx = "ﻻ"; // Unicode defined 'ARABIC LIGATURE LAM WITH ALEF ISOLATED FORM' (0xFEFB).
            }

            string gy = y.GroupName;
            if (gy == IndexEntryGroupingRules.SYMBOLS_GROUP_NAME)
            {
                gy = "ﻼ"; // Unicode defined 'ARABIC LIGATURE LAM WITH ALEF FINAL FORM' (0xFEFC)
            }
            else if (gy == IndexEntryGroupingRules.NUMBERS_GROUP_NAME)
            {
                gy = "ﻻ"; // Unicode defined 'ARABIC LIGATURE LAM WITH ALEF ISOLATED FORM' (0xFEFB).
            }

            // CompareTo here is culture-sensitive, so the order can differ between cultures.
            return gx.CompareTo(gy);
        }
    }
}
