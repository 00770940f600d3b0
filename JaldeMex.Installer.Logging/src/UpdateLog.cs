using log4net;
using log4net.Appender;
using JaldeMex.Installer.Environment;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace JaldeMex.Installer.Logging
{

    /// <summary>
    /// UpdateLog Class which updates logging info.
    /// </summary>
    public class UpdateLog
    {
        /// <summary>
        /// ILog instance
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger("MEI");

        /// <summary>
        /// ILog instance for MSI log file
        /// </summary>
        private static readonly ILog LogMsi = LogManager.GetLogger("MEI_MSI");

        /// <summary>
        /// Log File path
        /// </summary>
        private const string LogFileName = "MachineExpertInstaller.log";

        /// <summary>
        /// MSI Log File path
        /// </summary>
        private const string MsiLogFileName = "MachineExpertInstaller_Msi.log";

        /// <summary>
        /// To get MachineExpert Log File path
        /// </summary>
        /// <returns>returns the file path</returns>
        public static string GetMachineExpertLogFilePath()
        {
            return Path.Combine(SpecialFolders.TempPathAllUsers.FullName, LogFileName);
        }
        
        /// <summary>
        /// Gets the MSI installer directory path
        /// </summary>
        /// <returns>Msi log directory path</returns>
        public static string GetMsiInstallerDirectoryPath()
        {
            return Path.Combine(SpecialFolders.TempPathAllUsers.FullName, "ESMEI");
        }

        /// <summary>
        /// To log error
        /// </summary>
        /// <param name="message">failure message</param>
        public static void Error(string message)
        {
            // Logging runs on a pool task, so the caller does not wait for the write, and message
            // order across calls is not guaranteed.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                Log.Error(message);
            });
        }

        /// <summary>
        /// To log info
        /// </summary>
        /// <param name="message">Info message</param>
        public static void Info(string message)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                Trace.WriteLine(message);
                Log.Info(message);
            });
        }
        /// <summary>
        /// Logs the messages thrown by the custom action dll
        /// </summary>
        /// <param name="message">Custom message</param>
        /// <param name="fileName">Setup version selected</param>
        public static void WriteMsiLog(string message, string fileName)
        {
            // Tasks run in no guaranteed order, so the file change and the write are kept in the
            // same task.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // Change the file name before starting the log
                ChangeLogFileName("RollingLogFileAppender2", Path.Combine(GetMsiInstallerDirectoryPath(), $@"{fileName}_Msi.log"));
                LogMsi.Info(message);
            });
        }

        /// <summary>
        /// Sets the process (product / package being executed) that the log messages logged after this point name
        /// </summary>
        /// <param name="process">Process name</param>
        public static void SetProcess(string process)
        {
            log4net.GlobalContext.Properties["process"] = process;
        }

        private static bool ChangeLogFileName(string appenderName, string newFilename)
        {
            foreach (var appender in log4net.LogManager.GetRepository().GetAppenders())
            {
                // Both the name and the FileAppender type must match; with no match the file stays
                // unchanged and the method returns false.
                if (appender.Name.Equals(appenderName) && appender is log4net.Appender.FileAppender)
                {
                    (appender as log4net.Appender.FileAppender).File = newFilename;
                    (appender as log4net.Appender.FileAppender).ActivateOptions();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates a log file
        /// </summary>
        public static void CreateLogFile()
        {
            string logFilePath = GetMachineExpertLogFilePath();

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(logFilePath));
                if (!File.Exists(logFilePath))
                {
                    // The using block disposes the handle right away, so log4net can open the file
                    // afterwards.
                    using (File.Create(logFilePath)) 
                    {
                    }
                }

                // Runs whether or not the file already existed, so configuration is loaded on
                // every call.
                UpdateLogFileDetails.UpdateLogFileHostName();
            }
            catch (Exception)
            {
            }
        }

    }

    /// <summary>
    /// UpdateLogFileDetails class to update log file detail
    /// </summary>
    public class UpdateLogFileDetails
    {
        /// <summary>
        /// To update Log file hostname
        /// </summary>
        public static void UpdateLogFileHostName()
        {
            try
            {
                // Reading from the calling assembly's directory
                string assemblyDirectory = Directory.GetParent(Assembly.GetCallingAssembly().Location).FullName;
                // Configure loads appenders and loggers from Log4NetConfig.xml beside the calling
                // assembly, so the appender lookup and both static loggers only write once this
                // has run. Its file names are laid under the folder set here.
                log4net.GlobalContext.Properties["LogFolder"] = Path.GetDirectoryName(UpdateLog.GetMachineExpertLogFilePath());
                log4net.Config.XmlConfigurator.Configure(new FileInfo(Path.Combine(assemblyDirectory, "Log4NetConfig.xml")));
                // The host property is set after configuration, so it is present only for messages
                // logged after this point.
                log4net.GlobalContext.Properties["host"] = System.Environment.MachineName;
            }
            catch (Exception)
            {
            }
        }

    }
}
