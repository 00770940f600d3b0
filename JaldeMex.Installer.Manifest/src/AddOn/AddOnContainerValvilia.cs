/*
 * Maps the ContainerValvilia element of an add-on specification: one ValviliaPackage child and one
 * ValviliaFile child.
 */
namespace JaldeMex.Installer.Manifest.AddOn
{
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    public class AddOnContainerValvilia
    {
        [XmlElement("ValviliaPackage")]
        public ValviliaPackage.ValviliaPackage ValviliaPackage { get; set; }

        [XmlElement("ValviliaFile")]
        public ValviliaPackage.ValviliaFile File { get; set; }
    }
}
