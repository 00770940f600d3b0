/*
 * Estimates how much disk space a product change needs on each drive and whether each affected
 * drive has room. GetRequiredSpaceResponse stores the product label in a field, then
 * GetExactDiscSpacePerDrive reads it to find the product's language selection and components, so
 * the label must be set first. Space for components to install is added and space for components
 * to uninstall is subtracted. Each uses the manifest's per-language figures or, when there are
 * none, a multiple of the uncompressed size, and a rollback reserve goes onto the system drive.
 * The per-location totals are folded into drive roots, download sizes for remote packages not yet
 * on disk are added to the total, and each drive's need is compared with its free space.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using Logging;
using Manifest;
using Manifest.ValviliaPackage;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.DTOs;
using JaldeMex.Installer.Engine.Product;
using Valvilia.Common;

namespace JaldeMex.Installer.Engine
{
    public class DiskSpaceService : IBaseService, IDisposable
    {
        private readonly DatabaseBaseService _databaseService;
        private readonly IProductService _productService;
        private readonly IProductHandler _productHandler;
        /// <summary>
        /// Set by GetRequiredSpaceResponse on every call and read by GetExactDiscSpacePerDrive. It
        /// is the key into AvailableProducts.Products, so an unknown label makes that dictionary
        /// lookup throw KeyNotFoundException.
        /// </summary>
        private string _productLabel;

        private bool _isDisposed;

        public DiskSpaceService(DatabaseBaseService databaseService, IProductHandler productHandler, IProductService productService)
        {
            _productService = productService;
            _productHandler = productHandler;
            _databaseService = databaseService;
        }

        /// <summary>
        /// Sums DiscSpace values, which carry a size per location type, then converts them to bytes
        /// per drive root. Install entries add and uninstall entries subtract, so removals can
        /// lower a drive's total.
        /// </summary>
        private Dictionary<string, long> GetExactDiscSpacePerDrive(IEnumerable<ComponentDTO> componentsToInstall,
            IReadOnlyCollection<ComponentDTO> componentsToUnInstall)
        {
            InstallerProductConfigurationDTO product =
            _productHandler.AvailableProducts.Products[_productLabel];

            DiscSpace managedDiscSpace = new DiscSpace();
            long largestInstallationSize = 0;
            foreach (ComponentDTO component in componentsToInstall)
            {
                ComponentInfo node = _databaseService.GetComponentManifestByLabel(component.Label);
                if (node.Manifest.RequiredDiscSpace != null && node.Manifest.RequiredDiscSpace.Count > 0)
                {
                    foreach (DiscSpace diskSpace in node.Manifest.RequiredDiscSpace)
                    {
                        // Only entries whose language is selected in the product's language
                        // configuration count, so a package with per-language figures contributes
                        // just the chosen languages.
                        if (product.LanguageConfiguration.AvailableLanguages.IsSelected(diskSpace.Language))
                        {
                            managedDiscSpace += diskSpace;
                        }
                    }
                    // Only components whose manifest lists required space feed this maximum; the
                    // fallback branch below does not update it.
                    if(node.UncompressedSize > largestInstallationSize)
                    {
                        largestInstallationSize = node.UncompressedSize;
                    }
                }
                else
                {
                    // With no per-location figures in the manifest, GetTempDiskSpace reserves 2.5
                    // times the uncompressed size under the installation path.
                    DiscSpace singleNodeDiscSpace = GetTempDiskSpace(node.UncompressedSize);
                    managedDiscSpace += singleNodeDiscSpace;
                }
            }

            // The uninstall list may be null, meaning nothing is removed; the install list is
            // iterated without such a check.
            if (componentsToUnInstall != null)
            {
                foreach (ComponentDTO component in componentsToUnInstall)
                {
                    ComponentInfo node = _databaseService.GetComponentManifestByLabel(component.Label);
                    // When no manifest is stored for this label, the manifest of the product
                    // component with the same Name is used instead. First throws
                    // InvalidOperationException if the product has no such component.
                    if (node.Manifest == null)
                    {
                        ComponentDTO nodeComponent = product.Components.First(c => c.Name == component.Name);
                        node = _databaseService.GetComponentManifestByLabel(nodeComponent.Label);
                    }
                    if (node.Manifest.RequiredDiscSpace != null && node.Manifest.RequiredDiscSpace.Count > 0)
                    {
                        foreach (DiscSpace diskSpace in node.Manifest.RequiredDiscSpace)
                        {
                            if (product.LanguageConfiguration.AvailableLanguages.IsSelected(diskSpace.Language))
                            {
                                managedDiscSpace -= diskSpace;
                            }
                        }
                    }
                    else
                    {
                        DiscSpace singleNodeDiscSpace = GetTempDiskSpace(node.UncompressedSize);
                        managedDiscSpace -= singleNodeDiscSpace;
                    }
                }
            }

            // The rollback reserve on the system drive is twice the largest install, so a largest
            // component of 300 MB reserves 600 MB. It is added even when the value stays 0.
            DiscSpace diskSpaceForRollback = new DiscSpace();
            diskSpaceForRollback.Add(DiscSpaceLocationType.System, largestInstallationSize * 2);

            managedDiscSpace += diskSpaceForRollback;
            return ConvertToSpacePerDrive(managedDiscSpace);
        }

        /// <summary>
        /// Builds a single-location DiscSpace under the installation path sized at 2.5 times the
        /// uncompressed bytes, truncated by the cast: 1,000 bytes gives 2,500, and 3 bytes gives 7.
        /// </summary>
        private static DiscSpace GetTempDiskSpace(long uncompressedSize)
        {
            DiscSpace discSpace = new DiscSpace();
            DiscSpaceLocation discSpaceLocation = new DiscSpaceLocation()
            {
                Location = DiscSpaceLocationType.SoMachineInstallationPath,
                Size = (long)(uncompressedSize * 2.5)
            };
            discSpace.Locations.Add(discSpaceLocation);
            return discSpace;
        }

        /// <summary>
        /// Maps each location type to the root of its special folder and sums sizes per root, so
        /// locations on the same drive merge. For example, 1 GB under the installation path plus 2
        /// GB under the system path, both on C:\, yield one C:\ entry of 3 GB.
        /// </summary>
        private static Dictionary<string, long> ConvertToSpacePerDrive(DiscSpace space)
        {
            Dictionary<string, long> spacePerDrive = new Dictionary<string, long>();

            foreach (DiscSpaceLocation location in space.Locations)
            {
                string driveRoot = string.Empty;
                switch (location.Location)
                {
                    case DiscSpaceLocationType.SoMachineInstallationPath:
                        driveRoot = Path.GetPathRoot(SpecialFolders.SoMachineInstallationPath.FullName);
                        break;
                    case DiscSpaceLocationType.System:
                        driveRoot = Path.GetPathRoot(SpecialFolders.SystemPath.FullName);
                        break;
                    case DiscSpaceLocationType.ApplicationData:
                        driveRoot = Path.GetPathRoot(SpecialFolders.ApplicationDataPathAllUsers.FullName);
                        break;
                    case DiscSpaceLocationType.Documents:
                        driveRoot = Path.GetPathRoot(SpecialFolders.DocumentsPathAllUsers.FullName);
                        break;
                    case DiscSpaceLocationType.ProgramFiles:
                        driveRoot = Path.GetPathRoot(SpecialFolders.ProgramFilesPath.FullName);
                        break;
                }

                // Keys are upper-cased with the current culture so that roots differing only in
                // letter case merge into one entry.
                if (spacePerDrive.Keys.Contains(driveRoot.ToUpper(CultureInfo.CurrentCulture)))
                {
                    spacePerDrive[driveRoot.ToUpper(CultureInfo.CurrentCulture)] += location.Size;
                }
                else
                {
                    spacePerDrive[driveRoot.ToUpper(CultureInfo.CurrentCulture)] = location.Size;
                }
            }
            return spacePerDrive;
        }

        /// <summary>
        /// Sets the product label, computes the per-drive need, then adds the download size of
        /// missing remote packages to the total. The returned flag is true only when at least one
        /// drive was matched among the system's drives and none of the matched drives lacks space.
        /// The number is the total in gigabytes across all drives plus downloads.
        /// </summary>
        public RequiredSpaceResponse GetRequiredSpaceResponse(string productLabel, IReadOnlyCollection<ComponentDTO> componentsToInstall, 
            IReadOnlyCollection<ComponentDTO> componentsToUninstall)
        {
            double requiredSpaceInGb = 0.0d;
            bool providedSpaceOnDrive = false;
            bool missingSpaceOnDrive = false;

            // Must precede GetExactDiscSpacePerDrive, which reads this field.
            _productLabel = productLabel; 

            Dictionary<string, long> discSpace = GetExactDiscSpacePerDrive(componentsToInstall, componentsToUninstall);

            List<string> drives = discSpace.Keys.ToList();
            // Sorting gives a fixed alphabetical order of drive roots for the check below.
            drives.Sort();


            foreach (ComponentDTO component in componentsToInstall)
            {
                // First throws InvalidOperationException when the product has no component with
                // this label.
                ComponentFileDTO componentFile = _productHandler.AvailableProducts.Products[productLabel].Components.First(x => x.Label == component.Label).Manifest.ValviliaFile;

                // In remote mode, the download size is added only when the package exists neither
                // in the local repository nor in the global .valvilia folder.
                if (componentFile != null && _productService.SourceMode == Utilities.SourceMode.Remote)
                {
                    string filePath = Path.Combine(_productService.SelectedProduct.Id, componentFile.File);
                    string localValviliaFile = Path.Combine(SpecialFolders.GlobalRepositoryPath.FullName, component.Label + ".valvilia");
                    if (!File.Exists(Path.Combine(_productService.LocalRepositoryPathUri.LocalPath, filePath))
                        && !File.Exists(localValviliaFile))
                    {
                        // The size string is parsed with the current culture and divided by 1024
                        // three times, so 2,147,483,648 bytes adds 2.0 GB.
                        requiredSpaceInGb +=
                            ((Convert.ToInt64(componentFile.Size, CultureInfo.CurrentCulture) / 1024.0f) / 1024) / 1024;
                    }
                }
            }

            foreach (var drive in drives)
            {
                // The total is cumulative, including download size, while each drive is checked
                // against its own need. Space counts as provided only if no matched drive is short.
                float requiredOnDriveInGb = discSpace[drive] / 1024.0f / 1024 / 1024;
                requiredSpaceInGb += requiredOnDriveInGb;

                // A root that matches no drive reported by DriveInfo sets neither flag, so its
                // need is counted in the total but not checked against free space.
                foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
                {
                    if (driveInfo.RootDirectory.FullName.Equals(drive, StringComparison.OrdinalIgnoreCase))
                    {
                        // AvailableFreeSpace is the space available to the current user, which can
                        // be less than the drive's total free space when quotas apply.
                        float availableSpaceInGb = driveInfo.AvailableFreeSpace / 1024f / 1024f / 1024f;
                        if (requiredOnDriveInGb > availableSpaceInGb)
                        {
                            missingSpaceOnDrive = true;
                        }
                        else
                        {
                            providedSpaceOnDrive = true;
                        }
                        break;
                    }
                }
            }

            // If no drive was matched at all, providedSpaceOnDrive stays false and the response
            // reports insufficient space.
            return new RequiredSpaceResponse(providedSpaceOnDrive && !missingSpaceOnDrive, requiredSpaceInGb);
        }

        /// <summary>
        /// Disposes the product handler received in the constructor; the database and product
        /// services are not disposed here. Only the disposing path does any work, and it runs once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed && disposing)
            {
                _productHandler?.Dispose();

                _isDisposed = true;
            }
        }

        /// <summary>
        /// A second call does nothing because the flag is checked first.
        /// </summary>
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
