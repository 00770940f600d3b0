using System;
using System.IO;
using System.Xml;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using Valvilia.Common.RemotingTypes;
namespace JaldeMex.RepositoryService.Client.InstallationItemHandlers
{
	/// <summary>
	/// Copies an item's file from the extracted package below a destination root that the derived
	/// handler names, and removes it again. The package's first folder is dropped from the local
	/// path; with KeepLocalValviliaFileStructure the folders below it are kept, else only the file
	/// name is used.
	/// </summary>
	internal abstract class FileItemHandler : IInstallationItemHandler
	{
		private readonly InstallationItem installationItem;

		protected abstract string DestinationPathRoot { get; }

		protected abstract bool KeepLocalValviliaFileStructure { get; }

		protected FileItemHandler(InstallationItem installationItem)
		{
			if (installationItem == null)
			{
				throw new ArgumentNullException("installationItem", "installationItem is null.");
			}
			this.installationItem = installationItem;
		}

		/// <summary>
		/// Returns FailedWithWarning when the file is not in the extracted package. An existing
		/// file at the destination is overwritten.
		/// </summary>
		public RemotingResult Install(string tempDirPath, XmlDocument manifest)
		{
			string sourcePath = Path.Combine(tempDirPath, this.installationItem.LocalPath);
			if (!File.Exists(sourcePath))
			{
				return new RemotingResult(RepositoryActionResult.FailedWithWarning, string.Empty, string.Empty);
			}
			try
			{
				string destinationPath = this.GetDestinationPath();
				Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
				File.Copy(sourcePath, destinationPath, true);
				return new RemotingResult(RepositoryActionResult.Success, string.Empty, this.installationItem.DisplayName);
			}
			catch (Exception e)
			{
				return new RemotingResult(e, string.Empty, this.installationItem.DisplayName);
			}
		}

		/// <summary>
		/// Deletes the file and then the folders below the destination root that it leaves empty.
		/// A file that is not there answers NotRemovedButIgnored.
		/// </summary>
		public RemotingResult Uninstall()
		{
			string destinationPath = this.GetDestinationPath();
			if (!File.Exists(destinationPath))
			{
				return new RemotingResult(RepositoryActionResult.NotRemovedButIgnored, string.Empty, this.installationItem.DisplayName);
			}
			try
			{
				File.Delete(destinationPath);
				PathHelper.DeleteEmptyParentFoldersRecursively(destinationPath, PathHelper.SplitRelativePath(this.GetRelativeDestinationPath()).Length - 1);
				return new RemotingResult(RepositoryActionResult.Success, string.Empty, this.installationItem.DisplayName);
			}
			catch (Exception e)
			{
				return new RemotingResult(e, string.Empty, this.installationItem.DisplayName);
			}
		}

		public ItemAvailability CheckAvailability()
		{
			if (!File.Exists(this.GetDestinationPath()))
			{
				return ItemAvailability.NotAvailable;
			}
			return ItemAvailability.Available;
		}

		private string GetRelativeDestinationPath()
		{
			if (this.KeepLocalValviliaFileStructure)
			{
				return PathHelper.RemoveRootDirectoryOfRelativePath(this.installationItem.LocalPath);
			}
			return Path.GetFileName(this.installationItem.LocalPath);
		}

		private string GetDestinationPath()
		{
			return Path.Combine(this.DestinationPathRoot, this.GetRelativeDestinationPath());
		}
	}
}
