/*
 * Collects e-design items from a package folder in two groups, rule assemblies first and then
 * module descriptions. Rule assemblies are files named *.rule.dll, and their display name and
 * revision come from the file's version resource. Module descriptions are *.moduledesc.xml and
 * *.coredesc.xml files. Their title, version and vendor are read with a forward-only XML scan. A
 * module description is still reported when that read fails, just without a display name or
 * revision.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;

#endregion

#pragma warning disable 1591

namespace JaldeMex.RepositoryService.Client.ValviliaExtensions
{
    [ValviliaExtension(ExtensionName = "edesign")]
    internal sealed class EdesignExtension : IValviliaExtension
    {
        #region Public Methods

        public IEnumerable<Installer.Manifest.ValviliaPackage.InstallationItem> FindInstallationItems(string path)
        {
            if (!Directory.Exists(path))
                return Enumerable.Empty<Installer.Manifest.ValviliaPackage.InstallationItem>();

            List<Installer.Manifest.ValviliaPackage.InstallationItem> retVal = new List<Installer.Manifest.ValviliaPackage.InstallationItem>();
            // AddRange enumerates both iterators here, so all files are scanned before this method
            // returns.
            retVal.AddRange(GetAllRuleAssemblies(path));
            retVal.AddRange(GetAllModuleDescriptions(path));
            return retVal;
        }

        #endregion

        #region Private Methods

        private static IEnumerable<Installer.Manifest.ValviliaPackage.InstallationItem> GetAllRuleAssemblies(string path)
        {
            var files = Directory.EnumerateFiles(path, "*.rule.dll", SearchOption.AllDirectories);
            foreach (var dllFilePath in files)
            {
                var item = new Installer.Manifest.ValviliaPackage.InstallationItem();
                item.ArtifactType = Installer.Manifest.ValviliaPackage.ArtifactType.EdesignRuleAssembly;
                item.LocalPath = PathHelper.GetRelativePath(path, dllFilePath); // It's the path of a .dll file.

                // The following lines get the "ProductName" and the "ProductVersion" from the version information of the .dll file.
                var fileVersionInfo = FileVersionInfo.GetVersionInfo(dllFilePath);
                // ProductName and ProductVersion can be null when the DLL's version resource lacks
                // them, and they are copied as they are.
                item.DisplayName = fileVersionInfo.ProductName;
                item.Revision = fileVersionInfo.ProductVersion;

                yield return item;
            }
        }

        private static IEnumerable<Installer.Manifest.ValviliaPackage.InstallationItem> GetAllModuleDescriptions(string path)
        {
            // Distinct drops any path returned by both searches, so each file yields at most one
            // item.
            var files =
                new[] {"*.moduledesc.xml", "*.coredesc.xml"}
                .SelectMany(searchPattern => Directory.EnumerateFiles(path, searchPattern, SearchOption.AllDirectories))
                .Distinct();

            foreach (var moduleDescriptionFilePath in files)
            {
                var item = new Installer.Manifest.ValviliaPackage.InstallationItem();
                item.ArtifactType = Installer.Manifest.ValviliaPackage.ArtifactType.EdesignModuleDescription;
                item.LocalPath = PathHelper.GetRelativePath(path, moduleDescriptionFilePath);

                // The following lines get the "Title", the "Version", the "Vendor" from the "...moduledesc.xml" file.
                try
                {
                    // Any failure to read the identification leaves DisplayName and Revision unset
                    // but still yields the item.
                    var moduleIdentification = ExtractModuleIdentification(moduleDescriptionFilePath);
                    // For example, Title "Drive", Version "1.2" and Vendor "X" give "Drive, 1.2
                    // (X)", with "1.2" as the revision.
                    item.DisplayName = string.Format("{0}, {1} ({2})", moduleIdentification.Item1,
                        moduleIdentification.Item2, moduleIdentification.Item3);
                    item.Revision = moduleIdentification.Item2;
                }
                catch (Exception)
                {
                    // Don't do anything.
                }

                yield return item;
            }
        }

        /// <summary>
        /// Expects a ModuleIdentification element whose first Title descendant is followed by
        /// Version and then Vendor as later siblings. ReadElementContentAsString moves past each
        /// element, so the IsStartElement checks cover the case where the reader already sits on
        /// the next wanted element. If an element is missing, the reader is not on an element and
        /// the read throws, which the caller catches.
        /// </summary>
        private static Tuple<string, string, string> ExtractModuleIdentification(string path)
        {
            string title, version, vendor;

            using (XmlReader reader = XmlReader.Create(path))
            {
                reader.ReadToFollowing("ModuleIdentification");
                reader.ReadToDescendant("Title");
                title = reader.ReadElementContentAsString();
                if (!reader.IsStartElement("Version"))
                    reader.ReadToNextSibling("Version");
                version = reader.ReadElementContentAsString();
                if (!reader.IsStartElement("Vendor"))
                    reader.ReadToNextSibling("Vendor");
                vendor = reader.ReadElementContentAsString();
            }

            return Tuple.Create(title, version, vendor);
        }

        #endregion
    }
}

#pragma warning restore 1591
