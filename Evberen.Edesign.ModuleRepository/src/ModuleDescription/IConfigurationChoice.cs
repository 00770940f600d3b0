namespace Evberen.Edesign.ModuleRepository.ModuleDescription
{
	/// <summary>
	/// Defines a configuration element that can be part of a <see cref="IModuleDescription"/> definition or used within
	/// the module definition to configure a certain module element
	/// </summary>
	/// <typeparam name="T">Configuration element type</typeparam>
	public interface IConfigurationChoice<out T>
	{
		/// <summary>
		/// Configuration element name
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Check if the choice is the default choice
		/// </summary>
		bool IsDefaultConfiguration { get; }
		
		/// <summary>
		/// configuration element value
		/// </summary>
		T Value { get; }
	}
}
