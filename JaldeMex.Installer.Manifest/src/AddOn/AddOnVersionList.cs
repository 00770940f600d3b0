/*
 * Maps a VersionList root whose Version children, unwrapped, become the list of AddOnVersion
 * entries.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldeMex.Installer.Manifest.AddOn
{
    [XmlRoot("VersionList")]
    [System.Serializable]
    public class AddOnVersionList
    {
        [XmlElement("Version")]
        public List<AddOnVersion> VersionList { get; set; }
    }
}
