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

    //An RSA public key as the text of the element, in the form RSA.ToXmlString(false) gives
    //e.g. <PublicKey><![CDATA[<RSAKeyValue><Modulus>...</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>]]></PublicKey>
    public class PublicKey
    {
        [XmlText]
        public string StringContent { get; set; }
    }

    //Where the online help of the product version is downloaded from and stored
    // e.g. <OnlineHelpInformation server="..." product="..." version="..." downloadPath="..." maxHelpDownloadPathLength="89" />
    public class OnlineHelpInformation
    {
        [XmlAttribute("server")]
        public string Server { get; set; }

        [XmlAttribute("product")]
        public string Product { get; set; }

        [XmlAttribute("version")]
        public string Version { get; set; }

        [XmlAttribute("downloadPath")]
        public string DownloadPath { get; set; }

        [XmlAttribute("maxHelpDownloadPathLength")]
        public int MaxHelpDownloadPathLength { get; set; }

        [XmlAttribute("isHelpDownloadPathSelectable")]
        public bool IsHelpDownloadPathSelectable { get; set; }

        [XmlAttribute("helpDownloadPathRegistryKey")]
        public string HelpDownloadPathRegistryKey { get; set; }
    }

    //Whether the user may choose the installation directory and the drive of the optional components
    // e.g. <InstallationPath isInstallDirSelectable="true" isOptionalComponentsDriveSelectable="false" maxInstallDirLength="120" />
    public class InstallationPath
    {
        [XmlAttribute("isInstallDirSelectable")]
        public bool IsInstallDirSelectable { get; set; }

        [XmlAttribute("isOptionalComponentsDriveSelectable")]
        public bool IsOptionalComponentsDriveSelectable { get; set; }

        [XmlAttribute("maxInstallDirLength")]
        public int MaxInstallDirLength { get; set; }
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

        //the public half of the key that signs the product specification and the component manifests
        [XmlElement("PublicKey")]
        public PublicKey PublicKey { get; set; }
        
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

        [XmlElement("OnlineHelpInformation")]
        public OnlineHelpInformation OnlineHelpInformation { get; set; }

        [XmlElement("InstallationPath")]
        public InstallationPath InstallationPath { get; set; }

        //the images and the html page of the advertisement shown for the version
        [XmlElement("AdvertisementFile")]
        public System.Collections.Generic.List<ElementWithFile> AdvertisementFile { get; set; }

        [XmlElement("AdvertisementHtml")]
        public ElementWithFile AdvertisementHtml { get; set; }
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
