using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml.Schema;
using System.Reflection;
using System.Text.RegularExpressions;
using System.CodeDom.Compiler;
using System.ComponentModel;

namespace JaldeMex.Installer.Manifest.CDSPackage
{
    #region External Calls for Plug-In Packages
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ExternalCall
    {
        private string fileNameField;
        private string argumentsField;
        private string createNoWindowField;
        private ExternalCallEnvironmentVariable[] environmentVariableField;
        private ExternalCallExit[] exitField;

        public ExternalCall()
        {
            this.createNoWindowField = "true";
        }

        public bool CreateNoWindow2
        {
            get
            {
                return bool.Parse(CreateNoWindow.ToLower());
            }
        }

        /// <remarks/>
        public string FileName
        {
            get
            {
                return this.fileNameField;
            }
            set
            {
                this.fileNameField = value;
            }
        }

        /// <remarks/>
        public string Arguments
        {
            get
            {
                return this.argumentsField;
            }
            set
            {
                this.argumentsField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute("true")]
        public string CreateNoWindow
        {
            get
            {
                return this.createNoWindowField;
            }
            set
            {
                this.createNoWindowField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("EnvironmentVariable")]
        public ExternalCallEnvironmentVariable[] EnvironmentVariable
        {
            get
            {
                return this.environmentVariableField;
            }
            set
            {
                this.environmentVariableField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Exit")]
        public ExternalCallExit[] Exit
        {
            get
            {
                return this.exitField;
            }
            set
            {
                this.exitField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ExternalCallExit
    {
        private string codeField;
        private string isErrorField;
        private string messageField;

        public ExternalCallExit()
        {
            this.isErrorField = "true";
        }

        public bool IsError2
        {
            get
            {
                return bool.Parse(IsError.ToLower());
            }
        }

        /// <remarks/>
        public string Code
        {
            get
            {
                return this.codeField;
            }
            set
            {
                this.codeField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute("true")]
        public string IsError
        {
            get
            {
                return this.isErrorField;
            }
            set
            {
                this.isErrorField = value;
            }
        }

        /// <remarks/>
        public string Message
        {
            get
            {
                return this.messageField;
            }
            set
            {
                this.messageField = value;
            }
        }
    }
    #endregion

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Package", Justification = "Package is part of the ELREVIA packaging system.")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Package
    {
        private PackageString[] stringsField;
        private PackageGeneral generalField;
        private PackageTargetDirectoryDefinition[] targetDirectoryDefinitionsField;
        private PackageComponent[] componentsField;

        private static XmlSerializer XmlSerializer { get { return m_xmlSerializer; } }

        /// <summary>
        /// Parses a PackageManifest document from a string.
        /// </summary>
        /// <param name="FileContent">Valid PackageManifest string.</param>
        /// <returns>Returns an initialized Package manifest.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception are not localized so it is okay to throw the base.")]
        public static Package ReadManifestFromString(string FileContent)
        {
            string resourceId = string.Join(".", new[] { typeof(Package).Namespace, "PackageManifest.xsd" });
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.Schemas.Add(string.Empty, XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceId)));
            settings.ValidationType = ValidationType.Schema;
            settings.ValidationEventHandler += new ValidationEventHandler(
                delegate(object sender, ValidationEventArgs e)
                {
                    if (e.Severity == XmlSeverityType.Error)
                    {
                        throw e.Exception;
                    }
                });
            using (XmlReader xml = XmlReader.Create(new StringReader(FileContent), settings))
            {
                Package manifest = (Package)XmlSerializer.Deserialize(xml);
                manifest.General.NameNeutral = manifest.ResolveStringReference(manifest.General.Name);
                manifest.General.VendorNeutral = manifest.ResolveStringReference(manifest.General.Vendor);
                manifest.General.CopyrightNeutral = manifest.ResolveStringReference(manifest.General.Copyright);
                manifest.General.DescriptionNeutral = manifest.ResolveStringReference(manifest.General.Description);
                manifest.General.LicenseAgreementNeutral = manifest.ResolveStringReference(manifest.General.LicenseAgreement);
                manifest.General.HTMLNeutral = manifest.ResolveStringReference(manifest.General.HTML);
                manifest.General.ReadMeNeutral = manifest.ResolveStringReference(manifest.General.ReadMe);
                return manifest;
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Manifest.PackageManifest.WriteManifestToString(System.String,Manifest.PackageManifest.PackageManifest)", Justification = "Nothing to localize.")]
        public static void WriteManifestToString(out string FileContent, Package Manifest)
        {
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Encoding = new UnicodeEncoding(false, false); //UTF8 results in an odd error
            writerSettings.Indent = true;
            writerSettings.OmitXmlDeclaration = true;

            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = XmlWriter.Create(stringWriter, writerSettings);

            //Otherwise empty namespace attributes are added
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");

            XmlSerializer.Serialize(xmlWriter, Manifest, ns);
            stringWriter.Close();
            FileContent = stringWriter.ToString();
        }

        public string ResolveStringReference(string value, string culture = null)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            //It has to be checked if a valid reference instead of an arbitrary text was provided
            //"\\$([a-zA-Z0-9_]*)" follows one "$", followed by any amount of consecutive 26 alphabetical characters either lower- or uppercase, consecutive digits or one underscore 
            return Regex.Replace(value, "\\$([a-zA-Z0-9_]*)", m =>
            {
                PackageString pString = Strings.FirstOrDefault(item => String.Compare(item.Id, m.Groups[1].Value, true) == 0);
                if (pString != null)
                {
                    if (pString.Localized != null)
                    {
                        PackageStringLocalized pStringLocalised = pString.Localized.FirstOrDefault(item => string.Compare(item.Culture, culture, true) == 0);
                        if (pStringLocalised != null)
                        {
                            return pStringLocalised.Value;
                        }
                    }
                    return pString.Neutral;
                }
                return m.Value;
            });
        }

        public string ResolveTargetDirectoryReference(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return Regex.Replace(value, "\\$([0-9]+)", m =>
            {
                if (TargetDirectoryDefinitions != null)
                {
                    PackageTargetDirectoryDefinition pTargetDirDef = TargetDirectoryDefinitions.FirstOrDefault(item => item.Id == Convert.ToInt32(m.Groups[1].Value));
                    if (pTargetDirDef != null)
                    {
                        return pTargetDirDef.DefaultValue;
                    }
                }
                return m.Value;
            });
        }

        public void Validate()
        {
            if (Components.Length != 1)
            {
                throw new Exception("Currently supported ELREVIA packages must contain exactly one component.");
            }
            if (Components.First().Items.InstallableItems.OfType<PackageComponentItemsAddMenuCommand>().Any())
            {
                foreach (PackageComponentItemsAddMenuCommand command in Components.First().Items.InstallableItems.OfType<PackageComponentItemsAddMenuCommand>())
                {
                    if (!((command.InsertionPath != null) ^ (command.InsertionPath2 != null)))
                    {
                        throw new Exception("The elements InsertionPath and InsertionPath2 are mutually exclusive. Exactly one of the two must be specified.");
                    }
                    if (command.InsertionPath2 != null)
                    {
                        foreach (PackageComponentItemsAddMenuCommandPopup popup in command.InsertionPath2)
                        {
                            if (popup.InsertionPosition.Where == where.Before || popup.InsertionPosition.Where == where.After)
                            {
                                if (!(string.IsNullOrEmpty(popup.InsertionPosition.Command) ^ string.IsNullOrEmpty(popup.InsertionPosition.PopupName)))
                                {
                                    throw new Exception("Exactly one the elements Command or PopupName must be present if the Where element is set to one of the values Before or After");
                                }
                            }
                        }
                    }
                    if (command.InsertionPosition.Where == where.Before || command.InsertionPosition.Where == where.After)
                    {
                        if (string.IsNullOrEmpty(command.InsertionPosition.Command))
                        {
                            throw new Exception("The element Command must be present if the Where element is set to one of the values Before or After");
                        }
                    }
                }
            }
            if (Components.First().Items.InstallableItems.OfType<PackageComponentItemsAddToolbarCommand>().Any())
            {
                foreach (PackageComponentItemsAddToolbarCommand command in Components.First().Items.InstallableItems.OfType<PackageComponentItemsAddToolbarCommand>())
                {
                    if (command.InsertionPosition.Where == where.Before || command.InsertionPosition.Where == where.After)
                    {
                        if (string.IsNullOrEmpty(command.InsertionPosition.Command))
                        {
                            throw new Exception("The element Command must be present if the Where element is set to one of the values Before or After");
                        }
                    }
                }
            }
        }

        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Package", Justification = "Package is part of the ELREVIA packaging system.")]
        private static XmlSerializer m_xmlSerializer = new XmlSerializer(typeof(Package));

        [System.Xml.Serialization.XmlArrayItemAttribute("String", IsNullable = false)]
        public PackageString[] Strings
        {
            get
            {
                return this.stringsField;
            }
            set
            {
                this.stringsField = value;
            }
        }

        /// <remarks/>
        public PackageGeneral General
        {
            get
            {
                return this.generalField;
            }
            set
            {
                this.generalField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("TargetDirectoryDefinition", IsNullable = false)]
        public PackageTargetDirectoryDefinition[] TargetDirectoryDefinitions
        {
            get
            {
                return this.targetDirectoryDefinitionsField;
            }
            set
            {
                this.targetDirectoryDefinitionsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Component", IsNullable = false)]
        public PackageComponent[] Components
        {
            get
            {
                return this.componentsField;
            }
            set
            {
                this.componentsField = value;
            }
        }
    }

    /// <summary>
    /// Common base for all CDS package components.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Package", Justification = "Based on external schema.")]
    [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings", Justification = "Based on external schema.")]
    [DebuggerDisplay("{Name}, {UniqueId}")]
    abstract public class PackageComponentItem
    {
        /// <summary>
        /// Name of the item. This is used as the default for <see cref="UniqueId"/>.
        /// </summary>
        [XmlIgnore]
        abstract public string Name { get; }

        /// <summary>
        /// The type name without the <see cref="PackageComponentItems"/> prefix.
        /// Example: "AddMenuCopy", "AddToolbarCommand", ...
        /// </summary>
        [XmlIgnore]
        public string TypeName { get { return GetType().Name.Replace("PackageComponentItems", string.Empty); } }
        
        /// <summary>
        /// Backing field for <see cref="UniqueId"/>.
        /// </summary>
        private string m_uniqueId;

        /// <summary>
        /// The unique ID of the item. This is used to identify an item of an installable item 
        /// group when creating and deleting diffs in step 5. It is independend from <see cref="Name"/> 
        /// and is required to either be set explicitly, or will be generated automatically based on 
        /// <see cref="Name"/> if not set.
        /// </summary>
        [XmlIgnore]
        public string UniqueId
        {
            get
            {
                return !string.IsNullOrEmpty(m_uniqueId)
                    ? m_uniqueId
                    : Name;
            }
            set
            {
                m_uniqueId = value;
            }
        }
    }
}
