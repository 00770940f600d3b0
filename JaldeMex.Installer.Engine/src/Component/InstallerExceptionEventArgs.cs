using System;
using System.Collections.Generic;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Installer exception event arguments.
    /// </summary>
    public class InstallerExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor that takes the initialisation parameters.
        /// </summary>
        /// <param name="exceptions">Exceptions that have been raised by system.</param>
        public InstallerExceptionEventArgs(IEnumerable<Exception> exceptions)
        {
            // The sequence is stored as given; it is enumerated when handlers read it, not here.
            Exceptions = exceptions;
        }

        /// <summary>
        /// Exceptions that have been raised.
        /// </summary>
        public IEnumerable<Exception> Exceptions { get; }
    }
}
