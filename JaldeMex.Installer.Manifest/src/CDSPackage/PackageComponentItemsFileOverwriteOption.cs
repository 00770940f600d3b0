namespace JaldeMex.Installer.Manifest.CDSPackage {
    using System.Xml.Serialization;
    using System.CodeDom.Compiler;

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    public enum PackageComponentItemsFileOverwriteOption {
        Yes,
        No,
        TargetVersionSmaller,
        TargetVersionEqual,
        TargetVersionGreater,
        TargetVersionSmallerOrEqual,
        TargetVersionGreaterOrEqual,
    }
}
