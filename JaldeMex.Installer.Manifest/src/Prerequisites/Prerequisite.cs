/*
 * Maps an XML element to a prerequisite identified only by its Name attribute, through
 * XmlSerializer.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace JaldeMex.Installer.Manifest.Prerequisites
{
    /// <summary>
    /// Only Name is mapped, so the serializer ignores any other attributes or child elements.
    /// </summary>
    public class Prerequisite
    {
        /// <summary>
        /// Name of the package.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name { get; set; }
    }
}
