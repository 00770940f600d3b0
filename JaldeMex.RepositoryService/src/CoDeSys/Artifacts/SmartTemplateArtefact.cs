using Evberen.Edesign.ModuleRepository;
using JaldeMex.SmartTemplate.Installation;
using JaldeMex.SmartTemplate.Installation.FileRepository;
using System;
using System.IO;
using System.Linq;

namespace JaldeMex.RepositoryService.CoDeSys.Artifacts
{
	/// <summary>
	/// To achieve a similar paradigm like with the other classes within the
	/// RepositoryService, which is basically centered around CoDeSys and its IProjectRepository2,
	/// we provide a SmartTemplate class that publicly exposes the funcionality of the installation library.
	/// </summary>
	sealed class SmartTemplateArtefact
	{
		/// <summary>
		/// ModuleRepository is the ISA88 Module Repository we need for handling device descriptions
		/// </summary>
		private static IModuleRepository2 moduleRepository;

		public static IModuleRepository2 ModuleRepository
		{
			get
			{
				if (moduleRepository == null)
				{
					moduleRepository = _3S.CoDeSys.Core.Components.ComponentManager.Singleton.InstanceFactory.GetSystemInstance<IModuleRepository2>();
				}
				return moduleRepository;
			}
		}

		public string DisplayName { get; set; }
		public string FilePath { get; set; }

		public string TargetRepositoryPath { get; set; }

		public void Install()
		{
			var identification = InstallationFascade.InstallObjects(FilePath, TargetRepositoryPath, null, null).FirstOrDefault()?.Identification;

			if (identification == null)
			{
				throw new Exception(string.Format("Failed to install {0}", FilePath));
			}

			DisplayName = new FileObjectIdentification(FilePath).ToString();
		}

		public void Uninstall()
		{
			var displayIdent = new FileObjectIdentification(DisplayName);

			var uninstallArgs = new UninstallArguments(
				displayIdent.FileType,
				TargetRepositoryPath,
				displayIdent.Vendor,
				displayIdent.Title,
				displayIdent.Version
			);

			InstallationFascade.UninstallObject(uninstallArgs);
		}

		public bool IsInstalled()
		{
			var fileIdent = new FileObjectIdentification(DisplayName);

			var uninstallArgs = new UninstallArguments
			(
				fileIdent.FileType,
				TargetRepositoryPath,
				fileIdent.Vendor,
				fileIdent.Title,
				fileIdent.Version
			);

			string installationPath = FileSystemRepository.GetInstallationDirectory(uninstallArgs);

			return Directory.Exists(installationPath);
		}
	}
}
