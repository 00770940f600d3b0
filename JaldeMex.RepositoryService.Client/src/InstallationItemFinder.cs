/*
 * Builds the installation item list for an unpacked package by handing each top-level subfolder to
 * the extension whose metadata name matches that folder's name. The constructor composes this
 * instance against its own assembly, which fills the extension list that GetValviliaExtension
 * scans. FindCandidates then visits each immediate subdirectory, looks up a matching extension,
 * and appends whatever items that extension reports. Folders with no matching extension add
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Reflection;
using JaldeMex.Installer.Manifest;
using JaldeMex.RepositoryService.Client.ValviliaExtensions;
using ValviliaPackage = JaldeMex.Installer.Manifest.ValviliaPackage;

namespace JaldeMex.RepositoryService.Client
{
    internal sealed class InstallationItemFinder
    {
        #region Private Fields

        /// <summary>
        /// Lazy entries let the lookup read each extension's ExtensionName metadata without
        /// creating every extension, so only extensions whose folder is present get instantiated.
        /// </summary>
        [ImportMany]
        private IEnumerable<Lazy<IValviliaExtension, IValviliaExtensionData>> valviliaExtensions;

        #endregion

        #region Public Constructors

        public InstallationItemFinder()
        {
            // The following instruction fills the field "valviliaExtensions" with the "IValviliaExtension" instances found in the executing assembly.
            CompositionContainer container = new CompositionContainer(new AssemblyCatalog(Assembly.GetExecutingAssembly()));
            // Composition must finish before FindCandidates runs, otherwise valviliaExtensions stays
            // null and the lookup throws.
            container.ComposeParts(this);
        }

        #endregion

        #region Public Methods

        public ValviliaPackage.InstallationItems FindCandidates(string unpackedValviliaDirectoryPath)
        {
            ValviliaPackage.InstallationItems retVal = new ValviliaPackage.InstallationItems();

            // Only direct subfolders are visited; files at this level and deeper folders are never
            // matched here, although an extension may search deeper itself. For example, a folder
            // named "Content" selects the extension named "content".
            foreach (var directoryPath in Directory.EnumerateDirectories(unpackedValviliaDirectoryPath))
            {
                string directoryName = Path.GetFileName(directoryPath);
                IValviliaExtension valviliaExtension = GetValviliaExtension(directoryName);
                if (valviliaExtension != null)
                {
                    var candidates = valviliaExtension.FindInstallationItems(directoryPath);
                    retVal.AddRange(candidates);
                }
            }

            return retVal;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Linear scan that returns the first extension whose name equals the folder name ignoring
        /// case, or null when none does. If two extensions share a name, whichever the container
        /// lists first wins.
        /// </summary>
        private IValviliaExtension GetValviliaExtension(string extensionName)
        {
            foreach (var item in valviliaExtensions)
            {
                bool isMatch = StringComparer.InvariantCultureIgnoreCase.Equals(item.Metadata.ExtensionName, extensionName);
                if (isMatch)
                {
                    return item.Value; // Get a NEW "IValviliaExtension" instance at the first call of "item.Value".
                }
            }

            return null;
        }

        #endregion
    }
}
