/*
 * Combines several search data files into one JavaScript file that calls SE_LoadSearchInformation
 * when the page is ready. Merging first renumbers every topic across all inputs so that keys from
 * different files cannot collide, and moves each match onto its topic's new key. Only after that
 * are helps, words and stop words combined. The renumbering changes the deserialized objects in
 * place.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using se.combined.webhelp.search.data.models.search;
using se.combined.webhelp.utilities.extensions;
using Newtonsoft.Json;

namespace se.combined.webhelp.search.filesystem.compression
{
    public class SearchCompressor
    {
        public void Bundle(IEnumerable<string> filenames, string targetFileName)
        {
            string targetDir = Path.GetDirectoryName(targetFileName);
            if (!Directory.Exists(targetDir))
            {
                Directory.CreateDirectory(targetDir);
            }

            if (File.Exists(targetFileName))
            {
                File.Delete(targetFileName);
            }

            // ToArray loads each file once. IncrementHelpTopicCounter changes these objects, and a
            // lazy sequence would deserialize fresh copies and lose those changes.
            SearchInformation[] searchInfoArray = Deserialize(filenames).ToArray();
            searchInfoArray = searchInfoArray.Where(x => x != null).ToArray();

            SearchInformation merged = Merge(searchInfoArray);
            File.WriteAllText(targetFileName, BuildJavaScript(Serialize(merged)), Encoding.UTF8);
        }

        private SearchInformation Merge(IEnumerable<SearchInformation> searchInfo)
        {
            // Renumbering has to come first, because the word merge compares matches by their new
            // Key.
            IncrementHelpTopicCounter(searchInfo);

            return new SearchInformation()
            {
                HelpInfo = searchInfo.SelectMany(x => x.HelpInfo).DistinctObjects(c => c.HelpId).ToArray(),
                SearchWords = Merge(searchInfo.Where(c => c.SearchWords != null).SelectMany(c => c.SearchWords)).ToArray(),
                StopWords = Merge(searchInfo.Where(c => c.StopWords != null).SelectMany(c => c.StopWords)).ToArray(),
            };
        }

        private void IncrementHelpTopicCounter(IEnumerable<SearchInformation> searchInfo)
        {
            // Numbering starts at 1 and runs across all files in order. For example, topic keys 1
            // and 2 in the first file and 1 in the second become 1, 2 and 3. The second file's
            // matches with key 1 then get OrgId 3.
            int counter = 1;
            foreach (var info in searchInfo)
            {
                // This query is lazy and covers only this file's words. It is re-evaluated for
                // each topic and never reaches another file's matches.
                IEnumerable<SearchMatch> allMatches = (info.SearchWords ?? Enumerable.Empty<SearchWord>()).SelectMany(x => x.Matches);
                foreach (SearchHelpInfo helpinfo in info.HelpInfo)
                {
                    if (helpinfo.ReferenceInfo != null)
                    {
                        foreach (SearchHelpTopic reference in helpinfo.ReferenceInfo)
                        {
                            // The new number goes to OrgId rather than Key. Rewriting Key at this
                            // point could make a match equal a later topic's old key and move it
                            // twice.
                            foreach (SearchMatch m in allMatches.Where(c => c.Key == reference.Key))
                            {
                                m.OrgId = counter;
                            }
                            reference.Key = counter++;
                        }
                    }
                }
            }

            // Keys are copied back only after every topic has been numbered. A match whose topic
            // was never found keeps OrgId 0 and ends up with Key 0.
            foreach (SearchMatch m in searchInfo.Where(x => x.SearchWords != null).SelectMany(x => x.SearchWords.SelectMany(y => y.Matches)))
            {
                m.Key = m.OrgId;
            }
        }

        private IEnumerable<SearchWord> Merge(IEnumerable<SearchWord> wordLists)
        {
            // Groups words with the same text across all files into one SearchWord. Their combined
            // matches pass through DistinctObjects on Key, and the words are then sorted by text.
            var query = from w in wordLists
                        group w by w.Word into g
                        select new SearchWord(g.Key)
                        {
                            Matches = Merge(g.SelectMany(y => y.Matches))
                        };

            return query.OrderBy(c => c.Word);
        }

        private IEnumerable<SearchMatch> Merge(IEnumerable<SearchMatch> matches)
        {
            return matches.DistinctObjects(c => c.Key);
        }

        private IEnumerable<SearchStopWord> Merge(IEnumerable<SearchStopWord> stopWords)
        {
            return stopWords.DistinctObjects(c => c.Word);
        }

        private string BuildJavaScript(string jsonData)
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("$(document).ready(");
            script.AppendLine("   function()");
            script.AppendLine("   {");
            script.AppendLine("       SE_LoadSearchInformation(");
            script.Append(jsonData);
            script.AppendLine();
            script.AppendLine("       );");
            script.AppendLine("   }");
            script.AppendLine(");");
            return script.ToString();
        }

        private string Serialize(SearchInformation searchInfo)
        {
            return JsonConvert.SerializeObject(searchInfo);
        }

        private IEnumerable<SearchInformation> Deserialize(IEnumerable<string> filenames)
        {
            foreach (var searchDataFile in filenames)
            {
                yield return Deserialize(searchDataFile);
            }
        }

        private SearchInformation Deserialize(string searchDataFile)
        {
            // Get serialized search data
            string serializedInfo = string.Empty;
            if (File.Exists(searchDataFile))
            {
                serializedInfo = File.ReadAllText(searchDataFile);
            }

            // Deserialize the search information
            return JsonConvert.DeserializeObject<SearchInformation>(serializedInfo);
        }
    }
}
