/*
 * Places example items under the all-users documents folder by supplying the destination root and
 * structure flag that the FileItemHandler base class declares. The root is documents, product
 * name, version directory name, Learning Center, Examples, and the local package file structure is
 * kept.
 */
using System;
using System.IO;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Manifest.ValviliaPackage;
namespace JaldeMex.RepositoryService.Client.InstallationItemHandlers
{
	internal class ExampleItemHandler : FileItemHandler
	{
		private const string ExamplesDirectoryName = "Learning Center\\Examples";
		private readonly TargetConfiguration targetConfiguration;

		protected override string DestinationPathRoot => Path.Combine(SpecialFolders.DocumentsPathAllUsers.FullName, this.targetConfiguration.ProductName, this.targetConfiguration.GetVersionDirectoryName(), "Learning Center", "Examples");

		protected override bool KeepLocalValviliaFileStructure => true;

		public ExampleItemHandler(InstallationItem installationItem, TargetConfiguration targetConfiguration)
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
