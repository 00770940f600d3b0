/*
 * Maps an AddOnList root whose AddOn elements repeat directly under it, with no wrapper element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldeMex.Installer.Manifest.AddOn
{
    [XmlRoot("AddOnList")]
    [System.Serializable]
    public class AddOnListManifest
    {
        public AddOnListManifest()
        {
            // The list starts empty, not null, so it stays empty when no AddOn elements are read.
            this.AddOnList = new List<AddOn>();
        }

        [XmlElement("AddOn")]
        public List<AddOn>  AddOnList { get; set; }
    }
}
