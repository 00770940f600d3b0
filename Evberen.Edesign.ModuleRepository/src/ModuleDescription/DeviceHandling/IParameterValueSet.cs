using Evberen.Edesign.RuleInterfaces;
using System.Collections.Generic;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.DeviceHandling
{
    /// <summary>
    /// Identifies a specific set of parameter values regarding IConnectors and their values to be written
    /// (version 1.5.3.0)
    /// </summary>
    public interface IParameterValueSet
    {
        /// <summary>
        /// The unique ID for identifying the individual request parameter value set during further processing.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// The parameter values that are described by the current request parameter value set.
        /// </summary>
        IList<IParameterValue> ParameterValues { get; }
    }
}
