/*
 * Sends messages to the log4net logger named "MEI" on background tasks, so callers return without
 * waiting for the write.
 */
using System.Threading.Tasks;
using System.Diagnostics;
using log4net;

namespace Logging
{
    public class UpdateLog
    {
        private static readonly ILog Log = log4net.LogManager.GetLogger("MEI");

        public static void Error(string message)
        {
            Task.Factory.StartNew(() =>
            {
                Log.Error(message);
            });
        }

        public static void Info(string message)
        {
            Task.Factory.StartNew(() =>
            {
                // Info messages also go to trace listeners before reaching log4net.
                Trace.WriteLine(message);
                Log.Info(message);
            });
        }
    }

}
