using Evberen.Edesign.RuleInterfaces;
using System;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.DeviceHandling
{
    /// <summary>
    /// Define signature for a Iec-Object. The necessary type must be implemented by a library with a derived type of an Iec-Object.
    /// </summary>
    public interface IIecSignature
    {
        /// <summary>
        /// Defines the title of the library where the type is defined.
        /// </summary>
        String LibraryTitle { get; }

        /// <summary>
        /// Defines the vendor of the library where the type is defined.
        /// </summary>
        String LibraryVendor { get; }

        /// <summary>
        /// Defines the type name of the type within the library.
        /// </summary>
        String TypeName { get; }
    }
}
