/*
 * Maps an item to the handler that installs, removes or checks it. One overload picks a handler
 * for installation items by ArtifactType, the other picks one for package component items by
 * runtime type.
 */
using System;
using JaldeMex.Installer.Manifest.CDSPackage;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using JaldeMex.RepositoryService.Client.PackageItemHandlers;
namespace JaldeMex.RepositoryService.Client.InstallationItemHandlers
{
	internal sealed class ItemHandlerFactory
	{
		internal IInstallationItemHandler CreateHandler(InstallationItem item, TargetConfiguration targetConfiguration)
		{
			// Firmware alone ignores the target configuration. The two Edesign types share one
			// handler, and so do the three SmartTemplate types, which that handler tells apart by
			// ArtifactType.
			switch (item.ArtifactType)
			{
			case ArtifactType.DeviceDescription:
				return new DeviceDescriptionItemHandler(item, targetConfiguration);
			case ArtifactType.Firmware:
				return new FirmwareItemHandler(item);
			case ArtifactType.Library:
				return new LibraryItemHandler(item, targetConfiguration);
			case ArtifactType.OnlineHelpFile:
				return new OnlineHelpFileItemHandler(item, targetConfiguration);
			case ArtifactType.ProjectTemplate:
				return new ProjectTemplateItemHandler(item, targetConfiguration);
			case ArtifactType.Example:
				return new ExampleItemHandler(item, targetConfiguration);
			case ArtifactType.PublicDocument:
				return new PublicDocumentItemHandler(item, targetConfiguration);
			case ArtifactType.EdesignRuleAssembly:
			case ArtifactType.EdesignModuleDescription:
				return new EdesignItemHandler(item, targetConfiguration);
			case ArtifactType.SmartTemplatePlugin:
			case ArtifactType.SmartTemplateCommon:
			case ArtifactType.SmartTemplateModule:
				return new SmartTemplateItemHandler(item, targetConfiguration);
			default:
				// Any ArtifactType without a case throws NotImplementedException rather than
				// returning null.
				throw new NotImplementedException("unknown ArtifactType");
			}
		}

		internal IPackageItemHandler CreateHandler(PackageComponentItem item, TargetConfiguration targetConfiguration)
		{
			// The type tests run in this order and the first match wins; an item of none of these
			// types throws.
			if (item is PackageComponentItemsPlugIn plugInItem)
			{
				return new PlugInItemHandler(plugInItem, targetConfiguration);
			}
			if (item is PackageComponentItemsCommand commandItem)
			{
				return new CommandItemHandler(commandItem, targetConfiguration);
			}
			if (item is PackageComponentItemsFile fileItem)
			{
				// Qualified with PackageItemHandlers because this namespace has its own
				// FileItemHandler and OnlineHelpFileItemHandler.
				return new PackageItemHandlers.FileItemHandler(fileItem, targetConfiguration);
			}
			if (item is PackageComponentItemsFolder folderItem)
			{
				return new FolderItemHandler(folderItem, targetConfiguration);
			}
			if (item is PackageComponentItemsExternalCall externalCallItem)
			{
				return new ExternalCallItemHandler(externalCallItem, targetConfiguration);
			}
			if (item is PackageComponentItemsOnlineHelpFile onlineHelpFileItem)
			{
				return new PackageItemHandlers.OnlineHelpFileItemHandler(onlineHelpFileItem, targetConfiguration);
			}
			throw new NotImplementedException("unknown PackageComponentItem");
		}
	}
}
