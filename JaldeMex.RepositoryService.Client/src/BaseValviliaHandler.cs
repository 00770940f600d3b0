/*
 * Decides which cache files on disk go stale when an item is installed or uninstalled, and queues
 * them. It then hands the real work to a handler that ItemHandlerFactory builds for that item and
 * target configuration. Item discovery goes straight to InstallationItemFinder, and availability
 * checks use a factory handler without touching the queue. Queued files are kept without
 * duplicates and are removed only when Dispose runs, so a caller processes any number of items
 * first and disposes once at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using JaldeMex.RepositoryService.Client.InstallationItemHandlers;
using Valvilia.Common.RemotingTypes;

namespace JaldeMex.RepositoryService.Client
{
    /// <summary>
    /// This class directly handles types that are specific to the RepositoryService's namespaces.
    /// Do not directly use outside the FrameworkPackage.
    /// </summary>
    public sealed class BaseValviliaHandler : IDisposable
    {
        /// <summary>
        /// Shared by InstallItem and UninstallItem; its entries are deleted only when this handler
        /// is disposed.
        /// </summary>
        private readonly CachesFileInfosToDelete cachesFileInfosToDelete;
        private readonly InstallationItemFinder installationItemSeeker;
        private readonly ItemHandlerFactory itemHandlerFactory;

        public BaseValviliaHandler()
        {
            cachesFileInfosToDelete = new CachesFileInfosToDelete();
            installationItemSeeker = new InstallationItemFinder();
            itemHandlerFactory = new ItemHandlerFactory();
        }
        public InstallationItems DiscoverItems(string unpackedValviliaDirectoryPath)
        {
            return installationItemSeeker.FindCandidates(unpackedValviliaDirectoryPath);
        }
        public RemotingResult InstallItem(string unpackedValviliaDirectoryPath, TargetConfiguration targetConfiguration,
            InstallationItem itemToInstall, XmlDocument manifest)
        {
            // The cache is queued before the handler runs, so it stays queued even if the install
            // then fails; artifact types without a case here queue nothing.
            switch (itemToInstall.ArtifactType)
            {
                case ArtifactType.DeviceDescription:
                    cachesFileInfosToDelete.Add(new FileInfo(Path.Combine(
                        SpecialFolders.SoMachineSharedSettingsPath.FullName,
                        targetConfiguration.GetVersionDirectoryName(),
                        "Devices/devicecache.xml")));
                    break;
                case ArtifactType.Library:
                    // FileInfo.Exists is false for a directory, so CachesFileInfosToDelete.Delete
                    // removes this entry only when the path names a file.
                    cachesFileInfosToDelete.Add(new FileInfo(Path.Combine(
                        SpecialFolders.SoMachineSharedSettingsPath.FullName,
                        targetConfiguration.GetVersionDirectoryName(),
                        "Managed Libraries/cache")));
                    break;
                case ArtifactType.OnlineHelpFile:
                    // Takes the name of the item's immediate folder: for a LocalPath of
                    // Help\en\Main.chm, GetDirectoryName gives Help\en and GetFileName then gives
                    // en, so the folder searched is OnlineHelp\en under the installation path's
                    // version directory.
                    string directoryName = Path.GetDirectoryName(itemToInstall.LocalPath);
                    directoryName = Path.GetFileName(directoryName);

                    string helpDirectory = Path.Combine(SpecialFolders.SoMachineInstallationPath.FullName,
                        targetConfiguration.GetVersionDirectoryName(),
                        "OnlineHelp",
                        directoryName);
                    // Directory.EnumerateFiles throws when the folder is missing, so a help folder
                    // that does not exist yet simply queues nothing.
                    if (Directory.Exists(helpDirectory))
                    {
                        foreach (var cachedFile in Directory.EnumerateFiles(helpDirectory, "*.chw"))
                        {
                            cachesFileInfosToDelete.Add(new FileInfo(cachedFile));
                        }
                    }
                    break;
            }

            return itemHandlerFactory.CreateHandler(itemToInstall, targetConfiguration)
              .Install(unpackedValviliaDirectoryPath, manifest);
        }
        public RemotingResult UninstallItem(TargetConfiguration targetConfiguration, InstallationItem itemToUninstall)
        {
            // Queues the same caches as InstallItem, built from the same paths, so an uninstall
            // makes them stale too.
            switch (itemToUninstall.ArtifactType)
            {
                case ArtifactType.DeviceDescription:
                    cachesFileInfosToDelete.Add(new FileInfo(Path.Combine(
                        SpecialFolders.SoMachineSharedSettingsPath.FullName,
                        targetConfiguration.GetVersionDirectoryName(),
                        "Devices/devicecache.xml")));
                    break;
                case ArtifactType.Library:
                    cachesFileInfosToDelete.Add(new FileInfo(Path.Combine(
                        SpecialFolders.SoMachineSharedSettingsPath.FullName,
                        targetConfiguration.GetVersionDirectoryName(),
                        "Managed Libraries/cache")));
                    break;
                case ArtifactType.OnlineHelpFile:
                    string directoryName = Path.GetDirectoryName(itemToUninstall.LocalPath);
                    directoryName = Path.GetFileName(directoryName);

                    string helpDirectory = Path.Combine(SpecialFolders.SoMachineInstallationPath.FullName,
                        targetConfiguration.GetVersionDirectoryName(),
                        "OnlineHelp",
                        directoryName);
                    if (Directory.Exists(helpDirectory))
                    {
                        foreach (var cachedFile in Directory.EnumerateFiles(helpDirectory, "*.chw"))
                        {
                            cachesFileInfosToDelete.Add(new FileInfo(cachedFile));
                        }
                    }
                    break;
            }

            // Unlike Install, Uninstall gets no unpacked directory or manifest; the handler works
            // from the item and target configuration alone.
            return itemHandlerFactory.CreateHandler(itemToUninstall, targetConfiguration)
              .Uninstall();
        }
        public ItemAvailability GetItemAvailabilityForTargetConfiguration(
          TargetConfiguration targetConfiguration, InstallationItem item)
        {
            // Only asks the handler; nothing is queued because nothing on disk changes.
            return itemHandlerFactory.CreateHandler(item, targetConfiguration).CheckAvailability();
        }
        public void Dispose()
        {
            cachesFileInfosToDelete.Dispose();
        }
    }
    /// <summary>
    /// Holds FileInfo objects for files to delete, with at most one per full path, compared without
    /// regard to case.
    /// </summary>
    internal sealed class CachesFileInfosToDelete : IEnumerable<FileInfo>, IDisposable
    {
        private readonly List<FileInfo> cacheFileInfosToDelete;

        public CachesFileInfosToDelete()
        {
            cacheFileInfosToDelete = new List<FileInfo>();
        }
        public void Add(FileInfo fileInfoToCache)
        {
            if (fileInfoToCache == null)
            {
                throw new ArgumentNullException("fileInfoToCache", "fileInfoToCache is null.");
            }

            // Linear scan, so adding C:\A\cache after c:\a\CACHE is ignored; repeated library
            // installs for one version therefore queue a single entry.
            foreach (var cacheFileInfo in cacheFileInfosToDelete)
            {
                if (cacheFileInfo.FullName.Equals(fileInfoToCache.FullName, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }

            cacheFileInfosToDelete.Add(fileInfoToCache);
        }
        public void Delete()
        {
            foreach (var cacheFileInfo in cacheFileInfosToDelete)
            {
                // FileInfo may hold state read earlier, so Refresh reads the file's current
                // existence before Exists is checked; a file that is already gone is skipped.
                cacheFileInfo.Refresh();
                if (cacheFileInfo.Exists)
                {
                    cacheFileInfo.Delete();
                }
            }
        }

        #region IEnumerable Members

        public IEnumerator<FileInfo> GetEnumerator()
        {
            return cacheFileInfosToDelete.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Clearing after deleting means a second Dispose finds an empty list and does nothing;
            // if a Delete throws, Clear is not reached and the list is kept.
            Delete();
            cacheFileInfosToDelete.Clear();
        }

        #endregion
    }
}
