/*
 * Keeps an artifact list XML document and a dictionary of revision by file name side by side. The
 * root element holds Artifact elements with FileName and Revision attributes. Init builds the
 * dictionary once at construction, reads go through the dictionary, and SetArtifact and
 * RemoveArtifact edit both the XML tree and the dictionary so the two stay in step. The static
 * Load and Save methods read and write the underlying XML, so edits persist only after Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;


#pragma warning disable 1591

namespace JaldeMex.RepositoryService.Client.OnlineHelpInstallation
{
    internal sealed class ArtifactsXmlDocument
    {
        #region Private Fields

        private XmlDocument xmlDoc;
        /// <summary>
        /// Keys are FileName attribute values compared with the default case-sensitive comparer, so
        /// "Help.chm" and "help.chm" are different artifacts.
        /// </summary>
        private Dictionary<string, int> revisionsByArtifact;

        #endregion

        #region Public Constructors

        public ArtifactsXmlDocument(XmlDocument xmlDoc)
        {
            this.xmlDoc = xmlDoc;
            Init();
        }

        #endregion

        #region Public Properties

        public IEnumerable<string> ArtifactFilenames
        {
            get { return revisionsByArtifact.Keys; }
        }

        #endregion

        #region Public Methods

        public bool ExistsArtifact(string artifactFilename)
        {
            return revisionsByArtifact.ContainsKey(artifactFilename);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name, so callers check ExistsArtifact first
        /// when the name may be absent.
        /// </summary>
        public int GetArtifactRevision(string artifactFilename)
        {
            return revisionsByArtifact[artifactFilename];
        }

        public int ArtifactCount
        {
            get { return revisionsByArtifact.Count; }
        }

        /// <summary>
        /// Updates the first Artifact element whose file name matches, or appends a new element to
        /// the root when none does, then sets the dictionary entry. An existing matching element
        /// must carry an attribute named exactly "Revision", or the indexer returns null and the
        /// update throws.
        /// </summary>
        public void SetArtifact(string artifactName, int artifactRevision)
        {
            bool foundItem = false;

            foreach (XmlNode node in xmlDoc.DocumentElement.GetElementsByTagName("Artifact"))
            {
                if (GetFileName(node) == artifactName)
                {
                    node.Attributes["Revision"].Value = artifactRevision.ToString();
                    foundItem = true;
                    break;
                }
            }

            if (!foundItem)
            {
                XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, "Artifact", null);
                XmlAttribute artifactNameAttribute = xmlDoc.CreateAttribute("FileName");
                XmlAttribute artifactRevisionAttribute = xmlDoc.CreateAttribute("Revision");

                artifactNameAttribute.Value = artifactName;
                artifactRevisionAttribute.Value = artifactRevision.ToString();
                
                node.Attributes.Append(artifactNameAttribute);
                node.Attributes.Append(artifactRevisionAttribute);
                xmlDoc.DocumentElement.AppendChild(node);
            }

            revisionsByArtifact[artifactName] = artifactRevision;
        }

        /// <summary>
        /// Removes the first matching Artifact element and then its dictionary entry. When no
        /// element matches, it throws before the dictionary is touched, so both stores remain
        /// unchanged.
        /// </summary>
        public void RemoveArtifact(string artifactName)
        {
            XmlElement topElement = xmlDoc.DocumentElement;
            bool foundItem = false;

            foreach (XmlNode node in topElement.GetElementsByTagName("Artifact"))
            {
                if (GetFileName(node) == artifactName)
                {
                    // RemoveChild requires the element to be a direct child of the root, because
                    // GetElementsByTagName also returns deeper descendants. The loop stops right
                    // after the removal, so the live node list is not iterated after the tree
                    // changes.
                    topElement.RemoveChild(node);
                    foundItem = true;
                    break;
                }
            }

            if (!foundItem)
                throw new ArgumentOutOfRangeException("no such item");

            revisionsByArtifact.Remove(artifactName);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Matches the attribute name ignoring case, so "FileName" and "FILENAME" both work.
        /// Returns the first match, or an empty string when the element has no such attribute.
        /// </summary>
        private string GetFileName(System.Xml.XmlNode ArtifactNode)
        {
            foreach (System.Xml.XmlAttribute XMLAttr in ArtifactNode.Attributes)
            {
                if (XMLAttr.Name.ToLower() == "filename")
                {
                    return XMLAttr.Value;
                }
            }
            return String.Empty;
        }
        /// <summary>
        /// Runs once at construction. A non-numeric Revision makes int.Parse throw FormatException,
        /// a missing Revision attribute throws NullReferenceException, and two elements with the
        /// same file name make Add throw, so any of these stops the document from loading.
        /// </summary>
        private void Init()
        {
            revisionsByArtifact = new Dictionary<string, int>();

            foreach (XmlNode node in xmlDoc.DocumentElement.GetElementsByTagName("Artifact"))
            {
                string filename = GetFileName(node);
                int revision = int.Parse(node.Attributes["Revision"].Value);

                revisionsByArtifact.Add(filename, revision);
            }
        }

        #endregion

        #region Public Static Methods

        public static ArtifactsXmlDocument Load(Stream stream)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(stream);
            return new ArtifactsXmlDocument(xmlDoc);
        }

        public static ArtifactsXmlDocument Load(string filename)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(filename);
            return new ArtifactsXmlDocument(xmlDoc);
        }

        /// <summary>
        /// Writes the XML as it stands, including every SetArtifact and RemoveArtifact change made
        /// since loading.
        /// </summary>
        public static void Save(ArtifactsXmlDocument doc, Stream stream)
        {
            doc.xmlDoc.Save(stream);
        }

        public static void Save(ArtifactsXmlDocument doc, string filename)
        {
            doc.xmlDoc.Save(filename);
        }

        #endregion
    }
}

#pragma warning restore 1591
