/*
 * Installs, removes and checks the three SmartTemplate kinds (module, plugin, common) through the
 * repository service client, inside a version-specific Smart Template folder under the shared
 * settings path. The item's ArtifactType picks the service method. Install sets UniqueId to the
 * returned display name, which CheckAvailability later passes to the service. Uninstall instead
 * builds a path from the item's LocalPath.
 */
using System;
using System.IO;
using System.Xml;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using Valvilia.Common.RemotingTypes;
namespace JaldeMex.RepositoryService.Client.InstallationItemHandlers
{
	internal sealed class SmartTemplateItemHandler : IInstallationItemHandler
	{
		private readonly InstallationItem installationItem;

		private readonly TargetConfiguration targetConfiguration;

		public SmartTemplateItemHandler(InstallationItem installationItem, TargetConfiguration targetConfiguration)
		{
			if (installationItem == null)
			{
				throw new ArgumentNullException("installationItem");
			}
			if (targetConfiguration == null)
			{
				throw new ArgumentNullException("targetConfiguration");
			}
			this.installationItem = installationItem;
			this.targetConfiguration = targetConfiguration;
		}

		public RemotingResult Install(string tempDirPath, XmlDocument manifest)
		{
			string sourcePath = Path.Combine(tempDirPath, this.installationItem.LocalPath);
			// A missing source file returns FailedWithWarning before the ArtifactType is examined.
			if (!File.Exists(sourcePath))
			{
				return new RemotingResult(RepositoryActionResult.FailedWithWarning, "", "");
			}
			// Stays null when ArtifactType is none of the three kinds, which yields a Failed
			// result without touching the item.
			IRemotingResult remotingResult = null;
			switch (installationItem.ArtifactType)
			{
			case ArtifactType.SmartTemplateModule:
				remotingResult = RepositoryServiceHandler.ServiceClient.InstallSmartTemplateModule(sourcePath, this.GetTargetRepositoryDirectoryPath());
				break;
			case ArtifactType.SmartTemplatePlugin:
				remotingResult = RepositoryServiceHandler.ServiceClient.InstallSmartTemplatePlugin(sourcePath, this.GetTargetRepositoryDirectoryPath());
				break;
			case ArtifactType.SmartTemplateCommon:
				remotingResult = RepositoryServiceHandler.ServiceClient.InstallSmartTemplateCommon(sourcePath, this.GetTargetRepositoryDirectoryPath());
				break;
			}
			if (remotingResult == null)
			{
				return new RemotingResult(RepositoryActionResult.Failed, string.Empty, string.Empty);
			}
			this.installationItem.DisplayName = remotingResult.DisplayName;
			// As with libraries, the display name doubles as the identifier.
			this.installationItem.UniqueId = remotingResult.DisplayName;
			return (RemotingResult)remotingResult;
		}

		public RemotingResult Uninstall()
		{
			IRemotingResult remotingResult = null;
			switch (installationItem.ArtifactType)
			{
			case ArtifactType.SmartTemplateModule:
				// Every occurrence of smarttemplate\ is removed, with case counted, and the rest
				// is joined to the target folder. For example, LocalPath smarttemplate\a.st gives
				// the target folder plus a.st. This path and the folder are both passed to the
				// service.
				remotingResult = RepositoryServiceHandler.ServiceClient.UninstallSmartTemplateModule(Path.Combine(this.GetTargetRepositoryDirectoryPath(), this.installationItem.LocalPath.Replace("smarttemplate\\", "")), this.GetTargetRepositoryDirectoryPath());
				break;
			case ArtifactType.SmartTemplatePlugin:
				remotingResult = RepositoryServiceHandler.ServiceClient.UninstallSmartTemplatePlugin(Path.Combine(this.GetTargetRepositoryDirectoryPath(), this.installationItem.LocalPath.Replace("smarttemplate\\", "")), this.GetTargetRepositoryDirectoryPath());
				break;
			case ArtifactType.SmartTemplateCommon:
				remotingResult = RepositoryServiceHandler.ServiceClient.UninstallSmartTemplateCommon(Path.Combine(this.GetTargetRepositoryDirectoryPath(), this.installationItem.LocalPath.Replace("smarttemplate\\", "")), this.GetTargetRepositoryDirectoryPath());
				break;
			}
			// An ArtifactType outside the three kinds returns Failed without calling the service.
			if (remotingResult == null)
			{
				return new RemotingResult(RepositoryActionResult.Failed, string.Empty, string.Empty);
			}
			return (RemotingResult)remotingResult;
		}

		public ItemAvailability CheckAvailability()
		{
			// Starts as false, so an unrecognized ArtifactType reports NotAvailable.
			bool isInstalled = false;
			switch (installationItem.ArtifactType)
			{
			case ArtifactType.SmartTemplateModule:
				isInstalled = RepositoryServiceHandler.ServiceClient.IsSmartTemplateModuleInstalled(this.installationItem.UniqueId, this.GetTargetRepositoryDirectoryPath());
				break;
			case ArtifactType.SmartTemplatePlugin:
				isInstalled = RepositoryServiceHandler.ServiceClient.IsSmartTemplatePluginInstalled(this.installationItem.UniqueId, this.GetTargetRepositoryDirectoryPath());
				break;
			case ArtifactType.SmartTemplateCommon:
				isInstalled = RepositoryServiceHandler.ServiceClient.IsSmartTemplateCommonInstalled(this.installationItem.UniqueId, this.GetTargetRepositoryDirectoryPath());
				break;
			}
			if (!isInstalled)
			{
				return ItemAvailability.NotAvailable;
			}
			return ItemAvailability.Available;
		}

		private string GetTargetRepositoryDirectoryPath()
		{
			// Recomputed on each call from the current version directory name, so all three
			// operations resolve the same folder for a given configuration.
			return Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, this.targetConfiguration.GetVersionDirectoryName(), "Smart Template");
		}
	}
}
