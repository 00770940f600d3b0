/*
 * Device type, id and version; unlike IDeviceModuleIdentification, Version here is a
 * System.Version.
 */
using System;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.Enviroment.Constraints
{
    public interface IDeviceConstraint
    {
        Int32 Type { get; }

        String Id { get; }

        Version Version { get; }
    }
}
