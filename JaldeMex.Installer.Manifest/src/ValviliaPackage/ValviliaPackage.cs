/*
 * Models the ValviliaPackage installer manifest as XmlSerializer-mapped classes, and loads, saves
 * and checks it. The static members of ValviliaPackage read and write the manifest from strings,
 * files or an XmlDocument through one shared serializer. After loading, Validate walks the package
 * and calls the Validate methods of its parts, throwing at the first rule broken. Version and
 * Build text are parsed into a ManifestVersion, which orders packages and checks them against
 * version ranges. DiscSpaces and DiscSpace accumulate required disk space per language and
 * location, and Requirements flattens its Requires entries into filtered lists.
 */
#region using
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics;
#endregion

namespace JaldeMex.Installer.Manifest.ValviliaPackage
{
    /// <summary>
    /// One item installed by a package, stored as five XML attributes; its ArtifactType decides
    /// whether it counts as a software artifact and whether a Revision is required.
    /// </summary>
    [DebuggerDisplay("{DisplayName},{LocalPath}")]
    public class InstallationItem
    {
        /// <summary>
        /// Throws at the first missing value, checked in the order DisplayName, UniqueId,
        /// LocalPath, ArtifactType; an ArtifactType left at Unknown counts as missing.
        /// </summary>
        public void Validate()
        {
            if (String.IsNullOrEmpty(DisplayName))
                throw new Exception("InstallationItem/DisplayName must not be null or emtpy");
            if (String.IsNullOrEmpty(UniqueId))
                throw new Exception("InstallationItem/UniqueId must not be null or emtpy");
            if (String.IsNullOrEmpty(LocalPath))
                throw new Exception("InstallationItem/LocalPath must not be null or emtpy");
            if (ArtifactType == ArtifactType.Unknown)
                throw new Exception("InstallationItem/ArtifactType must not be emtpy");
			// Revision is required only for OnlineHelpFile items; items of other types may omit
			// it.
			if (String.IsNullOrEmpty(Revision) && this.ArtifactType == ArtifactType.OnlineHelpFile)
				throw new Exception("InstallationItem/Revision must not be null or emtpy for OnlineHelpFiles");
		}

        [XmlAttribute("DisplayName")]
        public string DisplayName { get; set; }
        [XmlAttribute("ArtifactType")]
        public ArtifactType ArtifactType { get; set; }
        [XmlAttribute("UniqueId")]
        public string UniqueId { get; set; }
        [XmlAttribute("Revision")]
        public string Revision { get; set; }
        [XmlAttribute("LocalPath")]
        public string LocalPath { get; set; }

        /// <summary>
        /// True for four types: OnlineHelpFile, ProjectTemplate, Example and PublicDocument;
        /// Unknown and any other value give false. It is not written to XML.
        /// </summary>
        [XmlIgnore]
        public bool IsSoftwareArtifact
        {
            get
            {
                return 
                    ArtifactType == ArtifactType.OnlineHelpFile || 
                    ArtifactType == ArtifactType.ProjectTemplate || 
                    ArtifactType == ArtifactType.Example || 
                    ArtifactType == ArtifactType.PublicDocument;
            }
        }
        /// <summary>
        /// Copies all five serialized values into a new item, so changing the copy's properties
        /// leaves this item unchanged.
        /// </summary>
        public InstallationItem Clone()
        {
            return new InstallationItem() { ArtifactType = ArtifactType, DisplayName = DisplayName, LocalPath = LocalPath, UniqueId = UniqueId, Revision = Revision };
        }
    }

    public class InstallationItems : List<InstallationItem>
    {
    }

	public class ArtifactDescriptions
	{
		[XmlElement("SingleArtifact")]
		public List<SingleArtifact> SingleArtifacts;

