/*
 * Names an infrastructure by title and vendor and bounds its version by a minimal and a maximal
 * version.
 */
using System;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.Enviroment.Constraints
{
    public interface IInfrastructureConstraint
    {
        String Title { get; }

        String Vendor { get; }

        Version MinimalVersion { get; }

        Version MaximalVersion { get; }
    }
}
