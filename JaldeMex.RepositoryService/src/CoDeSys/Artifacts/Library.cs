using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Linq;
using Valvilia.Common.RemotingTypes;

namespace JaldeMex.RepositoryService.CoDeSys.Artifacts
{
	public class Library
	{
		/// <summary>
		/// The GUID of the TypeIdentifier for IManagedLibraryManager.
		/// </summary>
		private static readonly Guid MANAGED_LIBRARY_MANAGER_TYPE_GUID = new Guid("{2846AD45-4AB1-4511-8FB7-FA0376C588D6}");

		/// <summary>
		/// Name of the target repository in CODESYS.
		/// </summary>
		private const string TARGET_REPOSITORY_NAME = "Target";

		/// <summary>
		/// The managed library manager.
		/// </summary>
		private static _3S.CoDeSys.LibManObject.IManagedLibraryManager managedLibraryManager;

		/// <summary>
		/// Gets or sets the file path.
		/// </summary>
		/// <value>
		/// The file path.
		/// </value>
		public string FilePath { get; set; }

		/// <summary>
		/// Gets or sets the display name.
		/// </summary>
		/// <value>
		/// The display name.
		/// </value>
		public string DisplayName { get; set; }

		/// <summary>
		/// Gets or sets the target repository path.
		/// </summary>
		/// <value>
		/// The target repository path.
		/// </value>
		public string TargetRepositoryPath { get; set; }

		/// <summary>
		/// Gets a value indicating whether this instance is installed.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is installed; otherwise, <c>false</c>.
		/// </value>
		public bool IsInstalled { get; set; }

		/// <summary>
		/// Gets the library manager.
		/// </summary>
		/// <value>
		/// The library manager.
		/// </value>
		private _3S.CoDeSys.LibManObject.IManagedLibraryManager ManagedLibraryManager
		{
			get
			{
				if (managedLibraryManager == null)
				{
					managedLibraryManager = _3S.CoDeSys.Core.Components.ComponentManager.Singleton.CreateInstance<_3S.CoDeSys.LibManObject.IManagedLibraryManager>(MANAGED_LIBRARY_MANAGER_TYPE_GUID);
				}

				return managedLibraryManager;
			}
		}

		/// <summary>
		/// Call SetupRepository before Install, Uninstall or DetermineIsInstalled is called.
		/// Call CleanupRepository after Install, Uninstall or DetermineIsInstalled is called
		/// or whenever we throe an exception (using try/finally).
		/// </summary>
		/// <returns></returns>
		private _3S.CoDeSys.LibManObject.IManagedLibraryRepository SetupRepository()
		{
			if (!Directory.Exists(TargetRepositoryPath))
			{
				var sid = new SecurityIdentifier(
					sidType: WellKnownSidType.WorldSid,
					domainSid: null);

				var directorySecurity = new DirectorySecurity();
				directorySecurity.AddAccessRule(
					rule: new FileSystemAccessRule(
						identity: sid,
						fileSystemRights: FileSystemRights.FullControl,
						inheritanceFlags: (InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit),
						propagationFlags: PropagationFlags.None,
						type: AccessControlType.Allow));

				sid = new SecurityIdentifier(
					sidType: WellKnownSidType.CreatorOwnerSid,
					domainSid: null);

				directorySecurity.AddAccessRule(
					rule: new FileSystemAccessRule(
						identity: sid,
						fileSystemRights: FileSystemRights.FullControl,
						inheritanceFlags: (InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit),
						propagationFlags: PropagationFlags.None,
						type: AccessControlType.Allow));

				sid = new SecurityIdentifier(
					sidType: WellKnownSidType.BuiltinUsersSid,
					domainSid: null);

				directorySecurity.AddAccessRule(
					rule: new FileSystemAccessRule(
						identity: sid,
						fileSystemRights: FileSystemRights.FullControl,
						inheritanceFlags: (InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit),
						propagationFlags: PropagationFlags.None,
						type: AccessControlType.Allow));

				// Create administrators after everything else,
				// because we are running with local system as a service
				sid = new SecurityIdentifier(
					sidType: WellKnownSidType.BuiltinAdministratorsSid,
					domainSid: null);

				directorySecurity.AddAccessRule(
					rule: new FileSystemAccessRule(
						identity: sid,
						fileSystemRights: FileSystemRights.FullControl,
						inheritanceFlags: (InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit),
						propagationFlags: PropagationFlags.None,
						type: AccessControlType.Allow));

				Directory.CreateDirectory(
					path: TargetRepositoryPath,
					directorySecurity: directorySecurity);
			}

			var libraryManager = this.ManagedLibraryManager;
			if (libraryManager.RepositoryCount > 0)
			{
				var firstRepository = libraryManager.GetRepository(0);
				if (firstRepository.Name == TARGET_REPOSITORY_NAME)
				{
					if (firstRepository.RootFolder == this.TargetRepositoryPath)
					{
						return firstRepository;
					}
					else
					{
						firstRepository.RootFolder = this.TargetRepositoryPath;
						return firstRepository;
					}
				}
			}

			var targetRepository = libraryManager.InsertRepository(
				index: 0,
				rootFolder: TargetRepositoryPath,
				name: TARGET_REPOSITORY_NAME);

			var repositories = libraryManager.GetAllRepositories();
			if (repositories.Count() > 1)
			{
				for (int j = repositories.Count() - 1; j >= 0; j--)
				{
					if (repositories[j].Name != TARGET_REPOSITORY_NAME && repositories[j].Editable)
					{
						libraryManager.RemoveRepository(repositories[j], false);
					}
				}
			}

			return targetRepository;
		}

