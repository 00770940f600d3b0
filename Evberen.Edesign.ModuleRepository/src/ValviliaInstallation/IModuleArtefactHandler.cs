namespace Evberen.Edesign.ModuleRepository.ValviliaInstallation
{
	using ModuleDescription;
	using RuleInterfaces;

	/// <summary>
	/// Handles the installation of artefact files.
	/// </summary>
	public interface IModuleArtefactHandler
	{
		/// <summary>
		/// Installs a module artefact from in a module location.
		/// </summary>
		/// <param name="filePath">Absolute path to the file with module artefact informations.</param>
		/// <returns>The identification of the installed module.</returns>
		IModuleIdentification IntallArtefact(string filePath);

		/// <summary>
		/// Removes an artefact from a module location.
		/// </summary>
		/// <param name="moduleIdentification">Id of the module.</param>
		void UnintallArtefact(IModuleIdentification moduleIdentification);

		/// <summary>
		/// Checks whether a plc module artefact is installed in the module location.
		/// </summary>
		/// <param name="moduleIdentification">Id of the plc module location.</param>
		/// <returns>True if the plc module is installed in the location.</returns>
		bool ContainsArtefact(IModuleIdentification moduleIdentification);
	}
}
