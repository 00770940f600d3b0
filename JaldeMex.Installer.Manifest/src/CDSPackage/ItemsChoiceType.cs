namespace JaldeMex.Installer.Manifest.CDSPackage {
    using System.Xml.Serialization;
    using System.CodeDom.Compiler;

        [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    public enum ItemsChoiceType {
        
        AddMenuCommand,
        
        AddToolbarCommand,
        
        AddView,
        
        AssignShortcut,
        
        DeviceDescription,
        
        ExternalCall,
        
        File,
        
        Folder,
        
        GACResourceFile,
        
        InformationalProfile,
        
        InterfaceResourceFile,
        
        KeyboardConfiguration,
        
        Library,
        
        LibraryProfile,
        
        MenuConfiguration,
        
        OnlineHelpFile,
        
        OnlineHelpMerge,
        
        Option,
        
        PlugIn,
        
        PlugInResourceFile,
        
        Profile,
        
        ProfileChange,
        
        ToolbarConfiguration,
        
        VendorDescription,
        
        VisualizationExtensions,
        
        VisualizationStyle,
    }
}
