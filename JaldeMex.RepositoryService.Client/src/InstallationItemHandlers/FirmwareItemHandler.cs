/*
 * Installs firmware by repacking the extracted package into a zip named .sefirmware inside a
 * FirmwareRepository folder under the shared settings path, instead of calling the repository
 * service. Install reads the manifest to set the display name and the UniqueId, a
 * Category\Name_Version.sefirmware path relative to that folder. Uninstall and CheckAvailability
 * rebuild the full path from UniqueId, so Install must have set it first. Each computed path
 * passes IsWithinDirectory before the file system is touched.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Evberen.XO.Valvilia;
using Ionic.Zip;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using Valvilia.Common.RemotingTypes;
namespace JaldeMex.RepositoryService.Client.InstallationItemHandlers
{
	internal sealed class FirmwareItemHandler : IInstallationItemHandler
	{
		private const string META_INF_DIRECTORY_NAME = "META-INF";
		private const string CONTENT_DIRECTORY_NAME = "content";
		private const string PDMAPPING_DIRECTORY_NAME = "PacDriveMapping";
		private const string MANIFEST_XML_FILE_NAME = "manifest.xml";
		private const string LMCFW = "LMCFW";
		private const string FIRMWAREREPOSITORY_DIRECTORY_NAME = "FirmwareRepository";

		private readonly InstallationItem installationItem;

		public FirmwareItemHandler(InstallationItem installationItem)
		{
			if (installationItem == null)
			{
				throw new ArgumentNullException("installationItem", "installationItem is null.");
			}
			this.installationItem = installationItem;
		}

		public RemotingResult Install(string tempDirPath, XmlDocument manifest)
		{
			ValviliaMetaInformation valviliaMetaInformation = new ValviliaMetaInformation(manifest);
			// Takes the first artifact description whose Type equals LMCFW, ignoring case; its
			// Version and any Description replace the package version in the display name. For
			// example, Name X, Version 1.0 and Vendor V with no LMCFW entry gives "X, 1.0 (V)".
			ValviliaMetaInformationArtifactDescription valviliaMetaInformationArtifactDescription = valviliaMetaInformation.ArtifactDescriptions.FirstOrDefault((ValviliaMetaInformationArtifactDescription item) => item.Type.Equals(LMCFW, StringComparison.OrdinalIgnoreCase));
			if (valviliaMetaInformationArtifactDescription == null)
			{
				installationItem.DisplayName = string.Format("{0}, {1} ({2})", valviliaMetaInformation.Name, valviliaMetaInformation.Version, valviliaMetaInformation.Vendor);
			}
			else if (valviliaMetaInformationArtifactDescription.Description == null)
			{
				installationItem.DisplayName = string.Format("{0}, {1} ({2})", valviliaMetaInformation.Name, valviliaMetaInformationArtifactDescription.Version, valviliaMetaInformation.Vendor);
			}
			else
			{
				installationItem.DisplayName = string.Format("{0}, {1} ({2}) {3}", valviliaMetaInformation.Name, valviliaMetaInformationArtifactDescription.Version, valviliaMetaInformation.Vendor, valviliaMetaInformationArtifactDescription.Description);
			}
			// The file name always uses the package version, not the artifact version: Category
			// Drives, Name X, Version 1.0 gives UniqueId Drives\X_1.0.sefirmware.
			string fileName = $"{valviliaMetaInformation.Name}_{valviliaMetaInformation.Version}.sefirmware";
			installationItem.UniqueId = Path.Combine(valviliaMetaInformation.Category, fileName);
			string firmwareRepositoryBasePath = this.GetFirmwareRepositoryBasePath();
			string destinationPackageFilePath = Path.Combine(firmwareRepositoryBasePath, installationItem.UniqueId);
			// Manifest values with .. segments or a rooted Category can resolve outside the
			// repository folder; such a path fails before any directory is created.
			if (!FirmwareItemHandler.IsWithinDirectory(firmwareRepositoryBasePath, destinationPackageFilePath))
			{
				return new RemotingResult(RepositoryActionResult.Failed, string.Empty, string.Empty);
			}
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(destinationPackageFilePath));
				FirmwareItemHandler.RepackageFirmwareTo(tempDirPath, destinationPackageFilePath);
				return new RemotingResult(RepositoryActionResult.Success, string.Empty, string.Empty);
			}
			catch (Exception e)
			{
				return new RemotingResult(e, string.Empty, string.Empty);
			}
		}

		public RemotingResult Uninstall()
		{
			string firmwareRepositoryBasePath = this.GetFirmwareRepositoryBasePath();
			string path = Path.Combine(firmwareRepositoryBasePath, installationItem.UniqueId);
			if (FirmwareItemHandler.IsWithinDirectory(firmwareRepositoryBasePath, path) && File.Exists(path))
			{
				try
				{
					File.Delete(path);
					// After the file is deleted, its Category folder is removed if empty, and then
					// the repository folder if that is empty too; only these two levels are
					// cleaned.
					if (Directory.GetParent(path).GetFileSystemInfos().Length == 0)
					{
						Directory.GetParent(path).Delete();
						if (Directory.Exists(firmwareRepositoryBasePath) && Directory.GetFileSystemEntries(firmwareRepositoryBasePath).Length == 0)
						{
							Directory.Delete(firmwareRepositoryBasePath);
						}
					}
					return new RemotingResult(RepositoryActionResult.Success, string.Empty, string.Empty);
				}
				catch (Exception e)
				{
					return new RemotingResult(e, string.Empty, string.Empty);
				}
			}
			// Reached when the path lies outside the repository folder or the file does not exist.
			return new RemotingResult(RepositoryActionResult.FailedWithWarning, string.Empty, string.Empty);
		}

		public ItemAvailability CheckAvailability()
		{
			string firmwareRepositoryBasePath = this.GetFirmwareRepositoryBasePath();
			string path = Path.Combine(firmwareRepositoryBasePath, installationItem.UniqueId);
			if (FirmwareItemHandler.IsWithinDirectory(firmwareRepositoryBasePath, path) && File.Exists(path))
			{
				return ItemAvailability.Available;
			}
			return ItemAvailability.NotAvailable;
		}

		private string GetFirmwareRepositoryBasePath()
		{
			return Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, FIRMWAREREPOSITORY_DIRECTORY_NAME);
		}

		private static bool IsWithinDirectory(string basePath, string path)
		{
			// Both paths are made absolute, and a trailing separator is forced onto the base, so a
			// sibling such as FirmwareRepositoryOld\a fails the prefix test; case is ignored.
			string fullBasePath = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(fullBasePath, StringComparison.OrdinalIgnoreCase);
		}

		private static void RepackageFirmwareTo(string sourceTempDirPath, string destinationPackageFilePath)
		{
			// Deleting first makes the ZipFile build a new archive instead of opening the old
			// file.
			if (File.Exists(destinationPackageFilePath))
			{
				File.Delete(destinationPackageFilePath);
			}
			using (ZipFile zipFile = new ZipFile(destinationPackageFilePath))
			{
				string directoryPath = Path.Combine(sourceTempDirPath, META_INF_DIRECTORY_NAME);
				// META-INF is always added under the same name in the archive; PacDriveMapping is
				// added only when that folder exists.
				zipFile.AddDirectory(directoryPath, META_INF_DIRECTORY_NAME);
				string pacDriveMappingDirectoryPath = Path.Combine(sourceTempDirPath, PDMAPPING_DIRECTORY_NAME);
				if (Directory.Exists(pacDriveMappingDirectoryPath))
				{
					zipFile.AddDirectory(pacDriveMappingDirectoryPath, PDMAPPING_DIRECTORY_NAME);
				}
				// Every subfolder of content is searched, but matches go directly under content in
				// the archive, without their subfolder paths. Extensions are compared in lower
				// case, so A.FW is kept and readme.txt is skipped.
				string[] files = Directory.EnumerateFiles(Path.Combine(sourceTempDirPath, CONTENT_DIRECTORY_NAME), "*", SearchOption.AllDirectories).ToArray();
				foreach (string filePath in files)
				{
					string extension = Path.GetExtension(filePath).ToLower();
					if (!(extension == ".fw") && !(extension == ".dat") && !(extension == ".zip") && !(extension == ".bpd") && !(extension == ".cmds") && !(extension == ".blh"))
					{
						continue;
					}
					zipFile.AddFile(filePath, CONTENT_DIRECTORY_NAME);
				}
				zipFile.Save();
			}
		}
	}
}
