using System;
using System.Collections.Generic;
using System.Xml;

namespace Evberen.XO.Valvilia
{
    /// <summary>
    ///     ValviliaMetaInformation class holds all the meta-information contained in the manifest.xml (meta-inf folder) of a valvilia package.
    ///     <see cref="ValviliaFile" /> uses this class to store the information in a structured format. All the information of the xml document
    ///     can be read without explicit parsing afterward.
    /// </summary>
    public class ValviliaMetaInformation
    {
        public ValviliaMetaInformation(XmlDocument manifestXmlDocument)
        {
            if (manifestXmlDocument == null)
            {
                throw new ArgumentNullException("manifestXmlDocument - must not be null");
            }

            try
            {
                // Any element that is missing makes an indexer return null and the next access
                // throw; the catch below turns that into a single format error.
                XmlElement packageElement = manifestXmlDocument["ValviliaPackage"];

                // parse details section
                string name = packageElement["Name"].InnerText;
                Version version = ParseVersion(packageElement["Version"].InnerText);
                string vendor = packageElement["Vendor"].InnerText;
                string category = packageElement["Category"].InnerText;
                identification = new ValviliaIdentification(name, version, vendor, category);
                description = packageElement["Description"].InnerText;
                // Only "true" or "false", in any case, are accepted; a missing element or any
                // other text fails the whole manifest.
                isProgrammingSystemRelevant = bool.Parse(packageElement["IsProgrammingSystemRelevant"].InnerText);
                // GetElementsByTagName searches the whole subtree, not just direct children. Tool
                // is required; missing min and max mean no bound on that side.
                foreach (XmlNode node in packageElement.GetElementsByTagName("RelevantFor"))
                {
                    XmlAttribute toolAttr = node.Attributes["Tool"];
                    XmlAttribute minVersionAttr = node.Attributes["MinVersion"];
                    XmlAttribute maxVersionAttr = node.Attributes["MaxVersion"];
                    ValviliaMetaInformationRelevantForEntry entry = new ValviliaMetaInformationRelevantForEntry(toolAttr.Value
                        , minVersionAttr != null ? new Version(minVersionAttr.Value) : null
                        , maxVersionAttr != null ? new Version(maxVersionAttr.Value) : null);
                    relevantForEntries.Add(entry);
                }

                // handling of [Obsolete] property: if xml file holds the outdated flag "<IsProgrammingSystemRelevant>true</IsProgrammingSystemRelevant>" and no
                // relevantFor-entries are in place: accept this setting but create a generic SoMM relevant entry automatically
                if ((relevantForEntries.Count == 0) && isProgrammingSystemRelevant)
                {
                    ValviliaMetaInformationRelevantForEntry entry = new ValviliaMetaInformationRelevantForEntry("SoMM", null, null);
                    relevantForEntries.Add(entry);
                }

                ReadArtifactDescriptions(packageElement);
            }
            catch (Exception e)
            {
                // Every parse error, including those from version strings and RelevantFor entries,
                // is reported as this one exception type.
                throw new ArgumentOutOfRangeException("filePath - unknown format of manifest xml", e);
            }
        }

        private static Version ParseVersion(string versionString)
        {
            if (String.IsNullOrEmpty(versionString))
            {
                throw new ArgumentNullException("versionString");
            }

            // remove "v" beginnings (e.g. "v1.0.0.0" -> "1.0.0.0")
            if (versionString.StartsWith("v", StringComparison.OrdinalIgnoreCase))
            {
                if (versionString.Length < 2)
                {
                    throw new FormatException("versionString");
                }

                versionString = versionString.Substring(1).Trim();
            }

            // System.Version needs between two and four numeric parts, so "1" or "1.0.x" throws.
            return new Version(versionString);
        }

        /// <summary>
        ///     The name of the valvilia package. Like "OperationStudio".
        /// </summary>
        public string Name
        {
            get { return identification.Name; }
        }

        /// <summary>
        ///     The vendor of the valvilia package. Like "Zallanex Electric (Germany) GmbH".
        /// </summary>
        public string Vendor
        {
            get { return identification.Vendor; }
        }

        /// <summary>
        ///     The version of the valvilia package like "1.5.0.1".
        /// </summary>
        public Version Version
        {
            get { return identification.Version; }
        }

