/*
 * Places project templates under the all-users documents folder by supplying the destination root
 * and structure flag that the FileItemHandler base class declares. The root is documents, product
 * name, version directory name, then Project Templates, and the local package file structure is
 * kept. A null target configuration throws ArgumentNullException.
 */
using System;
using System.IO;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Manifest.ValviliaPackage;
namespace JaldeMex.RepositoryService.Client.InstallationItemHandlers
{
	internal class ProjectTemplateItemHandler : FileItemHandler
	{
		private const string ProjectTemplatesDirectoryName = "Project Templates";
		private readonly TargetConfiguration targetConfiguration;

		protected override string DestinationPathRoot => Path.Combine(SpecialFolders.DocumentsPathAllUsers.FullName, this.targetConfiguration.ProductName, this.targetConfiguration.GetVersionDirectoryName(), ProjectTemplatesDirectoryName);

		protected override bool KeepLocalValviliaFileStructure => true;

		public ProjectTemplateItemHandler(InstallationItem installationItem, TargetConfiguration targetConfiguration)
			: base(installationItem)
		{
			if (targetConfiguration == null)
			{
				throw new ArgumentNullException("targetConfiguration", "targetConfiguration is null.");
			}
			this.targetConfiguration = targetConfiguration;
		}
	}
}
