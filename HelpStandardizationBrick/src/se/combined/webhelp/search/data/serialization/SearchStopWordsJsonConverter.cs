/*
 * Maps SearchStopWord to and from a plain JSON string value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using se.combined.webhelp.search.data.models.search;
using System;

namespace se.combined.webhelp.search.data.serialization
{
    public class SearchStopWordsJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(SearchStopWord);
        }

        /// <summary>
        /// Reads the current token's value directly. A non-string token such as a number gives a
        /// stop word whose Word is null.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return new SearchStopWord(reader.Value as string);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes Word as a single JSON value, so a null Word becomes JSON null.
            new JValue(((SearchStopWord)value).Word).WriteTo(writer);
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }
    }
}
