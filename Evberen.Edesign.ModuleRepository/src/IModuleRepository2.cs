using Evberen.Edesign.RuleInterfaces;
using System;

namespace Evberen.Edesign.ModuleRepository
{
    /// <summary>
    /// IModuleRepository Version 1.6
    /// </summary>
    public interface IModuleRepository2 : IModuleRepository
	{
		/// <summary>
		/// Additional paths to locations of a module repository.
		/// </summary>
		IModuleRepositoryLocation[] Locations { get; }

		/// <summary>
		/// Creates a temporary module location of a directory.
		/// </summary>
		/// <param name="directoryPath">The absolute path to the temporary module location.</param>
		/// <returns>A temporary module location.</returns>
		IModuleRepositoryLocation CreateTemporaryLocation(string directoryPath);

        /// <summary>
        /// Creates a module identifaction.
        /// </summary>
        /// <param name="displayName">Display name</param>
        /// <returns>The module identification.</returns>
        IModuleIdentification CreateModuleIdentification(string displayName);

        /// <summary>
		/// Converts a module identifaction to a display name.
		/// </summary>
		/// <param name="moduleIdentification">The module identification.</param>
		/// <returns>The display name.</returns>
		string GetDisplayNameFromModuleIdentification(IModuleIdentification moduleIdentification);
	}
}
