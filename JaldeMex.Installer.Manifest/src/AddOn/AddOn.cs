/*
 * Extends ProductInformation with an AddOnVersionList child element, mapped for XmlSerializer.
 */
using System.Xml.Serialization;

namespace JaldeMex.Installer.Manifest.AddOn
{
    public class AddOn : ProductInformation
    {
        [XmlElement("AddOnVersionList")]
        public AddOnVersionListElement AddOnVersionList { get; set; }
    }


}
