using System;
using System.IO;
using System.Xml;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using Valvilia.Common.RemotingTypes;
namespace JaldeMex.RepositoryService.Client.InstallationItemHandlers
{
	/// <summary>
	/// Installs, removes and checks eDesign rule assemblies and module descriptions through the
	/// repository service in the versioned "Module Repository" folder. The artifact type chooses
	/// which service call is used.
	/// </summary>
	internal sealed class EdesignItemHandler : IInstallationItemHandler
	{
		private readonly InstallationItem installationItem;

		private readonly TargetConfiguration targetConfiguration;

		public EdesignItemHandler(InstallationItem installationItem, TargetConfiguration targetConfiguration)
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

		/// <summary>
		/// Returns FailedWithWarning when the file is not in the extracted package. The service's
		/// display name becomes UniqueId, which Uninstall and CheckAvailability look up.
		/// </summary>
		public RemotingResult Install(string tempDirPath, XmlDocument manifest)
		{
			string sourcePath = Path.Combine(tempDirPath, this.installationItem.LocalPath);
			if (!File.Exists(sourcePath))
			{
				return new RemotingResult(RepositoryActionResult.FailedWithWarning, string.Empty, string.Empty);
			}
			IRemotingResult remotingResult = this.installationItem.ArtifactType == ArtifactType.EdesignRuleAssembly
				? RepositoryServiceHandler.ServiceClient.InstallEdesignRuleAssembly(sourcePath, this.GetTargetRepositoryDirectoryPath())
				: RepositoryServiceHandler.ServiceClient.InstallEdesignModuleDescription(sourcePath, this.GetTargetRepositoryDirectoryPath());
			this.installationItem.DisplayName = remotingResult.DisplayName;
			this.installationItem.UniqueId = remotingResult.DisplayName;
			return (RemotingResult)remotingResult;
		}

		public RemotingResult Uninstall()
		{
			IRemotingResult remotingResult = this.installationItem.ArtifactType == ArtifactType.EdesignRuleAssembly
				? RepositoryServiceHandler.ServiceClient.UninstallEdesignRuleAssembly(this.installationItem.UniqueId, this.GetTargetRepositoryDirectoryPath())
				: RepositoryServiceHandler.ServiceClient.UninstallEdesignModuleDescription(this.installationItem.UniqueId, this.GetTargetRepositoryDirectoryPath());
			return (RemotingResult)remotingResult;
		}

		public ItemAvailability CheckAvailability()
		{
			bool isInstalled = this.installationItem.ArtifactType == ArtifactType.EdesignRuleAssembly
				? RepositoryServiceHandler.ServiceClient.IsEdesignRuleAssemblyInstalled(this.installationItem.UniqueId, this.GetTargetRepositoryDirectoryPath())
				: RepositoryServiceHandler.ServiceClient.IsEdesignModuleDescriptionInstalled(this.installationItem.UniqueId, this.GetTargetRepositoryDirectoryPath());
			if (!isInstalled)
			{
				return ItemAvailability.NotAvailable;
			}
			return ItemAvailability.Available;
		}

		private string GetTargetRepositoryDirectoryPath()
		{
			return Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, this.targetConfiguration.GetVersionDirectoryName(), "Module Repository");
		}
	}
}
