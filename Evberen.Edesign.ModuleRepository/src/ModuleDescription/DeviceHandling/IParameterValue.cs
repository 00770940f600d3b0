using Evberen.Edesign.RuleInterfaces;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.DeviceHandling
{
    /// <summary>
    /// Helper class that describes parameter connector, filter and value regarding an
    /// IParameterValueSet (version 1.5.3.0).
    /// </summary>
    public interface IParameterValue
    {
        /// <summary>
        /// The IConnector object that identifies a specific device parameter to write.
        /// </summary>
        int ConnectorId { get; }

        /// <summary>
        /// The parameter filter value to identify a dedicated parameter with complex data types.
        /// </summary>
        long ParameterId { get; }

        /// <summary>
        /// The value to be written, formatted as string.
        /// </summary>
        string Value { get; }
    }
}