		/// <summary>
		/// Requires at least one SingleArtifact; a null list (no such element in the XML) and an
		/// empty list both throw. Each entry then validates itself.
		/// </summary>
		public void Validate()
		{
			if (SingleArtifacts == null || SingleArtifacts.Count == 0)
			{
				throw new Exception("ArtifactDescriptions must contain one element of type SingleArtifact");
			}

			foreach (var entry in SingleArtifacts)
			{
				entry.Validate();
			}
		}
	}

    public class Description
    {
        /// <summary>
        /// Passes when either the element text or the Translation attribute is non-empty; it throws
        /// only when both are empty.
        /// </summary>
        public void Validate()
        {
            if (String.IsNullOrEmpty(DefaultValue) && String.IsNullOrEmpty(this.Translation))
                throw new Exception("Description must contain a default string or a translation key");
        }

        [XmlText]
        public string DefaultValue { get; set; }
        [XmlAttribute]
        public string Translation { get; set; }
    }

    /// <summary>
    /// Its presence alone makes the owning package a prerequisite (see
    /// ValviliaPackage.IsPrerequisite); Validate puts no limits on Permanent or Sequence.
    /// </summary>
    public class Prerequisite
    {
        public void Validate()
        {
        }

        [XmlAttribute("Permanent")]
        public bool Permanent { get; set; }
        [XmlAttribute("Sequence")]
        public int Sequence { get; set; }
    }

    public class ProductLanguage
    {
        [XmlAttribute("InstallerParameter")]
        public string InstallerParameter {get; set;}
        [XmlAttribute("Tag")]
        public string Tag { get; set; }
    }

    public class RequiredLicense
    {
        /// <summary>
        /// All four attributes must be non-empty; the first empty one, in the order written here,
        /// throws.
        /// </summary>
        public void Validate()
        {
            if (String.IsNullOrEmpty(ProductName))
                throw new Exception("License/ProductName must not be null or emtpy");
            if (String.IsNullOrEmpty(ProductVersion))
                throw new Exception("License/ProductVersion must not be null or emtpy");
            if (String.IsNullOrEmpty(FeatureName))
                throw new Exception("License/FeatureName must not be null or emtpy");
            if (String.IsNullOrEmpty(FeatureVersion))
                throw new Exception("License/FeatureVersion must not be null or emtpy");
        }

        [XmlAttribute("ProductName")]
        public string ProductName { get; set; }
        [XmlAttribute("ProductVersion")]
        public string ProductVersion { get; set; }
        [XmlAttribute("FeatureName")]
        public string FeatureName { get; set; }
        [XmlAttribute("FeatureVersion")]
        public string FeatureVersion { get; set; }
    }
    public class RequiredLicenses : List<RequiredLicense>
    {
    }
    public class DiscSpaces : List<DiscSpace>
    {
        /// <summary>
        /// Merges a size into the entry for its language. Sizes of zero or less are dropped, the
        /// first DiscSpace with the same Language is reused or a new one is appended, and the size
        /// is then added to its location. Example: Add("en", L, 100) then Add("en", L, 50) leave
        /// one entry for "en" holding 150 at L.
        /// </summary>
        public void Add(string Language, DiscSpaceLocationType LocationType, long Size)
        {
            if (Size <= 0)
                return;

            DiscSpace dspace = null;
            foreach (DiscSpace d in this)
            {
                if (d.Language == Language)
                {
                    dspace = d;
                    break;
                }
            }

            if (dspace == null)
            {
                dspace = new DiscSpace();
                dspace.Language = Language;
                // With a DiscSpace argument, this call resolves to the inherited List.Add, not to
                // this method.
                this.Add(dspace);
            }

            dspace.Add(LocationType, Size);
        }
    }
    public class DiscSpace
    {
        [XmlAttribute("Language")]
        public string Language { get; set; }
        [XmlElement("Location")]
        public List<DiscSpaceLocation> Locations { get; set; }


