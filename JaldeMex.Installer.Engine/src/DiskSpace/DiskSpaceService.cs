/*
 * Estimates how much disk space a set of installs and uninstalls needs, then checks that against
 * the free space on local drives. GetRequiredSpaceResponse is the entry point. It adds up a
 * temporary cache estimate, the space each component needs grouped by location type, and the
 * online help size. It keeps two tallies: one keyed by category and one keyed by drive root.
 * GetNecessaryDiskSpacePerType produces the per-type totals, and ConvertToSpacePerDrive maps them
 * to drive roots. Each drive total is then compared with the live free space that DriveInfo
 * reports, and the injected online help service supplies the help languages, download path and
 * size.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Engine.OnlineHelp;
using JaldeMex.Installer.Manifest;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using JaldeMex.Installer.Utilities;

namespace JaldeMex.Installer.Engine.DiskSpace
{
    using Environment = System.Environment;

    /// <summary>
    /// Holds no state beyond the help service and a dispose flag, so one instance can answer
    /// repeated queries.
    /// </summary>
    public class DiskSpaceService : IBaseService, IDisposable
    {
        /// <summary>
        /// Queried on every GetRequiredSpaceResponse call for the selected help languages, their
        /// download path and their combined size.
        /// </summary>
        private readonly IOnlineHelpService _onlineHelpService;
        private bool _isDisposed;

        public DiskSpaceService(IOnlineHelpService onlineHelpService)
        {
            _onlineHelpService = onlineHelpService;
        }

        /// <summary>
        /// Returns only the root names of fixed drives, such as "C:\", and leaves out removable,
        /// network and optical drives.
        /// </summary>
        public IReadOnlyCollection<string> GetAvailableDrives()
        {
            return DriveInfo.GetDrives().ToList().Where(d => d.DriveType == DriveType.Fixed)
                .ToList().Select(drive => drive.Name).ToList();
        }

        /// <summary>
        /// Returns whether every required drive has enough free space, together with the per-drive
        /// and per-category totals used to decide it; null component lists count as empty.
        /// </summary>
        public RequiredSpaceResponse GetRequiredSpaceResponse(InstallerProductConfiguration selectedVersion,
            IReadOnlyCollection<ComponentInfo> componentsToInstall,
            IReadOnlyCollection<ComponentInfo> componentsToUninstall,
            SourceMode selectedSourceMode)
        {
            long tempSpace = 0;
            // In online mode this adds the full uncompressed size of every component for the
            // download cache; any other mode adds nothing here.
            tempSpace += GetRequiredSpaceForSecos(componentsToInstall, selectedSourceMode);

            var systemDriveDirectory = Path.GetPathRoot(SpecialFolders.SystemPath.FullName);

            if (componentsToInstall == null) componentsToInstall = new List<ComponentInfo>();

            if (componentsToUninstall == null) componentsToUninstall = new List<ComponentInfo>();

            long biggestComponent = 0;
            // Concatenating a zero keeps Max from throwing on an empty list, so an empty selection
            // gives a biggest size of 0.
            biggestComponent = componentsToInstall.Select(componentToInstall =>
                    componentToInstall.UncompressedSize)
                .Concat(new long[] { biggestComponent }).Max();
            // Extraction room is 1.5 times the largest component, truncated to whole bytes.
            // Example: online mode with components of 100 and 400 gives 500 + 600 = 1100 temp
            // bytes.
            tempSpace += (long)(biggestComponent * 1.5);


            // GetNecessaryDiskSpacePerDrive below recomputes these same per-type totals from the
            // same inputs.
            var necessaryDiskSpaceType = GetNecessaryDiskSpacePerType(selectedVersion, componentsToInstall,
                componentsToUninstall);

            var parsedDiskSpace = new Dictionary<DiscSpaceType, long>();

            // Folds the five installation-related location types into one InstallDir total;
            // location types not listed here are left out of the category tally.
            foreach (var necessaryDiskSpace in necessaryDiskSpaceType.Locations)
                switch (necessaryDiskSpace.Location)
                {
                    case DiscSpaceLocationType.InstallationDrive:
                    case DiscSpaceLocationType.InstallationDriveX86:
                    case DiscSpaceLocationType.InstallationDriveX64:
                    case DiscSpaceLocationType.PoweSuiteDataDrive:
                    case DiscSpaceLocationType.ModelsLibraryDrive:
                        if (parsedDiskSpace.Keys.Contains(DiscSpaceType.InstallDir))
                            parsedDiskSpace[DiscSpaceType.InstallDir] += necessaryDiskSpace.Size;
                        else
                            parsedDiskSpace[DiscSpaceType.InstallDir] = necessaryDiskSpace.Size;
                        break;
                    case DiscSpaceLocationType.OnlineHelp:
                        if (parsedDiskSpace.Keys.Contains(DiscSpaceType.OnlineHelpDir))
                            parsedDiskSpace[DiscSpaceType.OnlineHelpDir] += necessaryDiskSpace.Size;
                        else
                            parsedDiskSpace[DiscSpaceType.OnlineHelpDir] = necessaryDiskSpace.Size;
                        break;
                    case DiscSpaceLocationType.AdditionalComponentsDrive:
                        if (parsedDiskSpace.Keys.Contains(DiscSpaceType.AdditionalComponentsDrive))
                            parsedDiskSpace[DiscSpaceType.AdditionalComponentsDrive] += necessaryDiskSpace.Size;
                        else
                            parsedDiskSpace[DiscSpaceType.AdditionalComponentsDrive] = necessaryDiskSpace.Size;
                        break;
                }

            // Add cannot collide here, because the switch above never writes the temp-cache key.
            parsedDiskSpace.Add(DiscSpaceType.TempDownloadAndExtractionCache, tempSpace);

            var necessaryDiskSpacePerDrive =
                GetNecessaryDiskSpacePerDrive(selectedVersion, componentsToInstall, componentsToUninstall);

            // The whole temp estimate is charged to the drive that holds the system folder.
            if (!necessaryDiskSpacePerDrive.Keys.Contains(systemDriveDirectory))
                necessaryDiskSpacePerDrive.Add(systemDriveDirectory, tempSpace);
            else
                necessaryDiskSpacePerDrive[systemDriveDirectory] += tempSpace;


            // Help is counted only when at least one language is selected and a download path is
            // set; the null-conditional makes a null language set count as none.
            if (_onlineHelpService.SelectedLanguagesForInstallation?.Count > 0 &&
                !string.IsNullOrEmpty(_onlineHelpService.GetHelpDownloadPath(selectedVersion.Label)))
            {
                var helpSizeForSelectedLanguages =
                    (long)_onlineHelpService.GetHelpSize(_onlineHelpService.SelectedLanguagesForInstallation);
                if (!parsedDiskSpace.ContainsKey(DiscSpaceType.OnlineHelpDir))
                    parsedDiskSpace.Add(DiscSpaceType.OnlineHelpDir, helpSizeForSelectedLanguages);

                else
                    parsedDiskSpace[DiscSpaceType.OnlineHelpDir] += helpSizeForSelectedLanguages;
                // The help drive is uppercased like the keys from ConvertToSpacePerDrive, so that
                // the same drive adds into one entry; a relative path has an empty root and falls
                // back to the system drive.
                var helpDriveForSelectedLanguages =
                    Path.GetPathRoot(_onlineHelpService.GetHelpDownloadPath(selectedVersion.Label))
                        ?.ToUpper(CultureInfo.CurrentCulture);

                if (string.IsNullOrEmpty(helpDriveForSelectedLanguages))
                    helpDriveForSelectedLanguages = systemDriveDirectory;

                if (!necessaryDiskSpacePerDrive.Keys.Contains(helpDriveForSelectedLanguages))
                    necessaryDiskSpacePerDrive.Add(helpDriveForSelectedLanguages, helpSizeForSelectedLanguages);

                else
                    necessaryDiskSpacePerDrive[helpDriveForSelectedLanguages] += helpSizeForSelectedLanguages;
            }

            var isEnough = true;
            // Each requirement must match exactly one drive whose root directory name equals the
            // key, and that drive's AvailableFreeSpace, which respects per-user quotas, must cover
            // the total; the first failure ends the loop with isEnough false.
            foreach (var necessaryDiskSpaceDrive in necessaryDiskSpacePerDrive)
            {
                var drives = DriveInfo.GetDrives();

                if (drives.Count(x => x.RootDirectory.FullName.Equals(necessaryDiskSpaceDrive.Key)) != 1)
                {
                    isEnough = false;
                    break;
                }

                var matchingDrive = drives.First(x => x.RootDirectory.FullName.Equals(necessaryDiskSpaceDrive.Key));

                if (necessaryDiskSpaceDrive.Value > matchingDrive.AvailableFreeSpace)
                {
                    isEnough = false;
                    break;
                }
            }

            return new RequiredSpaceResponse(isEnough, necessaryDiskSpacePerDrive, parsedDiskSpace);
        }



        /// <summary>
        /// Download cache size is the sum of uncompressed sizes, counted only in online mode; null
        /// input or any other mode gives 0.
        /// </summary>
        public long GetRequiredSpaceForSecos(IReadOnlyCollection<ComponentInfo> componentsToInstall, SourceMode selectedSourceMode)
        {
            long requiredDiskSpace = 0;

            if (selectedSourceMode != SourceMode.Online || componentsToInstall == null) return requiredDiskSpace;

            foreach (var component in componentsToInstall)
            {
                requiredDiskSpace += component.UncompressedSize;
            }
            return requiredDiskSpace;
        }

        /// <summary>
        /// Compares the ready drive whose name equals root against TotalFreeSpace, which, unlike
        /// AvailableFreeSpace, ignores per-user quotas; if no ready drive matches, the result is
        /// true.
        /// </summary>
        public bool IsEnoughDiskSpaceAvailable(string root, long requiredSpace)
        {
            var drives = DriveInfo.GetDrives();

            foreach (var drive in drives)
            {
                if (!drive.IsReady) continue;

                if (drive.Name != root) continue;

                return drive.TotalFreeSpace >= requiredSpace;
            }

            return true;
        }




        /// <summary>
        /// Calculates disk space for needed on drives for components
        /// </summary>
        private Dictionary<string, long> GetNecessaryDiskSpacePerDrive(InstallerProductConfiguration selectedVersion,
            IReadOnlyCollection<ComponentInfo> componentsToInstall,
            IReadOnlyCollection<ComponentInfo> componentsToUninstall)
        {
            var diskSpace = GetNecessaryDiskSpacePerType(selectedVersion, componentsToInstall, componentsToUninstall);

            return ConvertToSpacePerDrive(diskSpace, selectedVersion);
        }

        /// <summary>
        /// Calculates needed disk space per installation use case such as InstallationDrive, OnlineHelp
        /// </summary>
        private DiscSpace GetNecessaryDiskSpacePerType(InstallerProductConfiguration selectedVersion,
            IReadOnlyCollection<ComponentInfo> componentsToInstall,
            IReadOnlyCollection<ComponentInfo> componentsToUninstall)
        {
            // Installs use a component's explicit entries when it has any: with no selected
            // languages every entry counts, otherwise only entries whose language is a selected
            // key. A component without entries falls back to the 1.5x estimate.
            var necessaryDiskSpace = new DiscSpace();

            foreach (var component in componentsToInstall)
            {
                if (component.RequiredDiscSpace != null && component.RequiredDiscSpace.Count > 0)
                {
                    foreach (var discSpace in component.RequiredDiscSpace)
                        if (selectedVersion.SelectedLanguages == null || selectedVersion.SelectedLanguages.Count <= 0 ||
                            selectedVersion.SelectedLanguages.ContainsKey(discSpace.Language))
                            necessaryDiskSpace += discSpace;
                }
                else
                {
                    necessaryDiskSpace += EstimateNecessaryDiskSpace(component);
                }
            }

            // Uninstalls subtract space: explicit entries only for languages already installed, so
            // none if InstalledLanguages is null; otherwise the same estimate used for installs is
            // subtracted.
            foreach (var component in componentsToUninstall)
                if (component.RequiredDiscSpace != null && component.RequiredDiscSpace.Count > 0)
                    foreach (var discSpace in component.RequiredDiscSpace)
                    {
                        if (selectedVersion.InstalledLanguages != null &&
                            selectedVersion.InstalledLanguages.Contains(discSpace.Language))
                            necessaryDiskSpace -= discSpace;
                    }
                else
                    necessaryDiskSpace -= EstimateNecessaryDiskSpace(component);

            return necessaryDiskSpace;
        }



        /// <summary>
        /// Convert the DiscSpace required for each type of location, to DiscSpace required for each drive
        /// </summary>
        private static Dictionary<string, long> ConvertToSpacePerDrive(DiscSpace space,
            InstallerProductConfiguration version)
        {
            var parsedSpace = new Dictionary<string, long>();

            foreach (var diskSpaceLocation in space.Locations)
            {
                // Location types the switch does not handle keep this empty string and add up
                // under that key.
                var drive = string.Empty;

                switch (diskSpaceLocation.Location)
                {
                    case DiscSpaceLocationType.InstallationDriveX86:
                    case DiscSpaceLocationType.InstallationDriveX64:
                    case DiscSpaceLocationType.InstallationDrive:
                    case DiscSpaceLocationType.PoweSuiteDataDrive:
                    case DiscSpaceLocationType.ModelsLibraryDrive:
                        // If any component of the version targets x64, all installation-type space
                        // goes to the root of the x64 install directory, otherwise to the x86 one;
                        // a missing directory falls back to the system drive.
                        if(version.Components?.Count(x => x.Architecture != null && x.Architecture.Equals("x64"))>0 )
                            drive = Path.GetPathRoot(version.InstallDirX64 ?? SpecialFolders.SystemPath.FullName);
                        else
                            drive = Path.GetPathRoot(version.InstallDirX86 ?? SpecialFolders.SystemPath.FullName);
                        break;
                    case DiscSpaceLocationType.OnlineHelp:
                        drive = Path.GetPathRoot(version.OnlineHelpDownloadPath ?? SpecialFolders.SystemPath.FullName);
                        break;
                    case DiscSpaceLocationType.AdditionalComponentsDrive:
                        drive = Path.GetPathRoot(version.InstallationDriveAdditionalComponents ??
                                                 SpecialFolders.SystemPath.FullName);
                        break;
                }

                // Keys are uppercased with the current culture, so "c:\" and "C:\" merge into one
                // entry.
                if (parsedSpace.Keys.Contains(drive.ToUpper(CultureInfo.CurrentCulture)))
                    parsedSpace[drive.ToUpper(CultureInfo.CurrentCulture)] += diskSpaceLocation.Size;
                else
                    parsedSpace[drive.ToUpper(CultureInfo.CurrentCulture)] = diskSpaceLocation.Size;
            }

            return parsedSpace;
        }

        /// <summary>
        /// Estimates disk space for the installation folder for the provided component
        /// </summary>
        private static DiscSpace EstimateNecessaryDiskSpace(ComponentInfo component)
        {
            var returnValue = new DiscSpace();

            // Example: an uncompressed size of 200 gives an estimate of 300 at the component's own
            // location type; the cast drops any fraction.
            var diskSpaceLocation = new DiscSpaceLocation
            {
                Location = component.InstallationLocationType,
                Size = (long)(component.UncompressedSize * 1.5)
            };

            returnValue.Locations.Add(diskSpaceLocation);
            return returnValue;
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only records disposal; the service holds nothing that needs releasing.
            if (!_isDisposed & disposing)
                _isDisposed = true;
        }

        public void Dispose()
        {
            if (!_isDisposed)
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
