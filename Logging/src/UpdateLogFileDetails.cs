/*
 * Loads log4net settings from Log4NetConfig.xml in the folder of the calling assembly, then sets
 * the global "host" property to this machine's name.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Config;

namespace Logging
{
    public class UpdateLogFileDetails
    {
        public static void UpdateLogFileHostName()
        {
            // Any exception from either step is caught and dropped, so the caller gets no sign of
            // failure.
            try
            {
                log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.Combine(Directory.GetParent(Assembly.GetCallingAssembly().Location).FullName, "Log4NetConfig.xml")));
                log4net.GlobalContext.Properties["host"] = System.Environment.MachineName;
            }
            catch (Exception)
            {
            }

        }
    }
}
