namespace JaldeMex.Installer.Manifest.AddOn
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// XML root is AddOnSpecification; the list is wrapped in ComponentValviliaManifests with one
    /// ValviliaPackage element per item.
    /// </summary>
    [XmlRoot("AddOnSpecification")]
    [Serializable]
    public class AddOnComponentListManifest
    {
        [XmlElement("ContainerValvilia")]
        public AddOnContainerValvilia ContainerComponent { get; set; }
        
        [XmlArray("ComponentValviliaManifests")]
        [XmlArrayItem("ValviliaPackage")]
        public List<ValviliaPackage.ValviliaPackage> AddOnComponentList { get; set; }

        /// <summary>
        /// Carries no XML attribute, so it serializes as an element named after the property.
        /// </summary>
        public string AddOnSpecificationFilePath { get; set; }
    }
}
