using System;
using JaldeMex.Installer.UiData;
using JaldeMex.Installer.Utilities;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Data received event args.
    /// </summary>
    public class DataReceivedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Constructor that takes the initialisation parameters.
        /// </summary>
        /// <param name="eventArgs">Event execution args.</param>
        public DataReceivedEventArgs(T eventArgs)
        {
            // Wraps any payload type so ComponentService can raise it through one DataReceived
            // event.
            EventArgs = eventArgs;
        }

        /// <summary>
        /// Event arguments.
        /// </summary>
        public T EventArgs { get; }
    }
}
