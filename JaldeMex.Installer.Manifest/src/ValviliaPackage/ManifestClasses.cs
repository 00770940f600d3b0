using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using JaldeMex.Installer.Cryptography;
using System.ComponentModel;

namespace JaldeMex.Installer.Manifest.ValviliaPackage
{
    //the Requires-Node can be either one of "AND/OR"
    //"AND": every subnode must be fullfilled
    //"OR":  one subnode must be fullfilled
    //if the Requires Node is used to describe an ValviliaPackage
    // Product/Valvilia must be used
    // if the Requires Node is used to describe a Secoset
    // ValviliaPackage/CompValviliaPackage must be used
    public class Requires
    {
        /// <summary>
        /// A fresh instance starts as unknown so that Validate rejects a manifest whose type
        /// attribute was never set.
        /// </summary>
        public Requires() { RequiresType = RequiresType.unknown; }
        //The type
        [XmlAttribute("type")]
        public RequiresType RequiresType { get; set; }

        //the subNodes in case of usage in ValviliaPackageManifest
        [XmlElement("Product")]
        public List<RequiresEntry> RequiresProduct { get; set; }

        //the subnodes in case of usage in ValviliaSetManifest
        [XmlElement("Valvilia")]
        public List<RequiresEntry> RequiresValvilia { get; set; }

        /// <summary>
        /// Checks the type, then that exactly one of the Product or Valvilia lists is non-empty, then
        /// validates every entry; throws on the first failure.
        /// </summary>
        public void Validate()
        {
            if (RequiresType == RequiresType.unknown)
            {
                throw new Exception("Requires/Type must be all or any");
            }

            if ((RequiresProduct == null || RequiresProduct.Count == 0) && (RequiresValvilia == null || RequiresValvilia.Count == 0))
            {
                throw new Exception("Requires must have at least one subnode of Type Valvilia or Product");
            }

            // Both lists filled is rejected even when each entry would be valid on its own.
            if ((RequiresProduct != null && RequiresProduct.Count != 0) && (RequiresValvilia != null && RequiresValvilia.Count != 0))
            {
                throw new Exception("Requires must not have mixed subnodes of Type Valvilia or Product");
            }

            if (RequiresProduct != null)
            {
                foreach (RequiresEntry requiresProduct in RequiresProduct)
                {
                    requiresProduct.Validate();
                }
            }
            if (RequiresValvilia != null)
            {
                foreach (RequiresEntry requiresValvilia in RequiresValvilia)
                {
                    requiresValvilia.Validate();
                }
            }
        }
    }

    public class RequiresEntry
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        // writes the string value of the property MinVersion
        // is used within the XmlSerializer class
        [XmlAttribute("MinVersion")]
        public string XmlMinVersion
        {
            // A null MinVersion is written as an empty attribute value rather than being left out.
            get
            {
                return (null != MinVersion) ? MinVersion.ToString() : string.Empty;
            }
            set
            {
                // An empty or missing attribute leaves MinVersion as it was; a malformed string
                // throws from the Version constructor during deserialization.
                if (!string.IsNullOrEmpty(value))
                {
                    MinVersion = new Version(value);
                }
            }
        }

        [XmlIgnore]
        public Version MinVersion { get; set; }

