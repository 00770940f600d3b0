using Evberen.Edesign.RuleInterfaces;
using System;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.DeviceHandling
{
    /// <summary>
    /// Creates a unique module-id for an device-type via internal ID, instance ID and version
    /// </summary>
    /// <remarks>
    /// To create a device module id given a string instead of type, id, version and module id
    /// use Factory.ModuleIdentification.DeviceModuleIdentification(moduleId)
    /// </remarks>
    public interface IDeviceModuleIdentification
    {
        /// <summary>
        /// The device type
        /// </summary>
        int Type { get; }

        /// <summary>
        /// An unique device id
        /// </summary>
        string ID { get; }

        /// <summary>
        /// Device version
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Unique module id of the device
        /// </summary>
        string ModuleId { get; }
    }
}
