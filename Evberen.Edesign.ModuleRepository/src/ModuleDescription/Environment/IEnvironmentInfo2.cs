namespace Evberen.Edesign.ModuleRepository.ModuleDescription.Environment
{
	using System.Collections.Generic;

	/// <summary>
	/// Specification of alterations of IEnvironmentInfo interface (version 1.5.3.1).
	/// </summary>
	public interface IEnvironmentInfo2 : IEnvironmentInfo
	{
		/// <summary>
		/// Returns feature settings that are declared by the modul itself.
		/// </summary>
		IFeatureSettings FeatureSettings { get; }

		/// <summary>
		/// List of available task configurations.
		/// </summary>
		IList<IConfigurationChoice<IList<ITask>>> TaskConfigurations { get; }
	}
}
