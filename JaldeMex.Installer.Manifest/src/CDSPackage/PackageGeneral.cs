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
    public class PackageGeneral {
        
        private string idField;
        
        private string versionField;
        
        private string nameField;
        
        private string vendorField;
        
        private string copyrightField;
        
        private string descriptionField;
        
        private string licenseAgreementField;
        
        private string hTMLField;
        
        private string readMeField;
        
        /// <summary>
        /// Name with its string reference resolved, set by ReadManifestFromString.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string NameNeutral { get; set; }
        
        /// <summary>
        /// Vendor with its string reference resolved, set by ReadManifestFromString.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string VendorNeutral { get; set; }
        
        /// <summary>
        /// Copyright with its string reference resolved, set by ReadManifestFromString.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string CopyrightNeutral { get; set; }
        
        /// <summary>
        /// Description with its string reference resolved, set by ReadManifestFromString.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string DescriptionNeutral { get; set; }
        
        /// <summary>
        /// LicenseAgreement with its string reference resolved, set by ReadManifestFromString.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string LicenseAgreementNeutral { get; set; }
        
        /// <summary>
        /// HTML with its string reference resolved, set by ReadManifestFromString.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string HTMLNeutral { get; set; }
        
        /// <summary>
        /// ReadMe with its string reference resolved, set by ReadManifestFromString.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string ReadMeNeutral { get; set; }
        
        /// <remarks/>
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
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
        public string Vendor {
            get {
                return this.vendorField;
            }
            set {
                this.vendorField = value;
            }
        }
        
        /// <remarks/>
        public string Copyright {
            get {
                return this.copyrightField;
            }
            set {
                this.copyrightField = value;
            }
        }
        
        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        public string LicenseAgreement {
            get {
                return this.licenseAgreementField;
            }
            set {
                this.licenseAgreementField = value;
            }
        }
        
        /// <remarks/>
        public string HTML {
            get {
                return this.hTMLField;
            }
            set {
                this.hTMLField = value;
            }
        }
        
        /// <remarks/>
        public string ReadMe {
            get {
                return this.readMeField;
            }
            set {
                this.readMeField = value;
            }
        }
    }
}
