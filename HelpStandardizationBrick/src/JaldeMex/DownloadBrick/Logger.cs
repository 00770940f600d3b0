using System.Diagnostics;

namespace JaldeMex.DownloadBrick
{
    /// <summary>
    /// Log of the download brick, written to the trace listeners of the host program.
    /// </summary>
    public static class Logger
    {
        public static void Info(string message)
        {
            Trace.TraceInformation("DownloadBrick: " + message);
        }

        public static void Warn(string message)
        {
            Trace.TraceWarning("DownloadBrick: " + message);
        }

        public static void Fatal(string message)
        {
            Trace.TraceError("DownloadBrick FATAL: " + message);
        }
    }
}
