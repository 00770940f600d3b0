// Stand-in for the automation platform's managed library manager (_3S.CoDeSys.LibManObject): an ordered
// list of library repositories, each a folder that holds installed libraries as
// <root>/<Company>/<Title>/<Version>/<file>, with an index file "cache" in the root that is built again
// when missing. A library file of the stand-in is a text file whose "Title=", "Version=" and "Company="
// lines identify it; its display name is "Title, Version (Company)".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _3S.CoDeSys.Core.Components;

namespace _3S.CoDeSys.LibManObject
{
	public interface IManagedLibraryRepository
	{
		string Name { get; }

		string RootFolder { get; set; }

		bool Editable { get; }
	}

	public interface IManagedLibrary
	{
		string Title { get; }

		string Company { get; }

		Version Version { get; }

		string DisplayName { get; }
	}

	public interface IManagedLibraryManager
	{
		int RepositoryCount { get; }

		IManagedLibraryRepository GetRepository(int index);

		IManagedLibraryRepository[] GetAllRepositories();

		IManagedLibraryRepository InsertRepository(int index, string rootFolder, string name);

		void RemoveRepository(IManagedLibraryRepository repository, bool deleteFiles);

		IManagedLibrary InstallLibrary(IManagedLibraryRepository repository, string filename, bool overwrite);

		/// <summary>
		/// Null when the repository holds no library of that display name.
		/// </summary>
		IManagedLibrary GetLibrary(IManagedLibraryRepository repository, string displayName);

		void UninstallLibrary(IManagedLibraryRepository repository, IManagedLibrary library);
	}

	[TypeGuid("{2846AD45-4AB1-4511-8FB7-FA0376C588D6}")]
	public sealed class ManagedLibraryManager : IManagedLibraryManager
	{
		private const string CacheFileName = "cache";

		private readonly List<IManagedLibraryRepository> repositories = new List<IManagedLibraryRepository>();

		public int RepositoryCount
		{
			get { return repositories.Count; }
		}

		public IManagedLibraryRepository GetRepository(int index)
		{
			return repositories[index];
		}

		public IManagedLibraryRepository[] GetAllRepositories()
		{
			return repositories.ToArray();
		}

		public IManagedLibraryRepository InsertRepository(int index, string rootFolder, string name)
		{
			var repository = new Repository { Name = name, RootFolder = rootFolder };
			Directory.CreateDirectory(rootFolder);
			repositories.Insert(index, repository);
			return repository;
		}

		public void RemoveRepository(IManagedLibraryRepository repository, bool deleteFiles)
		{
			repositories.Remove(repository);
			if (deleteFiles && Directory.Exists(repository.RootFolder))
			{
				Directory.Delete(repository.RootFolder, true);
			}
		}

		public IManagedLibrary InstallLibrary(IManagedLibraryRepository repository, string filename, bool overwrite)
		{
			Library library = Library.Read(filename);
			string folder = GetLibraryFolder(repository, library);
			if (Directory.Exists(folder))
			{
				if (!overwrite)
				{
					throw new IOException("The library " + library.DisplayName + " is already installed in " + repository.Name + ".");
				}
				Directory.Delete(folder, true);
			}
			Directory.CreateDirectory(folder);
			File.Copy(filename, Path.Combine(folder, Path.GetFileName(filename)));
			WriteCache(repository);
			return library;
		}

		public IManagedLibrary GetLibrary(IManagedLibraryRepository repository, string displayName)
		{
			return ReadCache(repository).FirstOrDefault(library => string.Equals(library.DisplayName, displayName, StringComparison.OrdinalIgnoreCase));
		}

		public void UninstallLibrary(IManagedLibraryRepository repository, IManagedLibrary library)
		{
			string folder = GetLibraryFolder(repository, library);
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
			WriteCache(repository);
		}

		private static string GetLibraryFolder(IManagedLibraryRepository repository, IManagedLibrary library)
		{
			return Path.Combine(repository.RootFolder, library.Company, library.Title, library.Version.ToString());
		}

		private static List<Library> ScanRepository(IManagedLibraryRepository repository)
		{
			if (!Directory.Exists(repository.RootFolder))
			{
				return new List<Library>();
			}
			return Directory.GetDirectories(repository.RootFolder)
				.SelectMany(Directory.GetDirectories)
				.SelectMany(Directory.GetDirectories)
				.SelectMany(Directory.GetFiles)
				.Select(Library.Read)
				.ToList();
		}

		private static List<Library> ReadCache(IManagedLibraryRepository repository)
		{
			string cacheFilePath = Path.Combine(repository.RootFolder, CacheFileName);
			if (!File.Exists(cacheFilePath))
			{
				return WriteCache(repository);
			}
			return File.ReadAllLines(cacheFilePath).Where(line => line.Length > 0).Select(line =>
			{
				string[] parts = line.Split('\t');
				return new Library(parts[0], new Version(parts[1]), parts[2]);
			}).ToList();
		}

		private static List<Library> WriteCache(IManagedLibraryRepository repository)
		{
			List<Library> libraries = ScanRepository(repository);
			if (Directory.Exists(repository.RootFolder))
			{
				File.WriteAllLines(Path.Combine(repository.RootFolder, CacheFileName), libraries.Select(l => l.Title + "\t" + l.Version + "\t" + l.Company));
			}
			return libraries;
		}

		private sealed class Repository : IManagedLibraryRepository
		{
			public string Name { get; set; }

			public string RootFolder { get; set; }

			public bool Editable
			{
				get { return true; }
			}
		}

		private sealed class Library : IManagedLibrary
		{
			public Library(string title, Version version, string company)
			{
				Title = title;
				Version = version;
				Company = company;
			}

			public string Title { get; private set; }

			public string Company { get; private set; }

			public Version Version { get; private set; }

			public string DisplayName
			{
				get { return string.Format("{0}, {1} ({2})", Title, Version, Company); }
			}

			public static Library Read(string filename)
			{
				Dictionary<string, string> values = File.ReadAllLines(filename)
					.Select(line => line.Split(new[] { '=' }, 2))
					.Where(parts => parts.Length == 2)
					.GroupBy(parts => parts[0].Trim())
					.ToDictionary(group => group.Key, group => group.First()[1].Trim());
				string title, version, company;
				if (!values.TryGetValue("Title", out title) || !values.TryGetValue("Version", out version) || !values.TryGetValue("Company", out company))
				{
					throw new InvalidDataException(filename + " is not a library: Title, Version or Company is missing.");
				}
				return new Library(title, new Version(version), company);
			}
		}
	}
}
