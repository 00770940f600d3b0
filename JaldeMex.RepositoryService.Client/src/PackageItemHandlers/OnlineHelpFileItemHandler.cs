namespace JaldeMex.RepositoryService.Client.PackageItemHandlers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using global::JaldeMex.Installer.Manifest.CDSPackage;

    using Valvilia.Common.RemotingTypes;

    /// <summary>
    /// Copies an online help file of a package into the "AddOns" folder of the online help of
    /// every supported language of the target configuration (the neutral folder when none is
    /// given), and removes it again.
    /// </summary>
    internal sealed class OnlineHelpFileItemHandler : IPackageItemHandler
    {
        private readonly PackageComponentItemsOnlineHelpFile item;

        private readonly TargetConfiguration targetConfiguration;

        public OnlineHelpFileItemHandler(PackageComponentItemsOnlineHelpFile item, TargetConfiguration targetConfiguration)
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
        /// Returns MissingPath when the help file is not in the package. Existing files are
        /// replaced.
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
                foreach (string targetPath in this.GetTargetFilePaths())
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
                    File.Copy(sourcePath, targetPath, true);
                }

                return new RemotingResult(RepositoryActionResult.Success, string.Empty, this.item.Name);
            }
            catch (Exception e)
            {
                return new RemotingResult(RepositoryActionResult.Error, string.Empty, this.item.Name) { Exception = e };
            }
        }

        /// <summary>
        /// Deletes the file from every language; when it is in none, answers NotRemovedButIgnored.
        /// </summary>
        public RemotingResult Uninstall(Package package)
        {
            List<string> installedPaths = this.GetTargetFilePaths().Where(File.Exists).ToList();
            if (installedPaths.Count == 0)
            {
                return new RemotingResult(RepositoryActionResult.NotRemovedButIgnored, string.Empty, this.item.Name);
            }

            try
            {
                installedPaths.ForEach(File.Delete);
                return new RemotingResult(RepositoryActionResult.Success, string.Empty, this.item.Name);
            }
            catch (Exception e)
            {
                return new RemotingResult(RepositoryActionResult.Error, string.Empty, this.item.Name) { Exception = e };
            }
        }

        private IEnumerable<string> GetTargetFilePaths()
        {
            IEnumerable<string> cultures = this.targetConfiguration.SupportedLanguageCodes != null && this.targetConfiguration.SupportedLanguageCodes.Count > 0
                ? this.targetConfiguration.SupportedLanguageCodes
                : new[] { string.Empty };
            return cultures.Select(culture => Path.Combine(this.targetConfiguration.GetOnlineHelpAddOnsPath(culture), Path.GetFileName(this.item.Path)));
        }
    }
}
