using System.Collections.Generic;

namespace Microsoft.Shell
{
    /// <summary>
    /// Interface to locate the function conainted in the App class
    /// </summary>
    public interface ISingleInstanceApp
    {
        /// <summary>
        /// Receives command-line arguments passed on to the instance that is already running.
        /// </summary>
        bool SignalExternalCommandLineArgs(IList<string> args);
    }
}
