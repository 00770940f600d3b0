using Evberen.Edesign.RuleInterfaces;
using System.Drawing;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.DeviceHandling
{
    /// <summary>
    /// A named group that device requests point to through IDeviceRequest.Group; ID is the value
    /// that Group refers to.
    /// </summary>
    public interface IDeviceRequestGroup
    {
        /// <summary>
        /// The request group id.
        /// </summary>
        int ID { get; }

        /// <summary>
        /// Defines a request group name for using it in GUI elements for displaying reqeust groups.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Defines a request group icon for using it in GUI elements for displaying reqeust groups.
        /// </summary>
        Icon Icon { get; }

    }
}
