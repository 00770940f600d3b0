namespace Evberen.Edesign.ModuleRepository.ModuleDescription.DeviceHandling
{
    /// <summary>
    /// Specification of aleterations of device requests (version 1.5.3.0).
    /// </summary>
    public interface IDeviceRequest2 : IDeviceRequest
    {
        /// <summary>
        /// Default value of parameter value set.
        /// </summary>
        int DefaultParameterValueSet { get; }
    }
}
