/*
 * Collects timestamped lines in one shared builder and sends the whole batch to UpdateLog.Info at
 * once. StartLog must run before AddLogline or FinishLog, because the builder starts out null.
 */
using System;
using System.Linq;
using System.Text;

namespace Logging
{
    public class Log
    {
        private static StringBuilder _log;

        public static void StartLog()
        {
            _log = new StringBuilder();
        }

        public static void FinishLog()
        {
            UpdateLog.Info(_log.ToString());
        }

        public static void AddLogline(string logLine)
        {
            // Each entry is the timestamp, the text and a newline, separated by spaces.
            _log.Append(string.Format("{0} {1} {2}", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss "), logLine, Environment.NewLine));
        }
    }
}
