/*
 * Places public documents under the all-users documents folder by supplying the destination root
 * and structure flag that the FileItemHandler base class declares, keeping the local package file
 * structure.
 */
using System;
using System.IO;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Manifest.ValviliaPackage;
namespace JaldeMex.RepositoryService.Client.InstallationItemHandlers
{
	internal class PublicDocumentItemHandler : FileItemHandler
	{
		private const string PublicDocumentsDirectoryName = "Documents";
		private readonly TargetConfiguration targetConfiguration;

		/// <summary>
		/// Replace drops Motion only between spaces: A Motion B becomes A B, while Motion at either
		/// end of the product name stays.
		/// </summary>
		protected override string DestinationPathRoot => Path.Combine(SpecialFolders.DocumentsPathAllUsers.FullName, this.targetConfiguration.ProductName.Replace(" Motion ", " "), this.targetConfiguration.GetVersionDirectoryName(), PublicDocumentsDirectoryName);

		protected override bool KeepLocalValviliaFileStructure => true;

		public PublicDocumentItemHandler(InstallationItem installationItem, TargetConfiguration targetConfiguration)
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
