using System.Diagnostics;

namespace HelpStandardizationBrick
{
    /// <summary>
    /// Log of the help brick, written to the trace listeners of the host program.
    /// </summary>
    internal static class HelpBrickLogger
    {
        internal static void Info(string message)
        {
            Trace.TraceInformation("HelpBrick: " + message);
        }

        internal static void Error(string message)
        {
            Trace.TraceError("HelpBrick: " + message);
        }

        internal static void Fatal(string message)
        {
            Trace.TraceError("HelpBrick FATAL: " + message);
        }
    }
}
