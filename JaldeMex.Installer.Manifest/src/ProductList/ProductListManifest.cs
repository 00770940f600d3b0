using System;
using System.Xml;
using System.Xml.Serialization;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using JaldeMex.Installer.Manifest.AddOn;

namespace JaldeMex.Installer.Manifest.ProductList
{
    //A single product licensing specific file to be installed directly
    // This usually reference an manifest file
    //used by the element ProductVersionList
    public class ProductVersionListElement : ElementWithFile
    {
    }

    //One of the product supported by the implementation 
    //Each product has a list of one or multiple Versions which might be different
    //from the displayed version
    public class Product : ProductInformation
    {
        /// <summary>
        /// Icon shown for the product in the list.
        /// </summary>
        [XmlElement("Icon")]
        public Icon Icon { get; set; }

        [XmlElement("ProductVersionList")]
        public ProductVersionListElement ProductVersionList { get; set; }

        [XmlElement("SupportedLanguages")]
        public ProductLanguages SupportedLanguages { get; set; }

        [XmlElement("AddOnList")]
        public AddOnListElement AddOnList { get; set; }

        /// <summary>
        /// When left out this stays null.
        /// </summary>
        [XmlElement("CustomInstallationFolder")]
        public string CustomInstallationFolder { get; set; }

        [XmlElement("CustomRegistryKeys")]
        public CustomRegistryKeys CustomRegistryKeys { get; set; }
    }

    [Serializable, XmlRoot("ProductList")]
    public class ProductManifest
    {
        /// <summary>
        /// The list starts empty so a manifest without Product elements still deserializes to a
        /// usable object.
        /// </summary>
        public ProductManifest()
        {
            ProductList = new System.Collections.Generic.List<Product>();
        }

        [XmlElement("Product")]
        public System.Collections.Generic.List<Product> ProductList { get; set; }
    }
}
