using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldeMex.Installer.Manifest.ProductList
{
    //Registry values that the installer writes for a product (under HKEY_LOCAL_MACHINE)
    //used by the element CustomRegistryKeys of a Product
    public class CustomRegistryKeys
    {
        [XmlElement("CustomRegistryKey")]
        public List<CustomRegistryKey> CustomRegistryKey { get; set; }
    }

    public class CustomRegistryKey
    {
        [XmlAttribute(AttributeName = "path")]
        public string Path { get; set; }
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }
        [XmlAttribute(AttributeName = "data")]
        public string Data { get; set; }
    }
}
