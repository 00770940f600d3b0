namespace JaldeMex.RepositoryService.Client.PackageItemHandlers
{
    using global::JaldeMex.Installer.Manifest.CDSPackage;

    using Valvilia.Common.RemotingTypes;

    /// <summary>
    /// The package item handler which is able to install and uninstall the files of a package.
    /// </summary>
    public interface IPackageItemHandler
    {
        /// <summary>
        /// Installs the package files into the current installation path.
        /// </summary>
        /// <param name="tempDirPath">The temporary directory path.</param>
        /// <param name="package">The package.</param>
        /// <returns>A <see cref="RemotingResult"/> which shows the result of the installation.</returns>
        RemotingResult Install(string tempDirPath, Package package);

        /// <summary>
        /// Uninstalls the package files from the current installation path.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <returns>A <see cref="RemotingResult"/> which shows the result of the uninstallation.</returns>
        RemotingResult Uninstall(Package package);
    }
}
