/*
 * Classifies every file under the content folder, at any depth, as a library, device description
 * or firmware item by its file extension. An .xml file counts only when its root element matches
 * one of the known device description formats. An .eds, .gsd or .gse file counts only when no such
 * XML names it in a LocalFile element. Each item carries its path relative to the content folder.
 * Files that fit no rule are skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using JaldeMex.Installer.Manifest;
using ValviliaPackage = JaldeMex.Installer.Manifest.ValviliaPackage;

namespace JaldeMex.RepositoryService.Client.ValviliaExtensions
{
    /// <summary>
    /// The finder matches this name against the package folder name ignoring case.
    /// </summary>
    [ValviliaExtension(ExtensionName = "content")]
    internal sealed class ContentExtension : IValviliaExtension
    {
        #region Private Const Fields

        private const string SDDML_ROOT_NAME = "Device";
        private const string SDDML_FIRST_CHILD_NAME = "SDDML_Version";
        private const string GSDML_NAMESPACE_URI = "http://www.profibus.com/GSDML/2003/11/DeviceProfile";
        private const string GSDML_ROOT_NAME = "ISO15745Profile";
        private const string NATIVE_DEVDESC_NAMESPACE_URI = "http://www.3s-software.com/schemas/DeviceDescription-1.0.xsd";
        private const string NATIVE_DEVDESC_ROOT_NAME = "DeviceDescription";
        private const string ETHERCATINFO_ROOT_NAME = "EtherCATInfo";

        #endregion

        #region Public Methods

        public IEnumerable<ValviliaPackage.InstallationItem> FindInstallationItems(string path)
        {
            // Because this is an iterator, the existence check and the whole file scan run only
            // when the caller enumerates the result.
            if (!Directory.Exists(path)) yield break;

            foreach (var filePath in Directory.EnumerateFiles(path, "*", System.IO.SearchOption.AllDirectories))
            {
                // Lowercasing lets ".XML" or ".Library" match the cases below.
                string extension = Path.GetExtension(filePath).ToLower();
                var item = new ValviliaPackage.InstallationItem();

                switch (extension)
                {
                    case ".compiled-library":
                    case ".compiled-library-ge33":
                    case ".library":
                        item.ArtifactType = ValviliaPackage.ArtifactType.Library;
                        break;
                    case ".xml":
                        if (!IsValidDeviceDescription(filePath))
                        {
                            continue;
                        }
                        item.ArtifactType = ValviliaPackage.ArtifactType.DeviceDescription;
                        break;
                    case ".eds":
                    case ".gsd":
                    case ".gse":
                        // Each such file triggers a fresh scan and parse of every .xml file under
                        // the root, so the cost grows with both counts.
                        if (!IsImportNecessary(filePath, path))
                        {
                            continue;
                        }
                        item.ArtifactType = ValviliaPackage.ArtifactType.DeviceDescription;
                        break;
                    case ".fw":
                    case ".dat":
                    case ".cmds":
                    case ".blh":
                    case ".bpd":
                    case ".zip":
                        item.ArtifactType = ValviliaPackage.ArtifactType.Firmware;
                        break;
                    default:
                        continue;
                }
                // Only the relative path is set here; UniqueId, Revision and DisplayName stay at
                // whatever the item type defaults to.
                item.LocalPath = PathHelper.GetRelativePath(path, filePath);
                yield return item;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns false when a valid device description contains the exact text
        /// "&lt;LocalFile&gt;dev.eds&lt;/LocalFile&gt;" for a file named dev.eds. The match is a
        /// plain, case-sensitive substring test, so extra whitespace or other capitalisation inside
        /// the tag is not recognised.
        /// </summary>
        private static bool IsImportNecessary(string filePath, string rootPath)
        {
            foreach (var devDescPath in Directory.EnumerateFiles(rootPath, "*.xml", System.IO.SearchOption.AllDirectories))
            {
                if (IsValidDeviceDescription(devDescPath))
                {
                    if (File.ReadAllText(devDescPath).Contains("<LocalFile>" + Path.GetFileName(filePath) + "</LocalFile>"))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Loads the whole file and checks only its root element: an SDDML root with the expected
        /// first child, a GSDML or native root in its expected namespace, or an EtherCATInfo root
        /// in any namespace. Any load or parse error, including a root with no children reaching
        /// the SDDML check, prints a warning and returns false.
        /// </summary>
        private static bool IsValidDeviceDescription(string devDescPath)
        {
            try
            {
                using (var reader = XmlReader.Create(devDescPath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(reader);
                    XmlElement root = doc.DocumentElement;

                    if ((root.LocalName == SDDML_ROOT_NAME) && (root.FirstChild.LocalName == SDDML_FIRST_CHILD_NAME))
                    {
                        return true; // It's a .sddml file.
                    }
                    if ((root.LocalName == GSDML_ROOT_NAME) && (root.NamespaceURI == GSDML_NAMESPACE_URI))
                    {
                        return true; // It's a .gsdml file.
                    }
                    if ((root.LocalName == NATIVE_DEVDESC_ROOT_NAME) && (root.NamespaceURI == NATIVE_DEVDESC_NAMESPACE_URI))
                    {
                        return true; // It's a .devdesc.xml file.
                    }
                    if (root.LocalName == ETHERCATINFO_ROOT_NAME)
                    {
                        return true; // It's a .esi file.
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Warning: XML {0} will not be used the valvilia becouse it is not a valid xml", devDescPath);
                Console.WriteLine(e.ToString());
            }
            return false;
        }

        #endregion
    }
}
