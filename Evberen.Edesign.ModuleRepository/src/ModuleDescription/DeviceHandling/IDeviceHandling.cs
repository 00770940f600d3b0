using Evberen.Edesign.RuleInterfaces;
using System.Collections.ObjectModel;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.DeviceHandling
{
	/// <summary>
	/// The abstraction of a device.
	/// </summary>
	public interface IDeviceHandling
	{
		/// <summary>
		/// Contains all existing request groups.
		/// </summary>
		ReadOnlyCollection<IDeviceRequestGroup> DeviceRequestGroups { get; }
			
		/// <summary>
		/// Contains all existing requests.
		/// </summary>
		ReadOnlyCollection<IDeviceRequest> DeviceRequests { get; }
	}
}
