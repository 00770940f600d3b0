namespace Evberen.Edesign.ModuleRepository.ValviliaInstallation
{
	/// <summary>
	/// The installable artefacts of a module.
	/// </summary>
	public enum ArtefactType
	{
		/// <summary>
		/// Install a coding rule assembly.
		/// </summary>
		RuleAssembly,

		/// <summary>
		/// Install an edesign module description.
		/// </summary>
		ModuleDescription
	}
}
