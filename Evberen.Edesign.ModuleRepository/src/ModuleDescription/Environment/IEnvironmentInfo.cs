namespace Evberen.Edesign.ModuleRepository.ModuleDescription.Environment
{
	using System;
	using System.Collections.ObjectModel;
	using Enviroment.Constraints;

	/// <summary>
	/// Enthält modulbezogene Informationen für die Workbench und Infrastruktur
	/// </summary>
	public interface IEnvironmentInfo
	{
		/// <summary>
		/// Zugriff auf die benötigten Bibliotheken.
		/// </summary>
		ReadOnlyCollection<IRequiredLibrary> RequiredLibraries { get; }

		/// <summary>
		/// Zugriff auf die Tasks
		/// </summary>
		ReadOnlyCollection<ITask> Tasks { get; }

		/// <summary>
		/// Device, infrastructure and plugin conditions the module places on its environment.
		/// </summary>
		IConstraints Constraints { get; }

		/// <summary>
		/// Bestimmungsstring aus der Mordultabelle, dem alle Kompilegenerate zugeordnet werden müssen.
		/// </summary>
		string DiagnosticsToApplicationMarkerArea { get; }
	}
}
