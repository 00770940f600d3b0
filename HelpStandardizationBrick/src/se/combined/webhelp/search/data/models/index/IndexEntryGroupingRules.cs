/*
 * Assigns an index entry to a heading group, computed once from its key, and treats two instances
 * as equal when their group names match. The key has quote and prime characters stripped, and its
 * first remaining character is upper-cased and classified as a symbol, a number, a character above
 * 255 kept as it is, or a Latin-1 letter folded to its unaccented base. A null entry and a key
 * that becomes empty each get their own fixed name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using se.combined.webhelp.utilities.extensions;

namespace se.combined.webhelp.search.data.models.index
{
    public class IndexEntryGroupingRules {
        public const string SYMBOLS_GROUP_NAME = "[&!?]";
        public const string NUMBERS_GROUP_NAME = "[0-9]";

        public IndexEntryGroupingRules(IndexEntry entry) {
            this.Entry = entry;
            // Entry must be assigned before this call because BuildGroupName reads it; the name is
            // never recomputed afterwards.
            this.GroupName = this.BuildGroupName();
        }

        public string GroupName { get; }

        public IndexEntry Entry { get; }

        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            if (obj.GetType() != this.GetType()) {
                return false;
            }
            return this.Equals((IndexEntryGroupingRules) obj);
        }

        /// <summary>
        /// Only GroupName is compared, so instances wrapping different entries, such as "Apple" and
        /// "Ánfora", are equal and share a hash code.
        /// </summary>
        protected bool Equals(IndexEntryGroupingRules other) {
            return this.GroupName.Equals(other.GroupName);
        }

        public override int GetHashCode() {
            return this.GroupName.GetHashCode();
        }

        private string BuildGroupName() {
            if (this.Entry == null) {
                return "_null_";
            }
            // Adds U+2018–U+201F (curly quotes) and U+2032–U+2037 (primes) to the straight quotes,
            // so a key such as "'Alpha" is grouped under A instead of the symbols group.
            var charsToRemove = new List<char>("'\"′".ToCharArray());
            charsToRemove.AddRange(this.BuildUnicodeCharacterList(8216, 8223));
            charsToRemove.AddRange(this.BuildUnicodeCharacterList(8242, 8247));
            var entryWithFuzzyCharactersRemoved = this.Entry.Key.Replace(charsToRemove, "");
            if (String.IsNullOrEmpty(entryWithFuzzyCharactersRemoved)) {
                return "_empty_";
            }

            // Only the first character of the upper-cased key is used, so a lowercase 'b' lands in
            // the same group as 'B'.
            var firstChar = entryWithFuzzyCharactersRemoved.ToUpper().ToArray().FirstOrDefault();
            // Symbols are tested first; IsInSymbolRange excludes digits itself, because '0'–'9'
            // lie below 'A' and would otherwise count as symbols.
            if (this.IsInSymbolRange(firstChar)) {
                return SYMBOLS_GROUP_NAME;
            }
            if (this.IsInNumericRange(firstChar)) {
                return NUMBERS_GROUP_NAME;
            }
            // A letter outside Latin-1 is its own group, for example Cyrillic 'Д' gives "Д".
            if (firstChar > 255) {
                return firstChar.ToString().ToUpper();
            }
            // Plain A–Z pass through unchanged, while an accented letter is folded, for example
            // 'Ü' (0xDC) gives "U".
            return this.BuildGroupNameForANSIChars(firstChar).ToString();
            
        }

        /// <summary>
        /// Both bounds are inclusive, and the characters are produced lazily as they are
        /// enumerated.
        /// </summary>
        private IEnumerable<char> BuildUnicodeCharacterList(int from, int to) {
            for (int i = from; i <= to; i++) {
                yield return (char) i;
            }
        }

        /*
         * Maps accented ANSI characters to their unaccented equivalent so that
         * they are grouped together with it.
         *
         * We test the characters using hex data and use the following code ranges:
         *  0xC0-0xC6, 0xE0-0xE6 = A
         *  0xC7, 0xE7 = C
         *  0xC8-0xCB, 0xE8-0xEB = E
         *  0xCC-0xCF, 0xEC-0xEF = I
         *  0xD0, 0xF0 = D
         *  0xD1, 0xF1 = N
         *  0xD2-0xD6, 0xF2-0xF6 = O
         *  0xD9-0xDC, 0xF9-0xFC = U
         */
        private char BuildGroupNameForANSIChars(char groupName) {
            if ((groupName >= 0xC0 && groupName <= 0xC6) || (groupName >= 0xE0 && groupName <= 0xE6)) {
                return 'A';
            }
            if (groupName == 0xC7 || groupName == 0xE7) {
                return 'C';
            }
            if ((groupName >= 0xC8 && groupName <= 0xCb) || (groupName >= 0xE8 && groupName <= 0xEB)) {
                return 'E';
            }
            if ((groupName >= 0xCC && groupName <= 0xCF) || (groupName >= 0xEC && groupName <= 0xEF)) {
                return 'I';
            }
            if (groupName == 0xD0 || groupName == 0xF0) {
                return 'D';
            }
            if (groupName == 0xD1 || groupName == 0xF1) {
                return 'N';
            }
            if ((groupName >= 0xD2 && groupName <= 0xD6) || (groupName >= 0xF2 && groupName <= 0xF6)) {
                return 'O';
            }
            if ((groupName >= 0xD9 && groupName <= 0xDC) || (groupName >= 0xF9 && groupName <= 0xFC)) {
                return 'U';
            }
            return groupName;
        }

        /// <summary>
        /// Any non-digit below 'A' counts as a symbol, as do the gaps between 'Z' and 'a' and
        /// between 'z' and 0xC0, and 0x2001–0x2BFE; for example '#' gives "[&amp;!?]".
        /// </summary>
        private bool IsInSymbolRange(char groupName) {
            if (Char.IsSymbol(groupName)) {
                return true;
            }
            if (this.IsInNumericRange(groupName)) {
                return false;
            }
            if (groupName < 'A') {
                return true;
            }
            if (groupName > 'Z' && groupName < 'a') {
                return true;
            }
            if (groupName > 'z' && groupName < 0xC0) {
                return true;
            }
            if (groupName > 0x2000 && groupName < 0x2BFF) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Char.IsNumber also accepts characters such as '½', so these go to the numbers group
        /// rather than the symbols group.
        /// </summary>
        private bool IsInNumericRange(char groupName) {
            return Char.IsNumber(groupName);
        }
    }
}
