namespace Evberen.Edesign.ModuleRepository
{
	using ModuleDescription;
	using ValviliaInstallation;

	/// <summary>
	/// A module location is a subdirectory of a module repository where modules are stored.
	/// </summary>
	public interface IModuleRepositoryLocation
	{
		/// <summary>
		/// Absolute path of the module location root directory.
		/// </summary>
		string RootPath { get; }

		/// <summary>
		/// Creates a module artefact handler.
		/// </summary>
		/// <param name="artefactType">The type of artefact.</param>
		/// <returns>A module artefact handler.</returns>
		IModuleArtefactHandler CreateArtefactHandler(ArtefactType artefactType);
	}
}
