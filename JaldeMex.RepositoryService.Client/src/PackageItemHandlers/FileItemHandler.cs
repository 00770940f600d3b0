namespace JaldeMex.RepositoryService.Client.PackageItemHandlers
{
    using System;
    using System.Diagnostics;
    using System.IO;

    using global::JaldeMex.Installer.Manifest.CDSPackage;

    using Valvilia.Common.RemotingTypes;

    /// <summary>
    /// Copies a single file of a package into its target folder, which is resolved from the
    /// package's target directory definitions below the Logic Builder folder, and removes it again.
    /// </summary>
    internal sealed class FileItemHandler : IPackageItemHandler
    {
        private readonly PackageComponentItemsFile item;

        private readonly TargetConfiguration targetConfiguration;

        public FileItemHandler(PackageComponentItemsFile item, TargetConfiguration targetConfiguration)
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
        /// Returns MissingPath when the file is not in the package. An existing target file is only
        /// replaced as the item's Overwrite option allows, else the item is Skipped.
        /// </summary>
        public RemotingResult Install(string tempDirPath, Package package)
        {
            string sourcePath = Path.Combine(tempDirPath, this.item.Path);
            if (!File.Exists(sourcePath))
            {
                return new RemotingResult(RepositoryActionResult.MissingPath, string.Empty, this.item.Name);
            }

            try
            {
                string targetPath = this.GetTargetFilePath(package);
                if (File.Exists(targetPath) && !MayOverwrite(this.item.Overwrite, sourcePath, targetPath))
                {
                    return new RemotingResult(RepositoryActionResult.Skipped, string.Empty, this.item.Name);
                }

                Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
                File.Copy(sourcePath, targetPath, true);
                return new RemotingResult(RepositoryActionResult.Success, string.Empty, this.item.Name);
            }
            catch (Exception e)
            {
                return new RemotingResult(RepositoryActionResult.Error, string.Empty, this.item.Name) { Exception = e };
            }
        }

        /// <summary>
        /// Deletes the file and the folders of its target folder that it leaves empty. A file that
        /// is not there answers NotRemovedButIgnored.
        /// </summary>
        public RemotingResult Uninstall(Package package)
        {
            string targetPath = this.GetTargetFilePath(package);
            if (!File.Exists(targetPath))
            {
                return new RemotingResult(RepositoryActionResult.NotRemovedButIgnored, string.Empty, this.item.Name);
            }

            try
            {
                File.Delete(targetPath);
                PathHelper.DeleteEmptyParentFoldersRecursively(targetPath, PathHelper.SplitRelativePath(package.ResolveTargetDirectoryReference(this.item.TargetFolder)).Length);
                return new RemotingResult(RepositoryActionResult.Success, string.Empty, this.item.Name);
            }
            catch (Exception e)
            {
                return new RemotingResult(RepositoryActionResult.Error, string.Empty, this.item.Name) { Exception = e };
            }
        }

        private string GetTargetFilePath(Package package)
        {
            string targetFolder = package.ResolveTargetDirectoryReference(this.item.TargetFolder);
            return Path.Combine(this.targetConfiguration.GetLogicBuilderPath(), targetFolder, Path.GetFileName(this.item.Path));
        }

        /// <summary>
        /// The TargetVersion options compare the file versions of the existing file (target) and
        /// the package's file; a file without a version resource counts as 0.0.0.0.
        /// </summary>
        private static bool MayOverwrite(PackageComponentItemsFileOverwriteOption option, string sourcePath, string targetPath)
        {
            if (option == PackageComponentItemsFileOverwriteOption.Yes)
            {
                return true;
            }

            if (option == PackageComponentItemsFileOverwriteOption.No)
            {
                return false;
            }

            int comparison = GetFileVersion(targetPath).CompareTo(GetFileVersion(sourcePath));
            switch (option)
            {
                case PackageComponentItemsFileOverwriteOption.TargetVersionSmaller:
                    return comparison < 0;
                case PackageComponentItemsFileOverwriteOption.TargetVersionEqual:
                    return comparison == 0;
                case PackageComponentItemsFileOverwriteOption.TargetVersionGreater:
                    return comparison > 0;
                case PackageComponentItemsFileOverwriteOption.TargetVersionSmallerOrEqual:
                    return comparison <= 0;
                default:
                    return comparison >= 0;
            }
        }

        private static Version GetFileVersion(string filePath)
        {
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(filePath);
            return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
        }
    }
}
