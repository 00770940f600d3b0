namespace JaldeMex.RepositoryService.Client.ValviliaExtensions
{
    using System.Collections.Generic;

    using JaldeMex.Installer.Manifest.ValviliaPackage;

    /// <summary>
    /// The interface of the ValviliaExtension.
    /// </summary>
    public interface IValviliaExtension
    {
        /// <summary>
        /// Finds the installation items of the given path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>All available <see cref="InstallationItem"/>s with the given path.</returns>
        IEnumerable<InstallationItem> FindInstallationItems(string path);
    }

    /// <summary>
    /// The interface of the ValviliaExtensionData.
    /// </summary>
    public interface IValviliaExtensionData
    {
        /// <summary>
        /// Gets the name of the extension.
        /// </summary>
        /// <value>The name of the extension.</value>
        string ExtensionName { get; }
    }
}
