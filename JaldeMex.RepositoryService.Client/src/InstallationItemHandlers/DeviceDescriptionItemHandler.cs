/*
 * Installs, removes and checks device descriptions by handing paths to the shared repository
 * service client, which does the work inside a version-specific Devices folder under the shared
 * settings path. Uninstall and CheckAvailability look the item up by its UniqueId, which Install
 * copies from the service's device ID. So Install must have run on the item first, or UniqueId
 * must already be set.
 */
using System;
using System.IO;
using System.Xml;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using Valvilia.Common.RemotingTypes;
namespace JaldeMex.RepositoryService.Client.InstallationItemHandlers
{
	internal sealed class DeviceDescriptionItemHandler : IInstallationItemHandler
	{
		private readonly InstallationItem installationItem;

		private readonly TargetConfiguration targetConfiguration;

		public DeviceDescriptionItemHandler(InstallationItem installationItem, TargetConfiguration targetConfiguration)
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
			// A missing source file yields FailedWithWarning and the service is never called, so
			// DisplayName and UniqueId stay unchanged.
			if (!File.Exists(sourcePath))
			{
				return new RemotingResult(RepositoryActionResult.FailedWithWarning, string.Empty, string.Empty);
			}
			IRemotingResult remotingResult = RepositoryServiceHandler.ServiceClient.InstallDeviceDescription(sourcePath, this.GetTargetRepositoryDirectoryPath());
			this.installationItem.DisplayName = remotingResult.DisplayName;
			// The device ID becomes the UniqueId that is later passed to
			// UninstallDeviceDescription and IsDeviceDescriptionInstalled.
			this.installationItem.UniqueId = remotingResult.DeviceID;
			return (RemotingResult)remotingResult;
		}

		public RemotingResult Uninstall()
		{
			return (RemotingResult)RepositoryServiceHandler.ServiceClient.UninstallDeviceDescription(this.installationItem.UniqueId, this.GetTargetRepositoryDirectoryPath());
		}

		public ItemAvailability CheckAvailability()
		{
			if (!RepositoryServiceHandler.ServiceClient.IsDeviceDescriptionInstalled(this.installationItem.UniqueId, this.GetTargetRepositoryDirectoryPath()))
			{
				return ItemAvailability.NotAvailable;
			}
			return ItemAvailability.Available;
		}

		private string GetTargetRepositoryDirectoryPath()
		{
			// Rebuilt on each call as the shared settings path, then the version directory name,
			// then Devices.
			return Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, this.targetConfiguration.GetVersionDirectoryName(), "Devices");
		}
	}
}
