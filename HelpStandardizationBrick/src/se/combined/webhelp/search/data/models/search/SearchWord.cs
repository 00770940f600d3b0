/*
 * Holds one indexed word and the matches that point from it to topics. The matches live in a
 * private List that is created on first use. The getter, AddMatch and ClearMatches all work on
 * that same list, and Json.NET leaves out "m" when it is empty.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace se.combined.webhelp.search.data.models.search
{
    public class SearchWord
    {
        private List<SearchMatch> _matches;

        public SearchWord()
        {
        }

        public SearchWord(string word)
        {
            this.Word = word;
        }

        public SearchWord(string word, IEnumerable<SearchMatch> matches)
        {
            this.Word = word;
            if (matches != null)
            {
                this._matches = matches.ToList();
            }
        }

        [JsonProperty("w", NullValueHandling = NullValueHandling.Ignore)]
        public string Word { get; set; }

        [JsonProperty("m", NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<SearchMatch> Matches
        {
            get
            {
                if (_matches == null)
                {
                    _matches = new List<SearchMatch>();
                }

                return this._matches;
            }
            // A null assignment is ignored and keeps the current list. Any other value is copied
            // with ToList, so later changes to the source do not reach this word.
            set
            {
                if (value != null)
                {
                    this._matches = value.ToList();
                }
            }
        }

        public bool ShouldSerializeMatches()
        {
            return this.Matches.Any();
        }

        public void AddMatch(SearchMatch match)
        {
            if (_matches == null)
            {
                _matches = new List<SearchMatch>();
            }

            _matches.Add(match);
        }

        public void AddMatch(IEnumerable<SearchMatch> matches)
        {
            if (_matches == null)
            {
                _matches = new List<SearchMatch>();
            }
            // AddRange throws on a null sequence, whereas the constructor simply skips a null one.
            _matches.AddRange(matches);
        }

        public void ClearMatches()
        {
            if (_matches == null)
            {
                _matches = new List<SearchMatch>();
            }

            _matches.Clear();
        }
    }
}
