/*
 * Reports online help files in a package folder. When any artifacts.xml exists anywhere under the
 * folder, only the files listed in those lists become items, each with its listed revision.
 * Otherwise every file under the folder becomes an item with revision "n/a". Both cases use the
 * path relative to the package folder as the UniqueId and the LocalPath. Results are collected
 * into a list, so every lookup and exception happens during the call itself.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldeMex.Installer.Manifest;
using ValviliaPackage = JaldeMex.Installer.Manifest.ValviliaPackage;
using JaldeMex.RepositoryService.Client.OnlineHelpInstallation;

namespace JaldeMex.RepositoryService.Client.ValviliaExtensions
{
    [ValviliaExtension(ExtensionName = "OnlineHelp")]
    internal sealed class DocExtension : IValviliaExtension
    {
        #region Public Methods

        public IEnumerable<ValviliaPackage.InstallationItem> FindInstallationItems(string path)
        {
            if (!Directory.Exists(path))
            {
                return Enumerable.Empty<ValviliaPackage.InstallationItem>();
            }

            List<ValviliaPackage.InstallationItem> retVal = new List<ValviliaPackage.InstallationItem>();

            string[] artifactsXmlFilePaths = Directory.GetFiles(path, "artifacts.xml", System.IO.SearchOption.AllDirectories);

            // A single artifacts.xml anywhere in the tree switches the whole folder to list-based
            // mode, so files outside every list are not reported.
            if (artifactsXmlFilePaths.Length > 0)
            {
                foreach (string artifactsXmlFilePath in artifactsXmlFilePaths)
                {
                    var candidates = AddOnlineHelpArtifactCandidatesForSingleArtifactsXml(path, artifactsXmlFilePath);
                    retVal.AddRange(candidates);
                }
            }
            else
            {
                var candidates = AddOnlineHelpArtifactCandidateWithoutArtifactsXml(path);
                retVal.AddRange(candidates);
            }

            return retVal;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Lists only the files named in one artifacts.xml and resolves them against that file's
        /// folder. For example, with path "C:\pkg\OnlineHelp" and the list in its "en" subfolder,
        /// "help.chm" becomes "en\help.chm". The artifacts.xml file itself is not an item.
        /// </summary>
        private static IEnumerable<ValviliaPackage.InstallationItem> AddOnlineHelpArtifactCandidatesForSingleArtifactsXml(string path, string artifactsXmlFilePath)
        {
            if (!File.Exists(artifactsXmlFilePath))
            {
                yield break;
            }

            ArtifactsXmlDocument artifactsXml = ArtifactsXmlDocument.Load(artifactsXmlFilePath);
            string directoryPath = Path.GetDirectoryName(artifactsXmlFilePath);
            string localPathPrefix = PathHelper.GetRelativePath(path, directoryPath);

            foreach (var artifactFileName in artifactsXml.ArtifactFilenames)
            {
                int revision = artifactsXml.GetArtifactRevision(artifactFileName);
                string artifactLocalPath = Path.Combine(localPathPrefix, artifactFileName);
                if (!File.Exists(Path.Combine(directoryPath, artifactFileName)))
                {
                    // A listed file that does not exist aborts the whole search, because
                    // FindInstallationItems enumerates this iterator immediately.
                    throw new FileNotFoundException("OnlineHelp file present in Artifacts.xml but not in Data", artifactFileName);
                }
                ValviliaPackage.InstallationItem item = new ValviliaPackage.InstallationItem
                {
                    ArtifactType = ValviliaPackage.ArtifactType.OnlineHelpFile,
                    UniqueId = artifactLocalPath,
                    LocalPath = artifactLocalPath,
                    Revision = revision.ToString(),
                    DisplayName = string.Format("{0} (Revision: {1})", artifactFileName, revision)
                };
                yield return item;
            }
        }

        /// <summary>
        /// Every file becomes an item with revision "n/a", for example "de\index.htm" with display
        /// name "index.htm (Revision: n/a)".
        /// </summary>
        private static IEnumerable<ValviliaPackage.InstallationItem> AddOnlineHelpArtifactCandidateWithoutArtifactsXml(string path)
        {
            var files = System.IO.Directory.EnumerateFiles(path, "*", System.IO.SearchOption.AllDirectories);
            foreach (var file in files)
            {
                string uniqueIdAndLocalPath = PathHelper.GetRelativePath(path, file);
                ValviliaPackage.InstallationItem item = new ValviliaPackage.InstallationItem
                {
                    ArtifactType = ValviliaPackage.ArtifactType.OnlineHelpFile,
                    UniqueId = uniqueIdAndLocalPath,
                    LocalPath = uniqueIdAndLocalPath,
                    Revision = "n/a",
                    DisplayName = string.Format("{0} (Revision: {1})", Path.GetFileName(file), "n/a")
                };
                yield return item;
            }
        }

        #endregion
    }
}
