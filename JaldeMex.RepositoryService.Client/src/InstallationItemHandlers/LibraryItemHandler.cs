/*
 * Installs, removes and checks libraries through the repository service client, which works inside
 * a version-specific Managed Libraries folder under the shared settings path. Install stores the
 * service's display name as both DisplayName and UniqueId. Uninstall and CheckAvailability pass
 * that UniqueId back, so they depend on Install having run or on UniqueId being set otherwise.
 */
using System;
using System.IO;
using System.Xml;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using Valvilia.Common.RemotingTypes;
namespace JaldeMex.RepositoryService.Client.InstallationItemHandlers
{
	internal sealed class LibraryItemHandler : IInstallationItemHandler
	{
		private readonly TargetConfiguration targetConfiguration;

		private readonly InstallationItem installationItem;

		internal LibraryItemHandler(InstallationItem installationItem, TargetConfiguration targetConfiguration)
		{
			if (installationItem == null)
			{
				throw new ArgumentNullException("installationItem", "installationItem is null.");
			}
			if (targetConfiguration == null)
			{
				throw new ArgumentNullException("targetConfiguration", "targetConfiguration is null.");
			}
			this.installationItem = installationItem;
			this.targetConfiguration = targetConfiguration;
		}

		public RemotingResult Install(string tempDirPath, XmlDocument manifest)
		{
			string sourcePath = Path.Combine(tempDirPath, this.installationItem.LocalPath);
			// A missing source file returns FailedWithWarning without calling the service or
			// changing the item.
			if (!File.Exists(sourcePath))
			{
				return new RemotingResult(RepositoryActionResult.FailedWithWarning, "", "");
			}
			IRemotingResult remotingResult = RepositoryServiceHandler.ServiceClient.InstallLibrary(sourcePath, this.GetTargetRepositoryDirectoryPath());
			this.installationItem.DisplayName = remotingResult.DisplayName;
			// Device descriptions keep a device ID, but libraries are identified by their display
			// name.
			this.installationItem.UniqueId = remotingResult.DisplayName;
			return (RemotingResult)remotingResult;
		}

		public RemotingResult Uninstall()
		{
			return (RemotingResult)RepositoryServiceHandler.ServiceClient.UninstallLibrary(this.installationItem.UniqueId, this.GetTargetRepositoryDirectoryPath());
		}

		public ItemAvailability CheckAvailability()
		{
			if (!RepositoryServiceHandler.ServiceClient.IsLibraryInstalled(this.installationItem.UniqueId, this.GetTargetRepositoryDirectoryPath()))
			{
				return ItemAvailability.NotAvailable;
			}
			return ItemAvailability.Available;
		}

		private string GetTargetRepositoryDirectoryPath()
		{
			// Computed on every call from the current version directory name.
			return Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, this.targetConfiguration.GetVersionDirectoryName(), "Managed Libraries");
		}
	}
}
