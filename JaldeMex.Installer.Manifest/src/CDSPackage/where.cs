namespace JaldeMex.Installer.Manifest.CDSPackage {
    using System.Xml.Serialization;
    using System.CodeDom.Compiler;

        [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum where {
        
        First,
        
        Last,
        
        Before,
        
        After,
    }
}
