/*
 * Keeps the list of installed packages in an XML file on disk, under a root element with one
 * Package element per identification. Every AddEntry and every enumeration first reloads the file
 * into the shared xmlDocument field, so nothing read by an earlier call is reused. AddEntry either
 * appends a new Package element or, when one with an equal identification exists, replaces only
 * its InstalledBy child, then saves the whole document back. Enumeration turns each Package
 * element back into an InstalledValviliaMarkerEntry through ReadEntry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Evberen.XO.Valvilia
{
    // represents the InstalledComponents.xml file
    public class InstalledValviliaMarkerFile : IEnumerable<InstalledValviliaMarkerEntry>
    {
        private string filePath;
        private XmlDocument xmlDocument;

        public InstalledValviliaMarkerFile(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath", "must not be null");
            }

            this.filePath = filePath;
        }

        /// <summary>
        ///     Manages writing a new package element into the file. In case there are already existing
        ///     packages stored in the file, these packages will be preserved. "The life cycle of the file is
        ///     independent from the life cycle of a concrete instance of InstalledValviliaMarkerFile".
        /// </summary>
        public void AddEntry(InstalledValviliaMarkerEntry entry)
        {
            // Reloading here means entries written to the file since the last call are kept when
            // the document is saved again.
            LoadDocument();
            XmlNode parent = xmlDocument.DocumentElement;

            XmlNode existingPackageNode = null;
            // Only the first Package with an equal identification is updated. ReadEntry throws if
            // an existing Package lacks its Name, Version, Vendor or Category element or holds an
            // unparsable version, and then nothing is saved.
            foreach (XmlNode currentNode in parent.ChildNodes)
            {
                if (IsPackageNode(currentNode))
                {
                    InstalledValviliaMarkerEntry existingEntry = ReadEntry(currentNode);
                    // This uses the overloaded == of ValviliaIdentification, which compares values, so
                    // name, vendor and category match regardless of case.
                    if (existingEntry.Identification == entry.Identification)
                    {
                        existingPackageNode = currentNode;
                        break;
                    }
                }
            }

            if (existingPackageNode == null)
            {
                CreatePackageNode(parent, entry);
            }
            else
            {
                // Name, Version, Vendor and Category of the matched node stay as they are. The old
                // InstalledBy is removed first so that at most one remains, and if the new entry
                // has no installer, none is written back.
                XmlNode installedByNode = existingPackageNode["InstalledBy"];
                if (installedByNode != null)
                {
                    existingPackageNode.RemoveChild(installedByNode);
                }
                AddInstalledByInfoToPackageNode(existingPackageNode, entry);
            }

            // This writes the full document, including Package elements this call did not touch.
            xmlDocument.Save(filePath);
        }

        private void LoadDocument()
        {
            xmlDocument = new XmlDocument();
            // With no resolver, references to external resources such as a DTD are not fetched
            // while loading.
            xmlDocument.XmlResolver = null;
            // Only a missing file or directory and malformed XML fall back to an empty root; other
            // failures, such as denied access, propagate to the caller.
            try
            {
                xmlDocument.Load(filePath);
            }
            catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException || e is XmlException)
            {
                // file not found, or content not valid, so create a fresh document
                xmlDocument.AppendChild(xmlDocument.CreateNode(XmlNodeType.Element, "InstalledComponentPackages", null));
            }
        }

        private void CreatePackageNode(XmlNode parent, InstalledValviliaMarkerEntry entry)
        {
            XmlNode packageNode = AddChildXmlTag(parent, "Package", null);

            // add package information
            AddChildXmlTag(packageNode, "Name", entry.Identification.Name);
            AddChildXmlTag(packageNode, "Version", entry.Identification.Version.ToString());
            AddChildXmlTag(packageNode, "Vendor", entry.Identification.Vendor);
            AddChildXmlTag(packageNode, "Category", entry.Identification.Category);

            AddInstalledByInfoToPackageNode(packageNode, entry);
        }

        /// <summary>
        ///     Add an InstalledBy-node if available in the provided entry.
        /// </summary>
        private void AddInstalledByInfoToPackageNode(XmlNode packageNode, InstalledValviliaMarkerEntry entry)
        {
            // Checking only the version is enough because the entry constructor guarantees the
            // tool is set whenever the version is.
            if (entry.InstalledByVersion != null)
            {
                XmlNode installedBy = AddChildXmlTag(packageNode, "InstalledBy", null);
                AddAttribute(installedBy, "Tool", entry.InstalledByTool);
                AddAttribute(installedBy, "Version", entry.InstalledByVersion.ToString());
            }
        }

        private XmlNode AddChildXmlTag(XmlNode parent, string tagName, string tagContentText)
        {
            XmlNode xmlTag = xmlDocument.CreateNode(XmlNodeType.Element, tagName, null);
            XmlNode xmlChild = parent.AppendChild(xmlTag);
            xmlChild.InnerText = tagContentText;
            return xmlChild;
        }

        private XmlAttribute AddAttribute(XmlNode tag, string attributeName, string attributeValue)
        {
            XmlAttribute xmlAttribute = xmlDocument.CreateAttribute(attributeName);
            xmlAttribute.Value = attributeValue;
            tag.Attributes.Append(xmlAttribute);
            return xmlAttribute;
        }

        private InstalledValviliaMarkerEntry ReadEntry(XmlNode node)
        {
            if (!IsPackageNode(node))
            {
                throw new ArgumentOutOfRangeException("node", "not a valid entry");
            }

            string name = node["Name"].InnerText;
            var version = new Version(node["Version"].InnerText);
            string vendor = node["Vendor"].InnerText;
            string category = node["Category"].InnerText;

            string installedByTool;
            Version installedByVersion;
            XmlNode installedByNode = node["InstalledBy"];
            if (installedByNode == null)
            {
                installedByTool = "SoMM";
                installedByVersion = new Version(1, 32, 0, 0);
            }
            else
            {
                installedByTool = installedByNode.Attributes["Tool"].Value;
                installedByVersion = new Version(installedByNode.Attributes["Version"].Value);
            }

            var identification = new ValviliaIdentification(name, version, vendor, category);
            return new InstalledValviliaMarkerEntry(identification, installedByTool, installedByVersion);
        }

        private bool IsPackageNode(XmlNode node)
        {
            // The name comparison is case-sensitive, and whitespace, comments and other node types
            // are skipped.
            return (node.NodeType == XmlNodeType.Element) && (node.Name == "Package");
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<InstalledValviliaMarkerEntry> GetEnumerator()
        {
            // Enumeration reloads the file each time it runs. A missing file, or one whose content is
            // not valid XML, yields an empty sequence instead of an error.
            LoadDocument();
            // Because this is an iterator, the body, including LoadDocument, runs on the first
            // MoveNext, not when GetEnumerator is called.
            foreach (XmlNode node in xmlDocument.DocumentElement.ChildNodes)
            {
                if (IsPackageNode(node))
                {
                    yield return ReadEntry(node);
                }
            }
        }
    } // end of class InstalledValviliaMarkerFile
}