        //writes the string value of the property MaxVersion
        // is used within the XmlSerializer class
        [XmlAttribute("MaxVersion")]
        public string XmlMaxVersion
        {
            get
            {
                return (null != MaxVersion) ? MaxVersion.ToString() : string.Empty;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    MaxVersion = new Version(value);
                }
            }
        }

        [XmlIgnore]
        public Version MaxVersion { get; set; }

        /// <summary>
        /// Only Name and MinVersion are required; MaxVersion may stay null.
        /// </summary>
        public void Validate()
        {
            if (string.IsNullOrEmpty(Name))
            {
                throw new Exception("RequiresEntry/Name must not be null or emtpy");
            }

            if (null == MinVersion)
            {
                throw new Exception("RequiresEntry/MinVersion must not be null or emtpy");
            }
        }
    }

    //Used for specifying external dependencies 
    //for ValviliaPackages and ValviliaSets but also for 
    //Devices 
    public class ValviliaFile : ElementWithFile
    {
    }

    //Used for specfying an artefact of an installation
    //with default attribute set
    //Shall be used within the DeviceDescriptionList
    public class SingleArtifact
    {
        [XmlAttribute("type")]
        public string Type { get; set; }

        [XmlAttribute("version")]
        public string Version { get; set; }

        [XmlAttribute("description")]
        public string Description { get; set; }

        [XmlAttribute("artifactPath")]
        public string ArtifactPath { get; set; }

        /// <summary>
        /// Unknown attributes and elements are kept here so they survive a read and write round
        /// trip.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] AnyLeftOverAttributes { get; set; }

        [XmlAnyElement]
        public XmlElement[] AnyLeftOverXmlElement { get; set; }

        /// <summary>
        /// Description is optional; the other three attributes must be non-empty.
        /// </summary>
        public void Validate()
        {
            if (string.IsNullOrEmpty(Type))
            {
                throw new Exception("SingleArtifact/Type must not be null or emtpy");
            }

            if (string.IsNullOrEmpty(Version))
            {
                throw new Exception("SingleArtifact/Version must not be null or emtpy");
            }

            if (string.IsNullOrEmpty(ArtifactPath))
            {
                throw new Exception("SingleArtifact/ArtifactPath must not be null or emtpy");
            }
        }
    }

    //A generic implementation for easily using other languages
    // than english in several parts of an manifest
    // since translation's implementation dictates this structure of xml:
    // <Translations>
    //  <Element Key = "element1">
    //   <en>Translated Text</en>
    //   <de>Übersetzter_Text</de>
    //  </Element>
    //  <Element Key = "element2">
    //   <en>Translated Text</en>
    //   <de>Übersetzter_Text</de>
    //  </Element>
    // </Translations>
    public class Translation
    {
        public Translation()
        {
            Translations = new Dictionary<string, string>();
        }

        // returns the requested translated version if available
        // otherwise the english version
        public string GetTranslation(string Language)
        {
            // Falls back to "en"; if neither the language nor "en" is present, the indexer throws
            // KeyNotFoundException.
            if (this.Translations.ContainsKey(Language))
            {
                return this.Translations[Language];
            }
            else
            {
                return this.Translations["en"];
            }
        }

        //the value of the element
        // e.g. "element1" in the above xml example
        public string Key { get; set; }

        //a list of translated versions of the above "Key"
        // contains the translated text e.g. "Übersetzter_1" or "Translated_1"
        // based on the language specified in the xml
        public Dictionary<string, string> Translations { get; set; }
    }
    //returns the translated values in the structure of the Translation class
    public class Translations
    {
        [XmlAnyElement]
        public List<XmlElement> XmlTranslation { get; set; }

        //returns the translated text for the given Translation.Key and Language
        public string GetTranslation(string Key, string Language)
        {
            // Returns the first match by key, so with duplicate keys only the first counts; an
            // unknown key gives an empty string.
            foreach (Translation translation in Translation)
            {
                if (translation.Key == Key)
                {
                    return translation.GetTranslation(Language);
                }
            }
            return string.Empty;
        }

        [XmlIgnore]
        private List<Translation> _Translation { get; set; }
        [XmlIgnore]
        public List<Translation> Translation
        {
            get
            {
                // Built once from XmlTranslation on first access and cached; later changes to
                // XmlTranslation are not seen unless the setter resets the list.
                if (_Translation == null)
                {
                    _Translation = new List<Translation>();
                    // Throws NullReferenceException if no elements were read, because
                    // XmlTranslation is then null.
                    foreach (XmlElement translatedElement in XmlTranslation)
                    {
                        Translation translation = new Translation();
                        translation.Key = translatedElement.GetAttribute("Key");
                        // Every child node is cast to XmlElement, so a text or comment node
                        // between the language elements throws InvalidCastException.
                        foreach (XmlElement translatedValue in translatedElement.ChildNodes)
                        {
                            // A repeated language element overwrites the earlier one.
                            translation.Translations[translatedValue.Name] = translatedValue.InnerText;
                        }
                        _Translation.Add(translation);
                    }
                }
                return _Translation;
            }
            set { _Translation = value; }
        }

        public void Validate()
        {
            // Reading Translation here builds the cached list, so an empty document fails here or
            // earlier.
            if (Translation == null || Translation.Count == 0)
            {
                throw new Exception("Translations must contain at least one element of type Translation");
            }
        }
    }
}
