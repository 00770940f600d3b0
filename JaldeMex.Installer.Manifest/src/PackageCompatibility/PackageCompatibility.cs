using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace JaldeMex.Installer.Manifest.PackageCompatibility
{
    /// <summary>
    /// Defines a <see cref="ElreviaPackage"/> and its <see cref="CompatibleProducts"/>.
    /// </summary>
    [DebuggerDisplay("{Name} - {Version}")]
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Package", Justification = "Package is the keyword used by the ELREVIA packaging system.")]
    public class ElreviaPackage
    {
        /// <summary>
        /// Raw text of the version range; VersionRange is parsed from it each time it is set.
        /// </summary>
        private string m_version;

        /// <summary>
        /// Package ID.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Name of the package.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Version of the package.
        /// A generic version range.
        /// (min or min-max)
        /// </summary>
        public string Version
        {
            get
            {
                return m_version;
            }
            set
            {
                // The string is stored before parsing, so a bad value stays in m_version even
                // though the setter throws.
                m_version = value;
                // Throws ArgumentException for malformed text and ArgumentNullException for null
                // or empty text, so deserialization fails on such a value.
                VersionRange = new VersionRange(m_version);
            }
        }

        /// <summary>
        /// A runtime representation of the package version. 
        /// <see cref="Version"/> can be set to:
        /// 1: min version i.e. "1.2.1.1"
        /// 2: min-max version i.e. "1.2.1.1-2.1.1.1"
        /// </summary>
        [XmlIgnore]
        public VersionRange VersionRange { get; private set; }

        /// <summary>
        /// A list of products the package is compatible with.
        /// </summary>
        [XmlElement("CompatibleProduct")]
        public CompatibleProducts CompatibleProducts { get; set; }

        /// <summary>
        /// Initializer of a ElreviaPackage.
        /// </summary>
        public ElreviaPackage()
        {
            // Starts empty, so IsPackageCompatible and CanInstallPackages see no products rather
            // than null.
            CompatibleProducts = new CompatibleProducts();
        }
    }

    /// <summary>
    /// A list of ElreviaPackage items.
    /// </summary>
    public class ElreviaPackages : List<ElreviaPackage>
    {
        /// <summary>
        /// Initializes ElreviaPackages.
        /// </summary>
        public ElreviaPackages()
        {
        }
    }

    /// <summary>
    /// Defines a product <see cref="Name"/> version <see cref="Version"/>.
    /// </summary>
    [DebuggerDisplay("{Name} - {Version}")]
    public class CompatibleProduct
    {
        private string m_version;

        /// <summary>
        /// Name of the product.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Version of the product.
        /// A generic version range.
        /// (min or min-max)
        /// </summary>
        public string Version
        {
            get
            {
                return m_version;
            }
            set
            {
                // Same order as in ElreviaPackage: the raw text is kept before parsing, and a bad
                // range throws.
                m_version = value;
                VersionRange = new VersionRange(m_version);
            }
        }

        /// <summary>
        /// A runtime representation of the product version. 
        /// <see cref="Version"/> can be set to:
        /// 1: min version i.e. "1.2.1.1"
        /// 2: min-max version i.e. "1.2.1.1-2.1.1.1"
        /// </summary>
        [XmlIgnore]
        public VersionRange VersionRange { get; private set; }
    }
    public class CompatibleProducts : List<CompatibleProduct>
    {
    }

    /// <summary>
    /// A runtime representation of a generic version range.
    /// i.e. 
    /// 1: min version string i.e. "1.0.6.45658"
    /// 2: min-max version string i.e. "1.2.1.1-2.1.1.1"
    /// </summary>
    [DebuggerDisplay("{VersionString}")]
    [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings", Justification = "Version should be represented as a string here! Helper property added below.")]
    public class VersionRange
    {
        private System.Version m_maximumVersion;
        private string m_versionString;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public VersionRange()
        {
        }

        /// <summary>
        /// Contructor initializes class with the <paramref name="version"/> value.
        /// </summary>
        /// <param name="version">A generic version string.</param>
        public VersionRange(string version)
        {
            // Parses right away, so a bad or empty string fails in the constructor.
            VersionString = version;
        }

        /// <summary>
        /// Minimum allowed (included) version.
        /// i.e. min version "33636338388" or min-max version "1.3.4.7" - "1.7.4.2"
        /// </summary>
        public Version MinimumVersion
        {
            get
            {
                return m_minimumVersion;
            }
            // Setting a bound directly rebuilds the string without the min <= max check that the
            // string setter does.
            set
            {
                m_minimumVersion = value;
                updateVersionString();
            }
        }

        /// <summary>
        /// Maximum allowed (included) version.
        /// "0.0.0.0-1.0.0.0" or min version "2.3.3.4" - null.
        /// </summary>
        public Version MaximumVersion
        {
            get
            {
                return m_maximumVersion;
            }
            set
            {
                m_maximumVersion = value;
                updateVersionString();
            }
        }

        /// <summary>
        /// Sets the internal m_versionString variable.
        /// </summary>
        private void updateVersionString()
        {
            if (MaximumVersion != null)
            {
                m_versionString = string.Format("{0}-{1}", MinimumVersion, MaximumVersion);
            }
            else
            {
                m_versionString = MinimumVersion.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the version as a string to set or get either
        /// <see cref="MinimumVersion"/> i.e. "1.3.4.7" and/or 
        /// <see cref="MaximumVersion"/> i.e. "1.3.4.7-2.4.4.5" or null.
        /// </summary>
        public string VersionString
        {
            get { return m_versionString; }
            set
            {
                m_versionString = value;
                if (!string.IsNullOrEmpty(m_versionString))
                {
                    // The text is split on '-' and empty parts are dropped; a third part or more
                    // is ignored, so "1.0-2.0-3.0" reads as 1.0 to 2.0.
                    var split = m_versionString.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                    if (split.Length >= 1)
                    {
                        try
                        {
                            // System.Version needs two to four numeric parts, so "5" alone is
                            // rejected and wrapped in an ArgumentException.
                            m_minimumVersion = new Version(split[0]);
                        }
                        catch (Exception e)
                        {
                            throw new ArgumentException(null, "VersionString", e);
                        }
                    }
                    if (split.Length >= 2)
                    {
                        try
                        {
                            m_maximumVersion = new Version(split[1]);
                        }
                        catch (Exception e)
                        {
                            throw new ArgumentException(null, "VersionString", e);
                        }
                        // Equal bounds are allowed; "2.0-1.0" throws after both fields have
                        // already been assigned.
                        if (MaximumVersion < MinimumVersion)
                        {
                            throw new ArgumentException("Minimum version must be lower or equal to maximum version", "VersionString");
                        }
                    }
                    else
                    {
                        // Clears an old maximum so that assigning a single version turns a range
                        // back into an exact match.
                        m_maximumVersion = null;
                    }
                }
                else
                {
                    // Here the string has already been set to null or empty before this throws.
                    throw new ArgumentNullException("VersionString");
                }
            }
        }

        /// <summary>
        /// Returns true if this version range reflects the <paramref name="version"/> string.
        /// </summary>
        /// <param name="version">Version as a valid <see cref="System.Version"/> string.</param>
        /// <returns>True if it matches.</returns>
        public bool Matches(string version)
        {
            try
            {
                // Parse errors, including a null argument, are rethrown as ArgumentException
                // naming "version".
                return IsMatch(new Version(version));
            }
            catch (Exception e)
            {
                throw new ArgumentException(null, "version", e);
            }
        }

        /// <summary>
        /// Returns true if this version range reflects the <paramref name="version"/> string.
        /// </summary>
        /// <param name="version">System version to use to match.</param>
        /// <returns>True if it matches.</returns>
        public bool IsMatch(System.Version version)
        {
            if (MaximumVersion == null)
            {
                return (MinimumVersion == version);
            }
            return MinimumVersion <= version && version <= MaximumVersion;
        }

        /// <summary>
        /// Starts at 0.0 so that a default-built range has a minimum before any string is set.
        /// </summary>
        private System.Version m_minimumVersion = new System.Version(0, 0);
    }

    /// <summary>
    /// Defines a PackageCompatibilityEntries class.
    /// Defines an installer data file and the compatibility requirements
    /// for the package.
    /// </summary>
    [Serializable]
    public class PackageCompatibility
    {
        private static XmlSerializer XmlSerializer { get { return m_xmlSerializer; } }
        /// <summary>
        /// One serializer shared by all instances, created once per type.
        /// </summary>
        private static XmlSerializer m_xmlSerializer = new XmlSerializer(typeof(PackageCompatibility));

        /// <summary>
        /// List of ELREVIA package.
        /// </summary>
        [XmlElement("ElreviaPackage")]
        public ElreviaPackages ElreviaPackages { get; set; }

        /// <summary>
        /// Initializes a PackageCompatibility object.
        /// </summary>
        public PackageCompatibility()
        {
            ElreviaPackages = new ElreviaPackages();
        }

        /// <summary>
        /// Initializes a PackageCompatibility object with the packages a product specification lists.
        /// </summary>
        /// <param name="elreviaPackages">List of ELREVIA packages; null leaves the list empty.</param>
        public PackageCompatibility(ElreviaPackages elreviaPackages)
            : this()
        {
            if (elreviaPackages != null)
            {
                ElreviaPackages = elreviaPackages;
            }
        }

        /// <summary>
        /// Gets compatibility entry information for a package.
        /// </summary>
        /// <param name="package">CDS package.</param>
        /// <returns>Compatibility class object for the package.</returns>
        public IEnumerable<ElreviaPackage> GetEntriesForPackage(Manifest.CDSPackage.Package package)
        {
            // Guid.Parse runs once per entry and throws FormatException for a bad package Id; a
            // bad package version throws from Matches.
            return ElreviaPackages.Where(p => (p.Id == Guid.Parse(package.General.Id)) && p.VersionRange.Matches(package.General.Version));
        }

        /// <summary>
        /// Determines if a ELREVIA package is compatible with a product and its version.
        /// </summary>
        /// <param name="package">CDS package.</param>
        /// <param name="product">Product name.</param>
        /// <param name="productVersion">Product version.</param>
        /// <returns>True if the package is compatible with the product and its version.</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Valvilia.Common.Diagnostics.Trace.WriteLine(System.String)", Justification = "Nothing to localize.")]
        public bool IsPackageCompatible(Manifest.CDSPackage.Package package, string product, System.Version productVersion)
        {
            foreach (ElreviaPackage p in GetEntriesForPackage(package))
            {
                // Product names are compared ignoring case, unlike CanInstallPackages.
                if (p.CompatibleProducts.Any(cp =>
                    cp.Name.Equals(product, StringComparison.OrdinalIgnoreCase)
                    && cp.VersionRange.IsMatch(productVersion)
                ))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// States whether at least one package can be installed for the current product.
        /// </summary>
        /// <param name="product">Name of the product.</param>
        /// <param name="productVersion">Version of the product.</param>
        /// <returns>True if installation is possible.</returns>
        public bool CanInstallPackages(string product, System.Version productVersion)
        {
            // Ignores package Id and version; true if any entry lists this product in range. The
            // name comparison is case-sensitive.
            return ElreviaPackages.Any(p => p.CompatibleProducts.Any(cp => { return cp.Name == product && cp.VersionRange.IsMatch(productVersion); }));
        }

        /// <summary>
        ///Serializes itself into an XmlDocument
        /// </summary>
        /// <returns>Xml document with the serialized PackageCompatibility class.</returns>
        public XmlDocument ToXmlDocument()
        {
            XmlDocument doc = null;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8))
                {
                    XmlSerializer.Serialize(xmlTextWriter, this);
                    // The writer has flushed the serialized content by this point; the stream is
                    // rewound so the document reads from the start.
                    memoryStream.Position = 0;
                    // Keeps whitespace so the document's content matches what the serializer
                    // wrote.
                    doc = new XmlDocument { PreserveWhitespace = true };
                    doc.Load(memoryStream);
                }
            }
            return doc;
        }

        /// <summary>
        /// Loads the <see cref="PackageCompatibility"/> from the specified file.
        /// </summary>
        /// <param name="fileName">The file name to load the image from.</param>
        /// <returns>The loaded <see cref="PackageCompatibility"/> instance.</returns>
        public static PackageCompatibility Load(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps external entities and DTDs referenced by the file from being
            // loaded.
            doc.XmlResolver = null;
            doc.Load(fileName);
            // The signature is checked on the loaded document before deserializing; if the check
            // throws, nothing is returned.
            JaldeMex.Installer.Cryptography.Signing.VerifyXmlDocument(doc);
            return (PackageCompatibility)XmlSerializer.Deserialize(new XmlNodeReader(doc));
        }
    }
}
