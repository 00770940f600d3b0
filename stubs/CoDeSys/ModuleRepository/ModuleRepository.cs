// Stand-in for the eDesign module repository plug-in of the automation platform (IModuleRepository2 with its
// locations and artefact handlers): a location is a folder that holds rule assemblies as
// <root>/RuleAssemblies/<Vendor>/<Title>/<Version>/<file> (identified by the file's product name, product
// version and company) and module descriptions as <root>/Modules/<Vendor>/<Title>/<Version>/<file>
// (identified by their ModuleIdentification Title, Version and Vendor). Display names read
// "Title, Version (Vendor)". Only the members the repository service calls do work.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using _3S.CoDeSys.Core.Components;
using Evberen.Edesign.ModuleRepository.ModuleDescription;
using Evberen.Edesign.ModuleRepository.ValviliaInstallation;
using Evberen.Edesign.RuleInterfaces;

[assembly: Guid("0B7C3E39-5E2A-4F0B-9A0B-3C1D5A7E2F44")]

namespace Evberen.Edesign.ModuleRepository.Stub
{
	[TypeGuid("{5A3F0C52-9B1E-4E7D-A1C4-2E6B8D9F0A13}", SystemInstance = true)]
	public sealed class ModuleRepository : IModuleRepository2
	{
		private static readonly Regex DisplayNamePattern = new Regex(@"^(?<title>.*), (?<version>[^ ]+) \((?<vendor>.*)\)$");

		private readonly List<IModuleRepositoryLocation> locations = new List<IModuleRepositoryLocation>();

		public IModuleRepositoryLocation[] Locations
		{
			get { return locations.ToArray(); }
		}

		public IModuleRepositoryLocation CreateTemporaryLocation(string directoryPath)
		{
			IModuleRepositoryLocation location = locations.FirstOrDefault(l => string.Equals(l.RootPath, directoryPath, StringComparison.OrdinalIgnoreCase));
			if (location == null)
			{
				location = new Location(directoryPath);
				locations.Add(location);
			}
			return location;
		}

		public IModuleIdentification CreateModuleIdentification(string title, Version version, string vendor)
		{
			return new ModuleIdentification(title, version, vendor);
		}

		public IModuleIdentification CreateModuleIdentification(string displayName)
		{
			Match match = DisplayNamePattern.Match(displayName ?? string.Empty);
			if (!match.Success)
			{
				throw new FormatException("\"" + displayName + "\" is not a display name of the form \"Title, Version (Vendor)\".");
			}
			return new ModuleIdentification(match.Groups["title"].Value, new Version(match.Groups["version"].Value), match.Groups["vendor"].Value);
		}

		public string GetDisplayNameFromModuleIdentification(IModuleIdentification moduleIdentification)
		{
			return string.Format("{0}, {1} ({2})", moduleIdentification.Title, moduleIdentification.Version, moduleIdentification.Vendor);
		}

		public IModuleIdentification[] GetAllModules()
		{
			throw new NotSupportedException();
		}

		public IModuleDescription GetModule(IModuleIdentification moduleIdentification)
		{
			throw new NotSupportedException();
		}

		public IEnumerable<T> CreateInstances<T>(IModuleIdentification moduleIdentification)
		{
			throw new NotSupportedException();
		}

		public IModuleIdentification[] GetAllInfrastructures()
		{
			throw new NotSupportedException();
		}

		public IInfrastructureDescription GetInfrastructure(IModuleIdentification moduleIdentification)
		{
			throw new NotSupportedException();
		}

		private sealed class Location : IModuleRepositoryLocation
		{
			public Location(string rootPath)
			{
				RootPath = rootPath;
			}

			public string RootPath { get; private set; }

			public IModuleArtefactHandler CreateArtefactHandler(ArtefactType artefactType)
			{
				return artefactType == ArtefactType.RuleAssembly
					? new ArtefactHandler(Path.Combine(RootPath, "RuleAssemblies"), ReadRuleAssemblyIdentification)
					: new ArtefactHandler(Path.Combine(RootPath, "Modules"), ReadModuleDescriptionIdentification);
			}

			private static IModuleIdentification ReadRuleAssemblyIdentification(string filePath)
			{
				FileVersionInfo info = FileVersionInfo.GetVersionInfo(filePath);
				if (string.IsNullOrEmpty(info.ProductName) || string.IsNullOrEmpty(info.ProductVersion))
				{
					throw new ArtefactInstallationFailedException("The rule assembly has no product name or product version.", filePath);
				}
				return new ModuleIdentification(info.ProductName, new Version(info.ProductVersion), info.CompanyName ?? string.Empty);
			}

			private static IModuleIdentification ReadModuleDescriptionIdentification(string filePath)
			{
				XElement identification = XElement.Load(filePath).DescendantsAndSelf().FirstOrDefault(e => e.Name.LocalName == "ModuleIdentification");
				Func<string, string> value = name => identification?.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value.Trim();
				if (value("Title") == null || value("Version") == null || value("Vendor") == null)
				{
					throw new ArtefactInstallationFailedException("The module description has no ModuleIdentification with Title, Version and Vendor.", filePath);
				}
				return new ModuleIdentification(value("Title"), new Version(value("Version")), value("Vendor"));
			}
		}

		private sealed class ArtefactHandler : IModuleArtefactHandler
		{
			private readonly string folder;

			private readonly Func<string, IModuleIdentification> readIdentification;

			public ArtefactHandler(string folder, Func<string, IModuleIdentification> readIdentification)
			{
				this.folder = folder;
				this.readIdentification = readIdentification;
			}

			public IModuleIdentification IntallArtefact(string filePath)
			{
				IModuleIdentification identification = readIdentification(filePath);
				string artefactFolder = GetArtefactFolder(identification);
				if (Directory.Exists(artefactFolder))
				{
					Directory.Delete(artefactFolder, true);
				}
				Directory.CreateDirectory(artefactFolder);
				File.Copy(filePath, Path.Combine(artefactFolder, Path.GetFileName(filePath)));
				return identification;
			}

			public void UnintallArtefact(IModuleIdentification moduleIdentification)
			{
				string artefactFolder = GetArtefactFolder(moduleIdentification);
				Directory.Delete(artefactFolder, true);
				for (string parent = Path.GetDirectoryName(artefactFolder); parent != folder && Directory.GetFileSystemEntries(parent).Length == 0; parent = Path.GetDirectoryName(parent))
				{
					Directory.Delete(parent);
				}
			}

			public bool ContainsArtefact(IModuleIdentification moduleIdentification)
			{
				string artefactFolder = GetArtefactFolder(moduleIdentification);
				return Directory.Exists(artefactFolder) && Directory.GetFiles(artefactFolder).Length > 0;
			}

			private string GetArtefactFolder(IModuleIdentification identification)
			{
				return Path.Combine(folder, identification.Vendor, identification.Title, identification.Version.ToString());
			}
		}

		private sealed class ModuleIdentification : IModuleIdentification
		{
			public ModuleIdentification(string title, Version version, string vendor)
			{
				Title = title;
				Version = version;
				Vendor = vendor;
			}

			public string Title { get; private set; }

			public Version Version { get; private set; }

			public string Vendor { get; private set; }

			public bool Equals(IModuleIdentification other)
			{
				return other != null && Title == other.Title && Version == other.Version && Vendor == other.Vendor;
			}

			public override bool Equals(object obj)
			{
				return Equals(obj as IModuleIdentification);
			}

			public override int GetHashCode()
			{
				return (Title + "|" + Version + "|" + Vendor).GetHashCode();
			}
		}
	}
}
