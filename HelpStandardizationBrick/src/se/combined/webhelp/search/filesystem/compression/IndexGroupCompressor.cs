/*
 * Combines several index data files into one JavaScript file. Bundle reads each JSON file into an
 * IndexInformation and drops those that came back null. It then hands the rest to
 * ZallanexIndexDataReader.Merge. The merged result is written as JSON wrapped in a jQuery
 * document-ready call to SE_LoadIndexInformation.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using se.combined.webhelp.search.data.models.index;
using se.combined.webhelp.search.filesystem.serialization;
using Newtonsoft.Json;

namespace se.combined.webhelp.search.filesystem.compression
{
    public class IndexGroupCompressor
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

            IEnumerable<IndexInformation> indexInformations = DeserializeIndex(filenames);
            // ToArray reads every file once at this point. The deserializing sequence is lazy, so
            // without it each enumeration would read the files again.
            indexInformations = indexInformations.Where(x => x != null).ToArray();

            ZallanexIndexDataReader reader = new ZallanexIndexDataReader();
            IndexInformation merged = reader.Merge(indexInformations);

            File.WriteAllText(targetFileName, BuildJavaScript(SerializeIndex(merged)), Encoding.UTF8);
        }

        public string SerializeIndex(IndexInformation indexInformation)
        {
            return JsonConvert.SerializeObject(indexInformation);
        }

        private IEnumerable<IndexInformation> DeserializeIndex(IEnumerable<string> filenames)
        {
            foreach (var indexDataFile in filenames)
            {
                yield return DeserializeIndex(indexDataFile);
            }
        }

        /// <summary>
        /// A missing file leaves the text empty, for which Json.NET returns null. Bundle then
        /// filters that entry out, so absent files are skipped instead of causing a failure.
        /// </summary>
        private IndexInformation DeserializeIndex(string indexDataFile)
        {
            // Get serialized index data
            string serializedInfo = string.Empty;
            if (File.Exists(indexDataFile))
            {
                serializedInfo = File.ReadAllText(indexDataFile);
            }

            // Deserialize the index information
            return JsonConvert.DeserializeObject<IndexInformation>(serializedInfo);
        }

        /// <summary>
        /// Builds a script whose only job is to pass the JSON, as an object literal, to
        /// SE_LoadIndexInformation once the page is ready.
        /// </summary>
        private string BuildJavaScript(string jsonData)
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("$(document).ready(");
            script.AppendLine("   function()");
            script.AppendLine("   {");
            script.AppendLine("       SE_LoadIndexInformation(");
            script.Append(jsonData);
            script.AppendLine();
            script.AppendLine("       );");
            script.AppendLine("   }");
            script.AppendLine(");");
            return script.ToString();
        }
    }
}
