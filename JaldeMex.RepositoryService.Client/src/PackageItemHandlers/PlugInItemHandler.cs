namespace JaldeMex.RepositoryService.Client.PackageItemHandlers
{
    using System;
    using System.IO;

    using global::JaldeMex.Installer.Manifest.CDSPackage;

    using Valvilia.Common.RemotingTypes;

    /// <summary>
    /// Copies a plug-in assembly of a package into the Logic Builder "PlugIns" folder and removes
    /// it again. The plug-in cache is reset by CDSPackageHandler once all items are handled.
    /// </summary>
    internal sealed class PlugInItemHandler : IPackageItemHandler
    {
        private readonly PackageComponentItemsPlugIn item;

        private readonly TargetConfiguration targetConfiguration;

        public PlugInItemHandler(PackageComponentItemsPlugIn item, TargetConfiguration targetConfiguration)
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
        /// Returns MissingPath when the assembly is not in the package. An installed assembly of
        /// the same name is replaced.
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
                string targetPath = this.GetTargetFilePath();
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
        /// A plug-in that is not installed answers NotRemovedButIgnored.
        /// </summary>
        public RemotingResult Uninstall(Package package)
        {
            string targetPath = this.GetTargetFilePath();
            if (!File.Exists(targetPath))
            {
                return new RemotingResult(RepositoryActionResult.NotRemovedButIgnored, string.Empty, this.item.Name);
            }

            try
            {
                File.Delete(targetPath);
                return new RemotingResult(RepositoryActionResult.Success, string.Empty, this.item.Name);
            }
            catch (Exception e)
            {
                return new RemotingResult(RepositoryActionResult.Error, string.Empty, this.item.Name) { Exception = e };
            }
        }

        private string GetTargetFilePath()
        {
            return Path.Combine(this.targetConfiguration.GetLogicBuilderPlugInsPath(), Path.GetFileName(this.item.Path));
        }
    }
}