		private void CleanupRepository(_3S.CoDeSys.LibManObject.IManagedLibraryRepository repository)
		{
		}

		/// <summary>
		/// Installs this instance.
		/// </summary>
		public void Install()
		{
			var libraryManager = this.ManagedLibraryManager;
			var repository = this.SetupRepository();
			try
			{
				var installedLibrary = libraryManager.InstallLibrary(
					repository: repository,
					filename: this.FilePath,
					overwrite: true);

				this.DisplayName = installedLibrary.DisplayName;
			}
			finally
			{
				this.CleanupRepository(repository);
			}
		}

		/// <summary>
		/// Uninstalls this instance.
		/// </summary>
		public void Uninstall()
		{
			var libraryManager = this.ManagedLibraryManager;
			var repository = this.SetupRepository();
			try
			{
				var library = libraryManager.GetLibrary(repository, this.DisplayName);
				if (library == null)
				{
					throw new ItemNotFoundException();
				}

				libraryManager.UninstallLibrary(repository, library);

				// delete Title and Vendor directories if they are empty
				string libraryPath = Path.Combine(repository.RootFolder, library.Company, library.Title);
				string companyPath = Path.Combine(repository.RootFolder, library.Company);
				if (Directory.Exists(libraryPath) && Directory.GetFileSystemEntries(libraryPath).Length == 0)
				{
					Directory.Delete(libraryPath);
				}

				if (Directory.Exists(companyPath) && Directory.GetFileSystemEntries(companyPath).Length == 0)
				{
					Directory.Delete(companyPath);
				}

				//delete the cache file.
				if (File.Exists(Path.Combine(repository.RootFolder, "cache")))
				{
					File.Delete(Path.Combine(repository.RootFolder, "cache"));
				}

				if (Directory.Exists(repository.RootFolder) && Directory.GetFileSystemEntries(repository.RootFolder).Length == 0)
				{
					Directory.Delete(repository.RootFolder);

					var parentDirectory = Directory.GetParent(repository.RootFolder).FullName;
					if (Directory.GetFileSystemEntries(parentDirectory).Length == 0)
					{
						Directory.Delete(parentDirectory);
					}
				}
			}
			finally
			{
				this.CleanupRepository(repository);
			}
		}

		/// <summary>
		/// Determines determine the installation status of this instance.
		/// </summary>
		public void DetermineIsInstalled()
		{
			var libraryManager = this.ManagedLibraryManager;
			var repository = this.SetupRepository();
			try
			{
				var library = libraryManager.GetLibrary(repository, this.DisplayName);
				this.IsInstalled = library != null;
			}
			finally
			{
				this.CleanupRepository(repository);
			}
		}
	}
}
