using Evberen.Edesign.ModuleRepository;
using Evberen.Edesign.ModuleRepository.ValviliaInstallation;
using Valvilia.Common.RemotingTypes;

namespace JaldeMex.RepositoryService.CoDeSys.Artifacts
{
	/// <summary>
	/// A rule assembly or module description in the eDesign module repository, installed into the
	/// repository location at TargetRepositoryPath and identified by its display name.
	/// </summary>
	sealed class EdesignArtefact
	{
		/// <summary>
		/// ModuleRepository is the ISA88 Module Repository that holds the artefacts.
		/// </summary>
		private static IModuleRepository2 moduleRepository;

		private readonly ArtefactType artefactType;

		public EdesignArtefact(ArtefactType artefactType)
		{
			this.artefactType = artefactType;
		}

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

		/// <summary>
		/// Installs the artefact from FilePath and sets DisplayName from its identification.
		/// </summary>
		public void Install()
		{
			var identification = CreateArtefactHandler().IntallArtefact(FilePath);
			DisplayName = ModuleRepository.GetDisplayNameFromModuleIdentification(identification);
		}

		/// <summary>
		/// Removes the artefact named DisplayName; throws ItemNotFoundException when it is not installed.
		/// </summary>
		public void Uninstall()
		{
			var handler = CreateArtefactHandler();
			var identification = ModuleRepository.CreateModuleIdentification(DisplayName);
			if (!handler.ContainsArtefact(identification))
			{
				throw new ItemNotFoundException();
			}
			handler.UnintallArtefact(identification);
		}

		public bool IsInstalled()
		{
			return CreateArtefactHandler().ContainsArtefact(ModuleRepository.CreateModuleIdentification(DisplayName));
		}

		private IModuleArtefactHandler CreateArtefactHandler()
		{
			return ModuleRepository.CreateTemporaryLocation(TargetRepositoryPath).CreateArtefactHandler(artefactType);
		}
	}
}
