using System;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.Environment
{
    /// <summary>
    /// Zeigt einen Task an.
    /// </summary>
    public interface ITask
    {
        /// <summary>
        /// Name
        /// </summary>
        String Name { get; }

        /// <summary>
        /// Verknüpftes PLCOpen-Programm (PRG-Instanz).
        /// </summary>
        String Pou { get; }

        /// <summary>
        /// in der Form "T#2s" oder "10ms 320us" oder ""
        /// </summary>
        String Interval { get; }

        /// <summary>
        /// Wertebereich 0..31
        /// </summary>
        Int32 Priority { get; }

        /// <summary>
        /// Cyclic, Freewheeling, External
        /// </summary>
        String KindOf { get; }

        /// <summary>
        /// Tells whether the watchdog settings were given at all, separately from whether the
        /// watchdog is on.
        /// </summary>
        Boolean WatchDogIsConfigured { get; }

        /// <summary>
        /// Watchdog state; the interval and sensitivity below belong to this watchdog.
        /// </summary>
        Boolean HasWatchDogEnabled { get; }

        /// <summary>
        /// in der Form "T#2s" oder "10ms 320us" oder ""
        /// </summary>
        String WatchDogInterval { get; }

        /// <summary>
        /// Wertebereich 1..10
        /// </summary>
        Int32 WatchDogSensitivity { get; }
    }
}
