using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Serialization;
using JaldeMex.Installer.Manifest.ValviliaPackage;

namespace JaldeMex.Installer.Manifest.ProductComponentList.Sets
{
    //a single installable component set consisting of one or multiple components 
    //used for providing different levels of functionality within the product
    //They can be assigned or not as well as configured (activated)
    public class Set : GeneralInformation
    {
        //Indicator whether or not this component set 
        //shall be configurable by End-Users
        //e.g. an set called "DataBase" is not to be unassigned as otherwise some desirable
        //features can't be fulfilled
        [XmlAttribute("visibility")]
        public string Visibility { get; set; }

        /// <summary>
        /// One entry per language.
        /// </summary>
        [XmlElement("ShortDescription")]
        public System.Collections.Generic.List<ElementWithLang> ShortDescription { get; set; }

        //A Secolist of all installable packages with specific versions which shall be installed if 
        //this set is configured for installation
        [XmlElement("Valvilia")]
        public List<Component> ComponentNameList { get; set; }

        //The set could also be marked as License-Set meaning the set will be installed over a 
        //separate mechanism. The xml element "LicenseDescription" would be a part the set and not of the 
        //Product
        [XmlAttribute("IsLicenseSet")]
        public bool IsLicenseSet { get; set; } 
    }
    /// <summary>
    /// Only the name is stored; versions come from the package entries in the component list.
    /// </summary>
    public class Component
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
    }

    //this class of component sets are an addition to the orientation on different levels in
    //a pyramid structure of package => secoset => package
    //these sets are an orientation within the product in the dimension of properties
    public class SetProperties
    {
        /// <summary>
        /// Only carries a name; no validation is done here.
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }
    }
}
