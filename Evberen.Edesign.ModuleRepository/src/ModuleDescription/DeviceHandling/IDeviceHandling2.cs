namespace Evberen.Edesign.ModuleRepository.ModuleDescription.DeviceHandling
{
	using System.Collections.Generic;

	/// <summary>
	/// Specification of alterations of requests and device module identifications of the abstraction of a device (version 1.5.3.2).
	/// </summary>
	public interface IDeviceHandling2 : IDeviceHandling
    {
		/// <summary>
		/// Contains all available device configurations, i.e. which device will be added to the
		/// mechatronics network page and which module the controller device will use.
		/// </summary>
        IList<IConfigurationChoice<IDeviceHandling>> DeviceConfigurations { get; }

		/// <summary>
		/// Available parameter value sets that can be connected to a device request in order
		/// to set device internal parameter values specified by the module.
		/// </summary>
		IList<IParameterValueSet> ParameterValueSets { get; }
    }
}
