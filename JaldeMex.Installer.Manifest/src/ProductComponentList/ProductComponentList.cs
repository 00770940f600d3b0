using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Serialization;
using JaldeMex.Installer.Manifest.ValviliaPackage;

namespace JaldeMex.Installer.Manifest.ProductComponentList
{
    public class Component
    {
        public Component()
        {
        }
    }

    [Serializable, XmlRoot("ProductVersion")]
    public class ProductComponentList : ProductVersionInformation
    {
        /// <summary>
        /// Only ComponentList is created up front; Sets and Prerequisites stay null when their
        /// elements are absent.
        /// </summary>
        public ProductComponentList()
        {
            ComponentList = new List<Manifest.ValviliaPackage.ValviliaPackage>();
        }

        /// <summary>
        /// Stored as text, the same as on ProductVersion.
        /// </summary>
        [XmlAttribute("buildNr")]
        public string Build { get; set; }

        //structured file providing every of all installable "ValviliaSets"
        //which are possible to be installed
        [XmlArray("Sets")]
        [XmlArrayItem("Set")]
        public List<Sets.Set> Sets { get; set; }

        //an installable file with unspecified name for preinstalled cases 
        //e.g. OperatingSystem, Drivers,...
        [XmlArray("prerequisites")]
        [XmlArrayItem("Valvilia")]
        public List<Manifest.ProductComponentList.Sets.Component> Prerequisites { get; set; }

        //an structured file providing every of all installable packages 
        //which are possible to be installed
        [XmlArray("Secos")]
        [XmlArrayItem("ValviliaPackage")]
        public List<Manifest.ValviliaPackage.ValviliaPackage> ComponentList { get; set; }

        //present when the product version accepts CDS packages
        [XmlElement("CDSPackagesInformation")]
        public CDSPackagesInformation CDSPackagesInformation { get; set; }
    }

    //the CDS store server and the CDS packages that are compatible with the product
    public class CDSPackagesInformation
    {
        [XmlElement("CDSStoreServer")]
        public string CDSStoreServer { get; set; }

        [XmlArray("CodesysPackages")]
        [XmlArrayItem("ElreviaPackage")]
        public PackageCompatibility.ElreviaPackages CodesysPackages { get; set; }
    }
}
