using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using se.combined.webhelp.search.data.models.search;
using System;

namespace se.combined.webhelp.search.data.serialization
{
    /// <summary>
    /// Reads and writes a SearchMatch in the compact form [key, scoring] instead of an object.
    /// </summary>
    public class SearchMatchJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(SearchMatch);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Loading match info. A bit clumsy because the data is in the form 
            // [a, b] where a and b are integers
            var value = new SearchMatch() { Key = 0, Scoring = 1 };
            JArray array = null;
            // A token that is not an array, such as an object or a number, makes JArray.Load
            // throw; the default match is returned in that case.
            try
            {
                array = JArray.Load(reader);
            }
            catch
            {
                // If we end up here, the JSON format isn't what we expect, so return the default object
                return value;

            }

            if (array == null)
            {
                // If we end up here, the JSON format isn't what we expect, so return the default object
                return value;
            }

            try
            {
                if (array.Count > 0)
                {
                    value.Key = array[0].ToObject<int>();
                }
            }
            catch
            {
                // If we end up here, the JSON format isn't what we expect, so return the default object
                return value;

            }

            // A one-element array keeps the default scoring of 1.
            try
            {
                if (array.Count > 1)
                {
                    value.Scoring = array[1].ToObject<int>();
                }
            }
            catch
            {
                // If we end up here, the JSON format isn't what we expect, so return the default object
                return value;
            }

            return value;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Only Key and Scoring are written; every other property of the match is dropped.
            JArray array = new JArray(((SearchMatch)value).Key, ((SearchMatch)value).Scoring);
            array.WriteTo(writer);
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
