/*
 * Extends ProductVersionInformation with a specification file, a buildNr attribute and repeated
 * per-language release notes.
 */
namespace JaldeMex.Installer.Manifest.AddOn
{
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    public class AddOnVersion : ProductVersionInformation
    {    
        [XmlElement("AddOnSpecificationFile")]
        public AddOnSpecificationFile AddOnSpecificationFile { get; set; }

        /// <summary>
        /// Kept as a string, so build numbers are not parsed or checked as numbers on load.
        /// </summary>
        [XmlAttribute("buildNr")]
        public string Build { get; set; }

        //the release notes of the add-on version, one per language
        [XmlElement("AddOnReleaseNote")]
        public System.Collections.Generic.List<ElementFileWithLang> AddOnReleaseNote { get; set; }
    }
}
