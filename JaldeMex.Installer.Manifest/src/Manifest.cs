/*
 * Defines XML-serializable product description types with per-language text, plus a generic helper
 * that writes an object of type T to an XML file and reads one back. GeneralInformation carries
 * translatable Name and Description, which ProductInformation and ProductVersionInformation extend
 * with visibility, id, status and rating. TranslatableElement picks a text for a language with a
 * fallback. GenericSerializer keeps one lazily built serializer per T for writing, while reading
 * builds a serializer for the type the caller passes.
 */
#region using
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Xml.Xsl;
using JaldeMex.Installer.Cryptography;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Security.Policy;
using System.Linq;
#endregion

namespace JaldeMex.Installer.Manifest
{
    /* Product Version Info */


    public class ProductInformation : GeneralInformation
    {
		[XmlElement("Visibility")]
		public string Visibility { get; set; }
		[XmlAttribute("id")]
        public string Id { get; set; }
	}

	public class ProductVersionInformation : ProductInformation
	{
		[XmlElement("Status")]
		public string Status { get; set; }
		[XmlElement("Rating")]
		public string Rating { get; set; }
	}

	/// <summary>
	/// A list of per-language texts; the indexer picks one of them for a requested language.
	/// </summary>
	public class TranslatableElement : List<ElementWithLang>
	{
		[XmlIgnore]
		public string this[string expectedLanguage]
		{
			// Falls back in order: exact language match, then "en", then the first entry. Example:
			// entries "en" and "de", request "fr" gives the "en" text. An empty list makes First
			// throw InvalidOperationException.
			get
			{
				var translatedElement = this.FirstOrDefault(element => element.Language == expectedLanguage);
				if(translatedElement == null)
					translatedElement = this.FirstOrDefault(element => element.Language == "en") ?? this.First();

				return translatedElement.Text;
			}
		}

		[XmlAnyElement]
        public List<XmlElement> Translations { get; set; }
	}

	public class GeneralInformation
	{
		[XmlElement("Name")]
		public TranslatableElement Name { get; set; }
		[XmlElement("Description")]
		public TranslatableElement Description { get; set; }
	}

	public class ProductLanguages
	{
		[XmlElement("Language")]
        public List<ValviliaPackage.ProductLanguage> Languages { get; set; }
	}

	public class ElementWithFile
    {
        [XmlAttribute(AttributeName = "file")]
        public string File { get; set; }
        [XmlAttribute(AttributeName = "size")]
        public string Size { get; set; }
    }

	public class ElementFileWithLang
	{
        [XmlAttribute(AttributeName = "file")]
        public string File { get; set; }
        [XmlAttribute(AttributeName = "lang")]
        public string Language { get; set; }
        [XmlAttribute(AttributeName = "size")]
        public string Size { get; set; }
    }

    public class Icon : ElementWithFile
    {
    }

	public class ElementWithLang
	{
		[XmlAttribute("lang")]
		public string Language { get; set; }
		[XmlText]
		public string Text { get;set; }
    }

	public class ElementWithMinVersion
	{
		[XmlAttribute(AttributeName = "minVersion")]
        public string MinVersion { get; set; }
	}


    public class GenericSerializer<T>
    {
        /// <summary>
        /// One serializer per closed type T, built on first use by the property below and reused by
        /// every later WriteManifestToFile call for that T.
        /// </summary>
        public static XmlSerializer _xmlSerializer;
        private static XmlSerializer XmlSerializer
        {
            get
            {
                return _xmlSerializer ?? (_xmlSerializer = new XmlSerializer(typeof(T)));
            }
        }

        /// <summary>
        /// FileMode.Create replaces an existing file; output is indented and uses the system
        /// default encoding.
        /// </summary>
        public static void WriteManifestToFile(T dataToSerialize, string filePath)
        {
            using(var outputStream = File.Open(filePath, FileMode.Create, FileAccess.ReadWrite))
            {
                using(var writer = new XmlTextWriter(outputStream, Encoding.Default))
                {
                    writer.Formatting = Formatting.Indented;
                    XmlSerializer.Serialize(writer, dataToSerialize);
                }
            }
        }

        /// <summary>
        /// Deserializes with a serializer for the given type rather than for T, so a type derived
        /// from T can be read and returned as T. Comments, processing instructions and whitespace
        /// are skipped. Any failure is caught, including a missing file, malformed XML or a result
        /// not castable to T, and default(T) is returned, which is null for reference types.
        /// </summary>
        public static T ReadManifestFromFile(string filePath, Type type)
        {
            StreamReader reader = null;

            XmlReaderSettings settings = new XmlReaderSettings
            {
                IgnoreComments = true,
                IgnoreProcessingInstructions = true,
                IgnoreWhitespace = true
            };

            XmlReader xmlReader = null;
            T data = default(T);

            try
            {
                reader = new StreamReader(filePath);

                var xmlSerializer = new XmlSerializer(type);
                xmlReader = XmlReader.Create(reader, settings);

                data = (T)xmlSerializer.Deserialize(xmlReader);
            }
            catch (Exception) { }
            finally
            {
                if (xmlReader != null)
                    xmlReader.Close();

                if (reader != null)
                    reader.Close();
            }

            return data;
        }
    }
}   
