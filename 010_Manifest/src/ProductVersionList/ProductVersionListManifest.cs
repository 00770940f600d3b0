using System;
using System.Xml.Serialization;
using JaldeMex.Installer.Manifest.ValviliaPackage;

namespace JaldeMex.Installer.Manifest.ProductVersionList
{
    //the version value of the element MachineExpertInstaller
    // Version/@minVersion/@MachineExpert_Installer
    public class MachineExpertInstallerVersion : ElementWithMinVersion
    {
    }

    //All legal additional information including the related Product
    public class ProductSpecification : ElementWithFile
    {
    }

    //A common release description for the product
    //One of them might be the default in the case the language settings 
    //cannot be detected by the manifest structure
    // e.g. the required language called in the manifest 
    // contains a language not provided and no defconf.xml is used
    public class ReleaseInformation : ElementFileWithLang
    {
    }

    //Uniquely identifies a product along its number 
    //given by the element "ProductSpecification"
    //Used for allowing Customers to access their products online
    public class ProductVersion : ProductVersionInformation
    {
        /// <summary>
        /// Holds the legal information file belonging to this version.
        /// </summary>
        [XmlElement("ProductSpecification")]
        public ProductSpecification ProductSpecification { get; set; }

        //A list of included addOns the addon's manifests contains the respective
        //technical information
        [XmlElement("AddOnList")]
        public ElementWithFile AddOnList { get; set; }

        [XmlElement("MachineExpertInstaller")]
        public MachineExpertInstallerVersion MachineExpertInstaller { get; set; }
        
        /// <summary>
        /// Kept as a string, so the build number is never parsed or checked.
        /// </summary>
        [XmlAttribute("buildNr")]
        public string Build { get; set; }

        //A list of structured flexible release description files 
        //incorporating individual fields (Pantone colors,...)
        [XmlElement("ReleaseInformation")]
        public System.Collections.Generic.List<ReleaseInformation> ReleaseInformation { get; set; }

        //A fixed sequence to be displayed in the "Version Overview" 
        //linking to the related documentation
        [XmlElement("Documentation")]
        public string Documentation { get; set; }
    }

    [Serializable, XmlRoot("ProductVersionList")]
    public class ProductVersionListManifest
    {
        /// <summary>
        /// The list starts empty, so code can add versions without a null check.
        /// </summary>
        public ProductVersionListManifest()
        {
            ProductVersionList = new System.Collections.Generic.List<ProductVersion>();
        }

        /// <summary>
        /// Each Version element becomes one entry; their order is kept.
        /// </summary>
        [XmlElement("Version")]
        public System.Collections.Generic.List<ProductVersion> ProductVersionList { get; set; }

        //the id of the product provided with the Version version
        [XmlAttribute("productID")]
        public string ProductID { get; set; }
    }
}
