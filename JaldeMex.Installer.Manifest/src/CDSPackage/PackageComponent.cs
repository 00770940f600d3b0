namespace JaldeMex.Installer.Manifest.CDSPackage {
    using System.Linq;
    using System.Xml.Serialization;
    using System.CodeDom.Compiler;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PackageComponent {
        
        private PackageComponentItems itemsField;
        
        /// <remarks/>
        public PackageComponentItems Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PackageComponentItems {
        
        private PackageComponentItem[] itemsField;
        
        private ItemsChoiceType[] itemsElementNameField;
        
        /// <summary>
        /// The items of the component in the order of the manifest.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Collections.Generic.IEnumerable<PackageComponentItem> InstallableItems {
            get {
                return this.itemsField ?? Enumerable.Empty<PackageComponentItem>();
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AddMenuCommand", typeof(PackageComponentItemsAddMenuCommand))]
        [System.Xml.Serialization.XmlElementAttribute("AddToolbarCommand", typeof(PackageComponentItemsAddToolbarCommand))]
        [System.Xml.Serialization.XmlElementAttribute("DeviceDescription", typeof(PackageComponentItemsDeviceDescription))]
        [System.Xml.Serialization.XmlElementAttribute("ExternalCall", typeof(PackageComponentItemsExternalCall))]
        [System.Xml.Serialization.XmlElementAttribute("File", typeof(PackageComponentItemsFile))]
        [System.Xml.Serialization.XmlElementAttribute("Folder", typeof(PackageComponentItemsFolder))]
        [System.Xml.Serialization.XmlElementAttribute("Library", typeof(PackageComponentItemsLibrary))]
        [System.Xml.Serialization.XmlElementAttribute("OnlineHelpFile", typeof(PackageComponentItemsOnlineHelpFile))]
        [System.Xml.Serialization.XmlElementAttribute("PlugIn", typeof(PackageComponentItemsPlugIn))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public PackageComponentItem[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemsChoiceType[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public abstract class PackageComponentItemsCommand : PackageComponentItem {
        
        private string commandField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override string Name {
            get {
                return this.Command;
            }
        }
        
        /// <remarks/>
        public string Command {
            get {
                return this.commandField;
            }
            set {
                this.commandField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PackageComponentItemsAddMenuCommand : PackageComponentItemsCommand {
        
        private string insertionPathField;
        
        private PackageComponentItemsAddMenuCommandPopup[] insertionPath2Field;
        
        private PackageComponentItemsAddMenuCommandInsertionPosition insertionPositionField;
        
        /// <remarks/>
        public string InsertionPath {
            get {
                return this.insertionPathField;
            }
            set {
                this.insertionPathField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Popup", IsNullable=false)]
        public PackageComponentItemsAddMenuCommandPopup[] InsertionPath2 {
            get {
                return this.insertionPath2Field;
            }
            set {
                this.insertionPath2Field = value;
            }
        }
        
        /// <remarks/>
        public PackageComponentItemsAddMenuCommandInsertionPosition InsertionPosition {
            get {
                return this.insertionPositionField;
            }
            set {
                this.insertionPositionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PackageComponentItemsAddMenuCommandPopup {
        
        private string nameField;
        
        private PackageComponentItemsAddMenuCommandPopupInsertionPosition insertionPositionField;
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public PackageComponentItemsAddMenuCommandPopupInsertionPosition InsertionPosition {
            get {
                return this.insertionPositionField;
            }
            set {
                this.insertionPositionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PackageComponentItemsAddMenuCommandPopupInsertionPosition {
        
        private where whereField;
        
        private string commandField;
        
        private string popupNameField;
        
        /// <remarks/>
        public where Where {
            get {
                return this.whereField;
            }
            set {
                this.whereField = value;
            }
        }
        
        /// <remarks/>
        public string Command {
            get {
                return this.commandField;
            }
            set {
                this.commandField = value;
            }
        }
        
        /// <remarks/>
        public string PopupName {
            get {
                return this.popupNameField;
            }
            set {
                this.popupNameField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PackageComponentItemsAddMenuCommandInsertionPosition {
        
        private where whereField;
        
        private string commandField;
        
        /// <remarks/>
        public where Where {
            get {
                return this.whereField;
            }
            set {
                this.whereField = value;
            }
        }
        
        /// <remarks/>
        public string Command {
            get {
                return this.commandField;
            }
            set {
                this.commandField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PackageComponentItemsAddToolbarCommand : PackageComponentItemsCommand {
        
        private PackageComponentItemsAddToolbarCommandInsertionPosition insertionPositionField;
        
        /// <remarks/>
        public PackageComponentItemsAddToolbarCommandInsertionPosition InsertionPosition {
            get {
                return this.insertionPositionField;
            }
            set {
                this.insertionPositionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PackageComponentItemsAddToolbarCommandInsertionPosition {
        
        private where whereField;
        
        private string commandField;
        
        /// <remarks/>
        public where Where {
            get {
                return this.whereField;
            }
            set {
                this.whereField = value;
            }
        }
        
        /// <remarks/>
        public string Command {
            get {
                return this.commandField;
            }
            set {
                this.commandField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PackageComponentItemsDeviceDescription : PackageComponentItem {
        
        private string pathField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override string Name {
            get {
                return this.Path;
            }
        }
        
        /// <remarks/>
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PackageComponentItemsExternalCall : PackageComponentItem {
        
        private ExternalCall installField;
        
        private ExternalCall uninstallField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override string Name {
            get {
                return this.Install.FileName;
            }
        }
        
        /// <remarks/>
        public ExternalCall Install {
            get {
                return this.installField;
            }
            set {
                this.installField = value;
            }
        }
        
        /// <remarks/>
        public ExternalCall Uninstall {
            get {
                return this.uninstallField;
            }
            set {
                this.uninstallField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PackageComponentItemsFile : PackageComponentItem {
        
        private string pathField;
        
        private string targetFolderField;
        
        private PackageComponentItemsFileOverwriteOption overwriteField;
        
        public PackageComponentItemsFile() {
            this.overwriteField = PackageComponentItemsFileOverwriteOption.Yes;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override string Name {
            get {
                return this.Path;
            }
        }
        
        /// <remarks/>
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
        
        /// <remarks/>
        public string TargetFolder {
            get {
                return this.targetFolderField;
            }
            set {
                this.targetFolderField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(PackageComponentItemsFileOverwriteOption.Yes)]
        public PackageComponentItemsFileOverwriteOption Overwrite {
            get {
                return this.overwriteField;
            }
            set {
                this.overwriteField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PackageComponentItemsFolder : PackageComponentItem {
        
        private string pathField;
        
        private string targetFolderField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override string Name {
            get {
                return this.Path;
            }
        }
        
        /// <remarks/>
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
        
        /// <remarks/>
        public string TargetFolder {
            get {
                return this.targetFolderField;
            }
            set {
                this.targetFolderField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PackageComponentItemsLibrary : PackageComponentItem {
        
        private string pathField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override string Name {
            get {
                return this.Path;
            }
        }
        
        /// <remarks/>
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PackageComponentItemsOnlineHelpFile : PackageComponentItem {
        
        private string pathField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override string Name {
            get {
                return this.Path;
            }
        }
        
        /// <remarks/>
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class PackageComponentItemsPlugIn : PackageComponentItem {
        
        private string pathField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override string Name {
            get {
                return this.Path;
            }
        }
        
        /// <remarks/>
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
    }
}
