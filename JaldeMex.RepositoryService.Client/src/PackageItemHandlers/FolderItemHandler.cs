namespace JaldeMex.RepositoryService.Client.PackageItemHandlers
{
    using System;
    using System.IO;

    using global::JaldeMex.Installer.Manifest.CDSPackage;

    using Valvilia.Common.RemotingTypes;

    /// <summary>
    /// Copies a folder of a package with all its files and subfolders into its target folder,
    /// which is resolved from the package's target directory definitions below the Logic Builder
    /// folder, and removes that target folder again.
    /// </summary>
    internal sealed class FolderItemHandler : IPackageItemHandler
    {
        private readonly PackageComponentItemsFolder item;

        private readonly TargetConfiguration targetConfiguration;

        public FolderItemHandler(PackageComponentItemsFolder item, TargetConfiguration targetConfiguration)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item), "item is null.");
            }

            if (targetConfiguration == null)
            {
                throw new ArgumentNullException(nameof(targetConfiguration), "targetConfiguration is null.");
            }

            this.item = item;
            this.targetConfiguration = targetConfiguration;
        }

        /// <summary>
        /// Returns MissingPath when the folder is not in the package. Existing files are replaced.
        /// </summary>
        public RemotingResult Install(string tempDirPath, Package package)
        {
            string sourcePath = Path.Combine(tempDirPath, this.item.Path);
            if (!Directory.Exists(sourcePath))
            {
                return new RemotingResult(RepositoryActionResult.MissingPath, string.Empty, this.item.Name);
            }

            try
            {
                string targetPath = this.GetTargetFolderPath(package);
                foreach (string sourceFilePath in Directory.EnumerateFiles(sourcePath, "*", SearchOption.AllDirectories))
                {
                    string targetFilePath = Path.Combine(targetPath, PathHelper.GetRelativePath(sourcePath + Path.DirectorySeparatorChar, sourceFilePath));
                    Directory.CreateDirectory(Path.GetDirectoryName(targetFilePath));
                    File.Copy(sourceFilePath, targetFilePath, true);
                }

                return new RemotingResult(RepositoryActionResult.Success, string.Empty, this.item.Name);
            }
            catch (Exception e)
            {
                return new RemotingResult(RepositoryActionResult.Error, string.Empty, this.item.Name) { Exception = e };
            }
        }

        /// <summary>
        /// Deletes the target folder with its content and the folders above it, up to the Logic
        /// Builder folder, that it leaves empty. A folder that is not there answers
        /// NotRemovedButIgnored.
        /// </summary>
        public RemotingResult Uninstall(Package package)
        {
            string targetPath = this.GetTargetFolderPath(package);
            if (!Directory.Exists(targetPath))
            {
                return new RemotingResult(RepositoryActionResult.NotRemovedButIgnored, string.Empty, this.item.Name);
            }

            try
            {
                Directory.Delete(targetPath, true);
                PathHelper.DeleteEmptyParentFoldersRecursively(targetPath, PathHelper.SplitRelativePath(package.ResolveTargetDirectoryReference(this.item.TargetFolder)).Length - 1);
                return new RemotingResult(RepositoryActionResult.Success, string.Empty, this.item.Name);
            }
            catch (Exception e)
            {
                return new RemotingResult(RepositoryActionResult.Error, string.Empty, this.item.Name) { Exception = e };
            }
        }

        private string GetTargetFolderPath(Package package)
        {
            return Path.Combine(this.targetConfiguration.GetLogicBuilderPath(), package.ResolveTargetDirectoryReference(this.item.TargetFolder));
        }
    }
}
