using System;
using System.Collections.Generic;
using System.IO;
using JaldeMex.SmartTemplate.Installation.FileRepository;
using Valvilia.Common.RemotingTypes;

namespace JaldeMex.SmartTemplate.Installation
{
	/// <summary>
	/// An object that InstallObjects placed in a repository.
	/// </summary>
	public sealed class InstalledObject
	{
		public InstalledObject(FileObjectIdentification identification, string installationDirectory)
		{
			Identification = identification;
			InstallationDirectory = installationDirectory;
		}

		public FileObjectIdentification Identification { get; private set; }

		public string InstallationDirectory { get; private set; }
	}

	/// <summary>
	/// Installs smart template files into a file system repository and removes them again.
	/// </summary>
	public static class InstallationFascade
	{
		/// <summary>
		/// Copies the file into its installation directory, replacing an installed object of the
		/// same identification unless overwrite answers false for it. Progress messages go to
		/// progress when one is given.
		/// </summary>
		public static IEnumerable<InstalledObject> InstallObjects(string filePath, string repositoryPath, Action<string> progress, Func<FileObjectIdentification, bool> overwrite)
		{
			var identification = new FileObjectIdentification(filePath);
			string directory = FileSystemRepository.GetInstallationDirectory(new UninstallArguments(identification.FileType, repositoryPath, identification.Vendor, identification.Title, identification.Version));
			if (Directory.Exists(directory))
			{
				if (overwrite != null && !overwrite(identification))
				{
					return new InstalledObject[0];
				}
				Directory.Delete(directory, true);
			}
			progress?.Invoke("Installing " + identification + " to " + directory);
			Directory.CreateDirectory(directory);
			File.Copy(filePath, Path.Combine(directory, Path.GetFileName(filePath)));
			return new[] { new InstalledObject(identification, directory) };
		}

		/// <summary>
		/// Deletes the object's installation directory and the folders above it, up to the
		/// repository, that it leaves empty; throws ItemNotFoundException when it is not installed.
		/// </summary>
		public static void UninstallObject(UninstallArguments arguments)
		{
			string directory = FileSystemRepository.GetInstallationDirectory(arguments);
			if (!Directory.Exists(directory))
			{
				throw new ItemNotFoundException();
			}
			Directory.Delete(directory, true);
			string repositoryPath = Path.GetFullPath(arguments.RepositoryPath).TrimEnd(Path.DirectorySeparatorChar);
			for (string parent = Path.GetDirectoryName(directory); Path.GetFullPath(parent) != repositoryPath && Directory.GetFileSystemEntries(parent).Length == 0; parent = Path.GetDirectoryName(parent))
			{
				Directory.Delete(parent);
			}
		}
	}
}
