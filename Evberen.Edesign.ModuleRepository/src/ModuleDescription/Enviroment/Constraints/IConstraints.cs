/*
 * Bundles what IEnvironmentInfo.Constraints exposes: a read-only list of device constraints, one
 * infrastructure constraint and the plugin constraints.
 */
using Evberen.Edesign.RuleInterfaces;
using System.Collections.ObjectModel;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.Enviroment.Constraints
{
    public interface IConstraints
    {
        ReadOnlyCollection<IDeviceConstraint> DeviceConstraints { get; }

        IInfrastructureConstraint InfrastructureConstraint { get; }

        IPluginConstraints PluginConstraints { get; }
    }
}