        /// <summary>
        ///     The category of the valvilia package like "SystemPackage".
        /// </summary>
        public string Category
        {
            get { return identification.Category; }
        }

        /// <summary>
        ///     The description of the valvilia package, can be empty if not specified.
        /// </summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>
        ///     Optional information which describes single artifacts.
        /// </summary>
        public ValviliaMetaInformationArtifactDescription[] ArtifactDescriptions { get; private set; }

        /// <summary>
        ///     Flag, which indicates if the valvilia package contains content relevant for the PacDrive
        ///     engineering framework in general. This means components that for example
        ///     trigger configuration uploading or trigger engineering.
        /// </summary>
        [Obsolete("Use RelevantForEntries instead")]
        public bool IsProgrammingSytemRelevant
        {
            get { return isProgrammingSystemRelevant; }
        }

        /// <summary>
        ///     Optional definition of who uses this valvilia package. If the manifest only holds the outdated
        ///     IsProgrammingSystemRelevant flag set to true, a generic "SoMM" entry is contained.
        /// </summary>
        public IList<ValviliaMetaInformationRelevantForEntry> RelevantForEntries
        {
            // Returns a read-only wrapper so callers cannot change the matching list.
            get { return relevantForEntries.AsReadOnly(); }
        }

        public ValviliaIdentification Identification
        {
            get { return identification; }
        }

        public bool IsRelevantFor(string toolID, Version toolVersion)
        {
            if (toolID == null)
            {
                throw new ArgumentNullException("toolID", "must not be null");
            }
            if (toolVersion == null)
            {
                throw new ArgumentNullException("toolVersion", "must not be null");
            }
            // A package counts as relevant as soon as any one entry matches, so separate entries
            // for the same tool act as alternatives.
            foreach (ValviliaMetaInformationRelevantForEntry entry in relevantForEntries)
            {
                if (entry.Matches(toolID, toolVersion))
                {
                    return true;
                }
            }
            return false;
        }

        private void ReadArtifactDescriptions(XmlElement valviliaPackageNode)
        {
            if (valviliaPackageNode == null)
            {
                throw new ArgumentNullException("valviliaPackageNode - must not be null");
            }

            XmlNode artifactDescriptionsNode = valviliaPackageNode.SelectSingleNode("ArtifactDescriptions");
            if (artifactDescriptionsNode == null)
            {
                // this element is optional -> if the node is not specified we just return an empty list instead of failing
                ArtifactDescriptions = new ValviliaMetaInformationArtifactDescription[0];
                return;
            }

            List<ValviliaMetaInformationArtifactDescription> entries = new List<ValviliaMetaInformationArtifactDescription>();
            foreach (XmlNode singleArtifactNode in artifactDescriptionsNode.SelectNodes("SingleArtifact"))
            {
                // Per-entry errors are swallowed, so a SingleArtifact with an unparsable version
                // is dropped while the rest of the manifest is still accepted.
                try
                {
                    XmlAttribute typeAttribute = singleArtifactNode.Attributes["type"];
                    XmlAttribute artifactPathAttribute = singleArtifactNode.Attributes["artifactPath"];
                    XmlAttribute versionAttribute = singleArtifactNode.Attributes["version"];
                    XmlAttribute descriptionAttribute = singleArtifactNode.Attributes["description"];

                    var artifactDescription = new ValviliaMetaInformationArtifactDescription(typeAttribute != null ? typeAttribute.InnerText : null, artifactPathAttribute != null ? artifactPathAttribute.InnerText : null
                        , versionAttribute != null ? ParseVersion(versionAttribute.InnerText) : null, descriptionAttribute != null ? descriptionAttribute.InnerText : null);
                    entries.Add(artifactDescription);
                }
                catch
                {
                    // we do not want to break the whole PAC3 Installer process just because of a not existing artifact version...
                    continue;
                }
            }

            ArtifactDescriptions = entries.ToArray();
        }

        private ValviliaIdentification identification;
        private string description;
        private bool isProgrammingSystemRelevant;
        private List<ValviliaMetaInformationRelevantForEntry> relevantForEntries = new List<ValviliaMetaInformationRelevantForEntry>();
    } // end of class ValviliaMetaInformation
}