        /// <summary>
        /// Starting with an empty Locations list lets Add, Clone and Validate iterate it without a
        /// null check.
        /// </summary>
        public DiscSpace()
        {
            Locations = new List<DiscSpaceLocation>();
        }
        /// <summary>
        /// Deep copy: each location is cloned, so the operators can change sizes on the result
        /// without touching this instance.
        /// </summary>
        public DiscSpace Clone()
        {
            DiscSpace result = new DiscSpace();

            result.Language = this.Language;
            foreach (DiscSpaceLocation dloc in this.Locations)
            {
                result.Locations.Add(dloc.Clone());
            }
            return result;
        }

        /// <summary>
        /// Requires a Language and at least one location, and each location must have a positive
        /// size.
        /// </summary>
        public void Validate()
        {
            if (String.IsNullOrEmpty(Language))
                throw new Exception("DiscSpace must contain a Language");
            if (Locations.Count == 0)
                throw new Exception("DiscSpace must contain at least one DiscSpaceLocation");

            foreach (DiscSpaceLocation location in this.Locations)
            {
                location.Validate();
            }
        }
        /// <summary>
        /// Adds into the existing location of the same type or appends a new one; unlike
        /// DiscSpaces.Add, it accepts sizes of zero or less.
        /// </summary>
        public void Add(DiscSpaceLocationType LocationType, long Size)
        {
            DiscSpaceLocation dloc = null;
            foreach (DiscSpaceLocation d in this.Locations)
            {
                if (d.Location == LocationType)
                {
                    dloc = d;
                    break;

                }
            }
            if (dloc == null)
            {
                dloc = new DiscSpaceLocation();
                dloc.Location = LocationType;
                dloc.Size = Size;
                this.Locations.Add(dloc);
            }
            else
                dloc.Size += Size;
        }

