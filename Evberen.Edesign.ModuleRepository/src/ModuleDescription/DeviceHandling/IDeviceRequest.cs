using Evberen.Edesign.RuleInterfaces;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.DeviceHandling
{
    /// <summary>
    /// Describes a request for placing a device to the engineering target tree.
    /// </summary>
    public interface IDeviceRequest
    {
        /// <summary>
        /// The request Id.
        /// </summary>
        int ID { get; }

        /// <summary>
        /// The request group the request belongs to.
        /// </summary>
        int Group { get; }

        /// <summary>
        /// Determines whether this request works in the mechatronic network view.
        /// </summary>
        bool Mechatronics { get; }

        /// <summary>
        /// Defines a request name for using it in GUI elements for displaying reqeusts.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Defines a request icon for using it in GUI elements for displaying reqeusts.
        /// </summary>
        Icon Icon { get; }

        /// <summary>
        /// Determines whether the device fulfilling this request will be used to control the machine.
        /// </summary>
        bool Controlling { get; }

        /// <summary>
        /// Determines whether a device fulfilling this request is mandatory.
        /// </summary>
        bool Mandatory { get; }

        /// <summary>
        /// Determines whether the device iofulfilling this request will always be created and automatically be assigned to the target tree.
        /// </summary>
        bool AlwaysCreateDevice { get; }

        /// <summary>
        /// Defines the default name of the device which is created when no existing device can be used instead.
        /// </summary>
        string CreateDeviceDefaultName { get; }
        
        /// <summary>
        /// Defines the type of the device which is created when no existing device can be used instead.
        /// </summary>
        IDeviceModuleIdentification DefaultType { get; }

        /// <summary>
        /// Contains all required interfaces a device must be derived from.
        /// </summary>
        ReadOnlyCollection<IIecSignature> RequiredInterfaces { get; }

        /// <summary>
        /// Defines a modul help id.
        /// </summary>
        int OnlineHelpId { get; }
    }
}