        /// <summary>
        /// Returns a new DiscSpace with c1's Language in which each location's size is c1's plus
        /// c2's, and locations found only in c2 are copied in. Neither operand is changed, and c2's
        /// Language is ignored. Example: c1 has 100 at L, c2 has 30 at L and 10 at M, so the result
        /// holds 130 at L and 10 at M.
        /// </summary>
        public static DiscSpace operator +(DiscSpace c1, DiscSpace c2)
        {
            DiscSpace result = c1.Clone();

            foreach (DiscSpaceLocation loc2 in c2.Locations)
            {
                bool found = false;
                foreach (DiscSpaceLocation loc1 in result.Locations)
                {
                    if (loc1.Location == loc2.Location)
                    {
                        loc1.Size += loc2.Size;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    DiscSpaceLocation newloc = new DiscSpaceLocation();
                    newloc.Location = loc2.Location;
                    newloc.Size = loc2.Size;
                    result.Locations.Add(newloc);
                }
            }

            return result;
        }
        /// <summary>
        /// Works like the + operator but subtracts, so a location found only in c2 is added with
        /// its size negated. Example: c1 has 100 at L, c2 has 30 at L and 10 at M, so the result
        /// holds 70 at L and -10 at M. A location with a size of zero or less fails
        /// DiscSpaceLocation.Validate.
        /// </summary>
        public static DiscSpace operator -(DiscSpace c1, DiscSpace c2)
        {
            DiscSpace result = c1.Clone();

            foreach (DiscSpaceLocation loc2 in c2.Locations)
            {
                bool found = false;
                foreach (DiscSpaceLocation loc1 in result.Locations)
                {
                    if (loc1.Location == loc2.Location)
                    {
                        loc1.Size -= loc2.Size;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    DiscSpaceLocation newloc = new DiscSpaceLocation();
                    newloc.Location = loc2.Location;
                    newloc.Size = -loc2.Size;
                    result.Locations.Add(newloc);
                }
            }

            return result;
        }
    }
    public class DiscSpaceLocation
    {
        /// <summary>
        /// Location is a public field rather than a property; XmlSerializer handles public fields
        /// too, so it is still read and written as the Location attribute.
        /// </summary>
        [XmlAttribute("Location")]
        public DiscSpaceLocationType Location;
        [XmlAttribute("Size")]
        public long Size { get; set; }


        public DiscSpaceLocation Clone()
        {
            DiscSpaceLocation result = new DiscSpaceLocation();

            result.Location = this.Location;
            result.Size = this.Size;

            return result;
        }

        /// <summary>
        /// Only strictly positive sizes pass; zero throws as well.
        /// </summary>
        public void Validate()
        {
            if (Size <= 0)
                throw new Exception("Size of DiscSpaceLocation must be greater 0");
        }
    }
    public class ClassPathes : List<ClassPath>
    {
        public ClassPathes()
        {
        }

        /// <summary>
        /// Builds a list holding a single ClassPath that holds only the given element.
        /// </summary>
        public ClassPathes(ClassPathElement _element)
        {
            this.Add(new ClassPath());

            this[0].ClassPathElement = new List<ClassPathElement>();
            this[0].ClassPathElement.Add(_element);
        }

        /// <summary>
        /// Returns the last element of the last ClassPath, or null when the list holds no ClassPath
        /// at all.
        /// </summary>
        public ClassPathElement GetDisplayClassPathElement()
        {
            if (this.Count > 0)
            {
                var elements = this[Count - 1].ClassPathElement;
                return elements[elements.Count - 1];
            }
            else
                return null;
        }
    }

    public class ClassPath
    {
        [XmlElement("ClassPathElement")]
        public List<ClassPathElement> ClassPathElement;

        /// <summary>
        /// Requires at least one element; each element then checks that its text is non-empty.
        /// </summary>
        public void Validate()
        {
            if (ClassPathElement == null || ClassPathElement.Count == 0)
            {
                throw new Exception("ClassPath needs at least one ClassPathElement");
            }

            foreach (var entry in ClassPathElement)
            {
                entry.Validate();
            }
        }

        /// <summary>
        /// Reads the older form, in which the whole path is the element's text. The setter splits
        /// that text on '/' and replaces ClassPathElement with one element per segment, each
        /// weighted 9999. Example: "Tools/Editors" gives two elements, "Tools" then "Editors". The
        /// getter always returns an empty string, so a written manifest holds the path only as
        /// ClassPathElement children.
        /// </summary>
        [XmlText]
        public string DeprecatedClassPath
        {
            get
            {
                return "";
            }

            set
            {
                string[] entries = value.Split(new char[] { '/' });

                ClassPathElement = new List<ClassPathElement>();

                foreach (var entry in entries)
                {
                    var cpe = new ClassPathElement();
                    cpe.Translation = entry;
                    cpe.Weight = 9999;

                    this.ClassPathElement.Add(cpe);
                }
            }
        }
    }

    public class ClassPathElement
    {
        /// <summary>
        /// 9999 is the weight an element keeps when the Weight attribute is absent; the text form
        /// above uses the same value.
        /// </summary>
        public ClassPathElement()
        {
            Weight = 9999;
        }

        public void Validate()
        {
            if (string.IsNullOrEmpty(Translation))
            {
                throw new Exception("ClassPathElement must not be null or emtpy");
            }
        }

        [XmlText]
        public string Translation { get; set; }

        [XmlAttribute("Weight")]
        public int Weight { get; set; }
    }

    public class Requirements : List<Requires>
    {
        /// <summary>
        /// Each getter builds a new list on every call, so adding to or removing from the result
        /// leaves the Requirements unchanged; the entries themselves are the same objects.
        /// </summary>
        [XmlIgnore]
        public List<RequiresEntry> RequiresProduct
        {
            get
            {
                var requiresProductEntries = new List<RequiresEntry>();

                foreach (var requirement in this)
                {
                    if (requirement.RequiresProduct.Count > 0)
                    {
                        requiresProductEntries.AddRange(requirement.RequiresProduct);
                    }
                }

                return requiresProductEntries;
            }
        }

        [XmlIgnore]
        public List<RequiresEntry> RequiresValvilia
        {
            get
            {
                var requiresValviliaEntries = new List<RequiresEntry>();

                foreach (var requirement in this)
                {
                    if (requirement.RequiresValvilia.Count > 0)
                    {
                        requiresValviliaEntries.AddRange(requirement.RequiresValvilia);
                    }
                }

                return requiresValviliaEntries;
            }
        }

        /// <summary>
        /// Collects RequiresValvilia entries only from Requires items whose RequiresType is all.
        /// RequiresValviliaAny does the same for any, and RequiresValvilia takes entries whatever
        /// their type.
        /// </summary>
        [XmlIgnore]
        public List<RequiresEntry> RequiresValviliaAll
        {
            get
            {
                var requiresValviliaEntries = new List<RequiresEntry>();

                foreach (var requirement in this)
                {
                    if (requirement.RequiresValvilia.Count > 0 && requirement.RequiresType == RequiresType.all)
                    {
                        requiresValviliaEntries.AddRange(requirement.RequiresValvilia);
                    }
                }

                return requiresValviliaEntries;
            }
        }

        [XmlIgnore]
        public List<RequiresEntry> RequiresValviliaAny
        {
            get
            {
                var requiresValviliaEntries = new List<RequiresEntry>();

                foreach (var requirement in this)
                {
                    if (requirement.RequiresValvilia.Count > 0 && requirement.RequiresType == RequiresType.any)
                    {
                        requiresValviliaEntries.AddRange(requirement.RequiresValvilia);
                    }
                }

                return requiresValviliaEntries;
            }
        }

        public void Validate()
        {
            foreach(var requirement in this)
            {
                requirement.Validate();
            }
        }
    }

    [XmlRoot("ValviliaPackage")]
    [Serializable]
    public class ValviliaPackage
    {
        #region Static Functionality

        private static XmlSerializer _XmlSerializer { get; set; }
        /// <summary>
        /// Built on first use, then reused by every static read and write method below.
        /// </summary>
        private static XmlSerializer XmlSerializer
        {
            get
            {
                if (_XmlSerializer == null)
                {
                    _XmlSerializer = new XmlSerializer(typeof(ValviliaPackage));
                }
                return _XmlSerializer;
            }
        }
      
        /// <summary>
        /// Parses manifest XML text. DtdProcessing.Prohibit makes a document with a DOCTYPE throw,
        /// and a null XmlResolver stops external resources from being resolved. Invalid content
        /// surfaces as an InvalidOperationException from XmlSerializer.
        /// </summary>
        public static ValviliaPackage ReadManifestFromString(string FileContent)
        {
            TextReader fr = new StringReader(FileContent);
            XmlReader xr = XmlReader.Create(fr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
            ValviliaPackage package = (ValviliaPackage)(XmlSerializer.Deserialize(xr));
            xr.Close();
            fr.Close();

            return package;
        }
        /// <summary>
        /// Produces indented XML without an XML declaration; the single empty prefix and namespace
        /// pair stops the serializer from adding its xsi and xsd namespace declarations to the
        /// root.
        /// </summary>
        public static void WriteManifestToString(out string FileContent, ValviliaPackage Manifest)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UnicodeEncoding(false, false);
            settings.Indent = true;
            settings.OmitXmlDeclaration = true;

            StringWriter sw = new StringWriter();
            XmlWriter xwriter = XmlWriter.Create(sw, settings);

            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            XmlSerializer.Serialize(xwriter, Manifest, ns);
            sw.Close();
            FileContent = sw.ToString();
        }
        /// <summary>
        /// Serializes into memory and loads the bytes back as a DOM. The Seek is needed because
        /// Load reads from the stream's current position, which after Serialize is the end.
        /// </summary>
        public static XmlDocument ConvertManifestToXmlDocument(ValviliaPackage Manifest)
        {
            XmlDocument doc = new XmlDocument();

            MemoryStream ms = new MemoryStream();
            XmlSerializer.Serialize(ms, Manifest);
            ms.Seek(0,SeekOrigin.Begin);
            doc.Load(ms);
            ms.Close();
            return doc;
        }
        /// <summary>
        /// Opens the file read-only with the same reader settings as ReadManifestFromString; a
        /// missing file throws from the FileStream constructor.
        /// </summary>
        public static ValviliaPackage ReadManifestFromFile(string FilePath)
        {
            FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
            XmlReader xr = XmlReader.Create(fs, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
            ValviliaPackage package = (ValviliaPackage)(XmlSerializer.Deserialize(xr));
            xr.Close();
            fs.Close();
            return package;
        }
        /// <summary>
        /// FileMode.Create replaces any existing file; unlike WriteManifestToString, this output
        /// keeps the default declaration and namespace attributes.
        /// </summary>
        public static void WriteManifestToFile(string FilePath, ValviliaPackage Manifest)
        {
            FileStream fs = new FileStream(FilePath, FileMode.Create, FileAccess.Write);
            XmlSerializer.Serialize(fs, Manifest);
            fs.Close();
        }

        #endregion

        /// <summary>
        /// XmlSerializer calls this constructor before it reads any element, so a manifest that
        /// omits SelectionMode, InstallMode or the REV attribute keeps Selectable, Unlimited and 4.
        /// </summary>
        public ValviliaPackage()
        {
           SelectionMode = SelectionMode.Selectable;
           InstallMode = InstallMode.Unlimited;
           this.Reference = 4;
        }

        [XmlAttribute("REV")]
        public int Reference { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }
        [XmlElement("Vendor")]
        public string Vendor { get; set; }
        /// <summary>
        /// Not serialized itself; the Version and Build elements fill it and read it back through
        /// XmlVersion and XmlBuild.
        /// </summary>
        [XmlIgnore]
        public ManifestVersion ManifestVersion { get; set; }
        /// <summary>
        /// The getter returns an empty string while there is no ManifestVersion or no Version. The
        /// setter ignores text that Version.TryParse rejects. If no ManifestVersion exists yet, it
        /// creates one with a null Build, which XmlBuild fills in when a Build element follows. If
        /// neither value parses, ManifestVersion stays null and Validate throws.
        /// </summary>
        [XmlElement("Version")]
        public string XmlVersion
        {
            get
            {
                if (this.ManifestVersion != null && this.ManifestVersion.Version != null)
                {
                    return this.ManifestVersion.Version.ToString();
                }
                else
                    return string.Empty;
            }
            set
            {
                if (this.ManifestVersion == null)
                {
                    Version version;
                    if (Version.TryParse(value, out version))
                    {
                        // The text is parsed a second time here; this cannot fail, because
                        // TryParse has just accepted it.
                        this.ManifestVersion = new ManifestVersion(new Version(value), null);
                    }
                }
                else
                {
                    Version version;
                    if (Version.TryParse(value, out version))
                    {
                        this.ManifestVersion.Version = version;
                    }
                }
            }
        }

        /// <summary>
        /// Does the same for the Build element: the build text is parsed as a Version, a value that
        /// does not parse is dropped, and a missing ManifestVersion is created with a null Version.
        /// </summary>
        [XmlElement("Build")]
        public string XmlBuild
        {
            get
            {
                if (this.ManifestVersion != null && this.ManifestVersion.Build != null)
                {
                    return this.ManifestVersion.Build.ToString();
                }
                else
                    return string.Empty;
            }
            set
            {
                if (this.ManifestVersion == null)
                {
                    Version version;
                    if (Version.TryParse(value, out version))
                    {
                        this.ManifestVersion = new ManifestVersion(null, version);
                    }
                }
                else
                {
                    Version version;
                    if (Version.TryParse(value, out version))
                    {
                        this.ManifestVersion.Build = version;
                    }
                }

            }
        }
        [XmlElement("Prerequisite")]
        public Prerequisite Prerequisite { get; set; }
        [XmlIgnore]
        public bool IsPrerequisite
        {
            get
            {
                return this.Prerequisite != null;
            }
        }
        [XmlElement("Category")]
        public string Category { get; set; }
        [XmlElement("Description")]
        public Description Description { get; set; }
        [XmlElement("IsProgrammingSystemRelevant")]
        public string IsProgrammingSystemRelevant { get; set; }
        [XmlElement("ArtifactDescriptions")]
		public ArtifactDescriptions ArtifactDescriptions { get; set; }
		[XmlElement("InstallMode")]
        public InstallMode InstallMode { get; set; }
        [XmlElement("SelectionMode")]
        public SelectionMode SelectionMode { get; set; }
        [XmlArray("Requirements"), XmlArrayItem("Requires")]
        public Requirements Requirements { get; set; }
        [XmlArray("ClassPathes"), XmlArrayItem("ClassPath")]
        public ClassPathes ClassPathes { get; set; }
        [XmlElement("LocalOfferId")]
        public string LocalOfferId { get; set; }
		[XmlElement("Translations")]
		public Translations Translations { get; set; }

        [XmlArray("InstallationItems"), XmlArrayItem("InstallationItem")]
        public InstallationItems InstallationItems { get; set; }
        [XmlElement("ProductCode")]
        public string ProductCode { get; set; }
        [XmlElement("UpgradeCode")]
        public string UpgradeCode { get; set; }
        [XmlElement("MsiVersionString")]
        public string MsiVersionString { get; set; }
        [XmlElement("InstallerParameter")]
        public string InstallerParameter { get; set; }
        [XmlArray("RequiredLicenses"), XmlArrayItem("License")]
        public RequiredLicenses RequiredLicenses { get; set; }
        [XmlArray("RequiredDiscSpace"), XmlArrayItem("DiscSpace")]
        public DiscSpaces RequiredDiscSpace { get; set; }
        [XmlElement("ValviliaFile")]
        public ValviliaFile ValviliaFile { get; set; }
        [XmlElement("Architecture")]
        public string Architecture { get; set; }
        [XmlElement("PackageCode")]
        public string PackageCode { get; set; }
        // the SHA-256 checksum of the package file, as the product specification lists it
        [XmlElement("Sha256")]
        public string Sha256 { get; set; }
        [XmlElement("InstallationLocationType")]
        public DiscSpaceLocationType InstallationLocationType { get; set; }
        [XmlArray("NameWithTranslations"), XmlArrayItem("Name")]
        public TranslatableElement NameWithTranslations { get; set; }
        // the components that a container package holds
        [XmlArray("ContainedComponents"), XmlArrayItem("ValviliaPackage")]
        public List<ValviliaPackage> ContainedComponents { get; set; }
        [XmlIgnore]
        public bool IsSelectable
        {
            get
            {
                return this.SelectionMode == SelectionMode.Selectable;
            }
        }

        /// <summary>
        /// Checks the package's own fields first, then its nested parts, throwing at the first
        /// failure. A null ManifestVersion is reported with one message naming both Version and
        /// Build, before Version and Build are checked one by one.
        /// </summary>
        public void Validate()
        {
            if (String.IsNullOrEmpty(Name))
                throw new Exception("ValviliaPackage/Name must not be null or emtpy");
            if (String.IsNullOrEmpty(Vendor))
                throw new Exception("ValviliaPackage/Vendor must not be null or emtpy");
            if (this.ManifestVersion == null)
                throw new Exception("ValviliaPackage/Version and ValviliaPackage/Build must not be null or emtpy");
            if (null == this.ManifestVersion.Version)
                throw new Exception("ValviliaPackage/Version must not be null or emtpy");
            if (null == this.ManifestVersion.Build)
                throw new Exception("ValviliaPackage/Build must not be null or emtpy");
            if (this.Description == null)
                throw new Exception("ValviliaPackage/Description must not be null or emtpy");
            if (this.IsPrerequisite == true)
                this.Prerequisite.Validate();
        
            this.Description.Validate();

            if (ArtifactDescriptions != null)
                ArtifactDescriptions.Validate();

            if (this.Requirements != null)
                this.Requirements.Validate();

            if (this.ClassPathes != null)
                foreach (ClassPath cp in this.ClassPathes)
                    cp.Validate();

            if (this.Translations != null)
                Translations.Validate();

            // A package that lists InstallationItems must leave ProductCode and UpgradeCode empty;
            // setting either one throws before any item is checked.
            if (this.InstallationItems != null && this.InstallationItems.Count > 0)
            {
                if (!String.IsNullOrEmpty(this.ProductCode) || !String.IsNullOrEmpty(this.UpgradeCode))
                {
                    throw new Exception("If InstallationItems are used ProductCode and UpgradeCode must be null");
                }
                foreach (InstallationItem ii in this.InstallationItems)
                {
                    ii.Validate();
                }
            }
            if (this.RequiredLicenses != null)
                foreach (RequiredLicense lic in this.RequiredLicenses)
                    lic.Validate();
            // The Guid is built only to parse the text: text that is not in a GUID format throws
            // FormatException and ends validation.
            if (!String.IsNullOrEmpty(this.ProductCode))
                new Guid(this.ProductCode);

            if (!String.IsNullOrEmpty(this.UpgradeCode))
                new Guid(this.UpgradeCode);

            if (this.RequiredDiscSpace != null && this.RequiredDiscSpace.Count > 0)
                foreach (DiscSpace dspace in this.RequiredDiscSpace)
                    dspace.Validate();
        }
    }


    /// <summary>
    /// Pairs a product version with a build version; ToString and CompareTo dereference both, so
    /// both must be set before they are called.
    /// </summary>
    public class ManifestVersion : IComparable<ManifestVersion>
    {
        #region Constructors
        public ManifestVersion(Version version, Version build)
        {
            Version = version;
            Build = build;
        }
        #endregion

        #region Public methods
        public string ToString()
        {
	        return string.Format("{0}.{1}.{2}.{3}-{4}.{5}.{6}.{7}", new object[]{Version.Major,Version.Minor,Version.Build,Version.Revision,Build.Major,Build.Minor,Build.Build,Build.Revision});
        }

        public int CompareTo(ManifestVersion other)
        {
            int retVal = 0;
            if (other == null)
            {
                retVal = 1;
            }
            else
            {
                retVal = Version.CompareTo(other.Version);
                if (retVal == 0)
                {
                    retVal = Build.CompareTo(other.Build);
                }
            }
            return retVal;
        }

        public bool IsSameVersion(ManifestVersion other)
        {
            if (
            (Version.Major == other.Version.Major)
            && (Version.Minor == other.Version.Minor)
            && (Version.Build == other.Version.Build)
            )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true when other ranks below this instance: either other's Version is smaller, or
        /// the Versions are equal and other's Build is smaller. Example: this 2.0 with build 1.0
        /// and other 2.0 with build 0.9 give true.
        /// </summary>
        public bool IsLowerVersion(ManifestVersion other)
        {
            if (
            (other.Version < Version)
            ||
            ((other.Version == Version) && (other.Build < Build))
            )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool IsInRange(string minVersion, string maxVersion)
        {
            Version MinVersion;
            if (!Version.TryParse(minVersion, out MinVersion))
                MinVersion = new Version(0, 0, 0, 0);
            Version MaxVersion;
            if (!Version.TryParse(maxVersion, out MaxVersion))
                MaxVersion = new Version(99, 99, 99, 99);

            return IsInRange(MinVersion, MaxVersion);
        }

        public bool IsInRange(Version minVersion, Version maxVersion)
        {
            if (null == minVersion)
                minVersion = new Version(0, 0, 0, 0);
            if (null == maxVersion)
                maxVersion = new Version(99, 99, 99, 99);

            if (Version >= minVersion && Version <= maxVersion)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Public properties

        public Version Version { get; set; }
        public Version Build { get; set; }
        #endregion
    }
}
