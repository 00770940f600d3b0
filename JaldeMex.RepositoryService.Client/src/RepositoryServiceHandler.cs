/*
 * Starts, watches and connects to a separate repository service process, and exposes its remoting
 * proxy to the rest of the client. StartUp looks for the service's named mutex; if it is missing,
 * it launches the executable and retries until the mutex opens. It then builds the IPC channel and
 * proxy in RaiseRepositoryServicePresentEvent and signals waiters. When the launched process
 * exits, the lost event is raised, connection state is torn down, and StartUp runs again if a
 * subscriber asked for a restart. All state is static, so one connection is shared by the whole
 * process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;

using Valvilia.Common.RemotingTypes;

namespace JaldeMex.RepositoryService.Client
{
    #region Delegates
    [Serializable]
    public sealed class RepositoryServiceTimeOutException : Exception
    {
        public RepositoryServiceTimeOutException()
        {
        }
    }

    public class RepositoryServicePresentEventArgs : EventArgs
    {
        public RepositoryServicePresentEventArgs()
            : base() { }
    }
    public class RepositoryServiceLostEventArgs : EventArgs
    {
        public RepositoryServiceLostEventArgs(bool restart)
            : base() { Restart = restart; }

        /// <summary>
        /// Starts false; a RepositoryServiceLostEvent subscriber sets it to true to have the
        /// service started again with the last path, product and version.
        /// </summary>
        public bool Restart { get; set; }
    }
    #endregion


    /// <summary>
    /// Class to communicate with the RepositoryService_parameter. 
    /// </summary>
    public static class RepositoryServiceHandler
    {
        /// <summary>
        /// A proxy is built only while this is null, and ResetRepositoryHandlerItems sets it back
        /// to null.
        /// </summary>
        internal static IRepositoryService ServiceClient = null;
        static IpcChannel IpcChannel = null;


        public static event EventHandler<RepositoryServicePresentEventArgs> RepositoryServicePresentEvent;
        public static event EventHandler<RepositoryServiceLostEventArgs> RepositoryServiceLostEvent;

        #region private attributes
        /// <summary>
        /// Set once StartUp has opened the service mutex; while null, StartUp keeps looping, and
        /// when set, a product or version change makes StartUp call ShutDown.
        /// </summary>
        private static Mutex RepositoryServiceProgramMutex { get; set; }
        /// <summary>
        /// Opened in the launch loop after the process starts; while it is null, that loop keeps
        /// retrying.
        /// </summary>
        private static Mutex RepositoryServiceRepositoryServiceMutex { get; set; }
        private static Process RepositoryServiceProcess { get; set; }
        /// <summary>
        /// Also bounds StartUp's retries: dividing it by 1000 gives a retry count, and each retry
        /// sleeps 100 ms, so the default allows about 300 retries, roughly 30 seconds of sleeping.
        /// </summary>
        private static int m_WaitForRepositoryServiceIsPresentTimeout = 300000; // 300.000 ms = 5 min default
        /// <summary>
        /// One shared delegate instance, so the -= in ShutDown removes exactly what StartUp added
        /// with +=.
        /// </summary>
        private static readonly EventHandler repoProcessExitEventHandler = new EventHandler(RepositoryServiceProcess_Exited);
        /// <summary>
        /// Manual reset: once RaiseRepositoryServicePresentEvent sets it, it stays set and releases
        /// every waiter until ResetRepositoryHandlerItems resets it.
        /// </summary>
        private static ManualResetEvent WaitForCodeSysIsPresent { get; set; } = new ManualResetEvent(false);

        private static readonly string CodeSysPath_First = "CoDeSys";
        private static readonly string CodeSysPath_V3_5SP6Patch4 = "CoDeSysV3.5SP6Patch4";
        private static readonly string CodeSysPath_V3_5SP7Patch2 = "CoDeSysV3.5SP7Patch2";
        private static readonly string CodeSysPath_V3_5SP10 = "CoDeSysV3.5SP10";
        private static readonly string SoMachineMotionSoftware = "SoMachine Motion Software";
        private static readonly string SoMachineSoftware = "EcoStruxure Machine Expert";
        private static readonly string SoMachineSoftwareTools = "EcoStruxure Machine Expert Tools";
        private static readonly string SoMachineMotionTools = "SoMachine Motion Tools";
        private static string Product = null;
        private static Version Version = null;
        private static string RepositoryServicePath = "";

        #endregion
        /// <summary>
        /// Gets a value indicating whether [repository service is present].
        /// </summary>
        public static bool RepositoryServiceIsPresent { get; private set; }

        #region properties
        /// <summary>
        /// gets or sets the timeout in milliseconds to wait for getting a valid BabelService_parameter. default value is 300000 ms = 5 min
        /// </summary>
        public static int WaitForRepositoryServiceIsPresentTimeout
        {
            get { return m_WaitForRepositoryServiceIsPresentTimeout; }
            set { m_WaitForRepositoryServiceIsPresentTimeout = value; }
        }

        /// <summary>
        /// Indicates that the thread can wait for RepositoryServiceIsPresent to return true so that we are
        /// sure we can communicate with the Repository Service.
        /// </summary>
        /// <param name="Timeout">-1 means waiting indefinitely in milliseconds</param>
        public static bool WaitForRepositoryServiceIsPresent(int Timeout)
        {
            // The result of WaitAll is not used; whether it ends by signal or timeout, the present
            // flag is what gets returned.
            var handlers = new ManualResetEvent[] { WaitForCodeSysIsPresent };
            WaitHandle.WaitAll(handlers, Timeout);
            return RepositoryServiceIsPresent;
        }
        #endregion

        // --------------------------------------------------------------------------------
        #region Internal Methods
        // --------------------------------------------------------------------------------

        internal static void RaiseRepositoryServicePresentEvent()
        {
            // Only the first call after a reset builds the channel and proxy; later calls only set
            // the flag and raise the event again.
            if (ServiceClient == null)
            {
                IpcChannel = new IpcChannel(RepositoryServiceChannel.Client);
                ChannelServices.RegisterChannel(IpcChannel, false);

                // Activator.GetObject returns a proxy for the server URI without contacting the
                // service, so connection errors surface only on the first real call.
                ServiceClient = (IRepositoryService)Activator.GetObject(
                   typeof(IRepositoryService),
                   string.Format("ipc://{0}/{1}", RepositoryServiceChannel.Server, RepositoryServiceChannel.Uri));

                // Remoting keeps this registration past a reset, and a second one throws, so a
                // service started again in this process registers it only the first time.
                if (Array.TrueForAll(RemotingConfiguration.GetRegisteredWellKnownServiceTypes(), entry => entry.ObjectUri != "ServerMessageEvents"))
                {
                    RemotingConfiguration.RegisterWellKnownServiceType(
                       typeof(RepositoryServiceMessageSink),
                       "ServerMessageEvents", WellKnownObjectMode.Singleton);
                }

                RepositoryServiceMessageSink sink = new RepositoryServiceMessageSink();

                // Exceptions from subscribing the sink to Error_Message are swallowed, so the
                // service is still reported present.
                try
                {
                    ServiceClient.Error_Message += new Error_Message(sink.Fire_Error_Message);
                }
                catch { }
            }

            RepositoryServiceIsPresent = true;
            // Trigger that we are connected to the remoting client (can be called more than once)
            WaitForCodeSysIsPresent.Set();

            if (RepositoryServicePresentEvent != null)
            {
                // The sender is RepositoryServiceProcess, which may be null if this class has
                // launched no process.
                RepositoryServicePresentEvent(RepositoryServiceProcess, new RepositoryServicePresentEventArgs());
            }
        }
        internal static void ResetRepositoryHandlerItems()
        {
            RepositoryServiceIsPresent = false;
            // Reset remoting client wait handler
            WaitForCodeSysIsPresent.Reset();

            if (RepositoryServiceRepositoryServiceMutex != null)
            {
                RepositoryServiceRepositoryServiceMutex.Close();
                RepositoryServiceRepositoryServiceMutex.Dispose();
                RepositoryServiceRepositoryServiceMutex = null;
            }


            if (RepositoryServiceProgramMutex != null)
            {
                RepositoryServiceProgramMutex.Close();
                RepositoryServiceProgramMutex.Dispose();
                RepositoryServiceProgramMutex = null;
            }

            // Unregistering frees the channel so the next RaiseRepositoryServicePresentEvent can
            // register a new one, and nulling ServiceClient forces that rebuild; if unregistering
            // throws, the exception is ignored and both fields keep their values.
            try
            {
                if (IpcChannel != null)
                {
                    ChannelServices.UnregisterChannel(IpcChannel);
                }
                IpcChannel = null;
                ServiceClient = null;
            }
            catch (Exception) { }
        }

        internal static bool RaiseRepositoryServiceLostEvent()
        {
            // State is reset before subscribers run, so a handler sees the service as absent.
            ResetRepositoryHandlerItems();

            if (RepositoryServiceLostEvent != null)
            {
                // All subscribers share one args object, so any of them setting Restart to true
                // makes this method return true.
                RepositoryServiceLostEventArgs lostEventArgs = new RepositoryServiceLostEventArgs(false);
                RepositoryServiceLostEvent(RepositoryServiceProcess, lostEventArgs);
                return lostEventArgs.Restart;
            }

            return false;
        }

        #endregion
        // --------------------------------------------------------------------------------
        #region Static Methods
        // --------------------------------------------------------------------------------
        private static void RepositoryServiceProcess_Exited(object sender, EventArgs e)
        {
            // Runs when the launched process exits, and restarts only when a lost-event subscriber
            // asked for it.
            if (RaiseRepositoryServiceLostEvent())
            {
                StartUp(RepositoryServicePath, Product, Version);
            }
        }

        public static void ShutDown()
        {
            // When no launched process is still running, ShutDown changes nothing.
            if (RepositoryServiceProcess != null && !RepositoryServiceProcess.HasExited)
            {
                // Events are switched off and the handler removed before Kill, so killing the
                // process raises no lost event and triggers no restart.
                RepositoryServiceProcess.EnableRaisingEvents = false;
                RepositoryServiceProcess.Exited -= repoProcessExitEventHandler;
                RepositoryServiceProcess.Kill();
                RepositoryServiceProcess.WaitForExit();
                RepositoryServiceProcess.Dispose();
                RepositoryServiceProcess = null;
                ResetRepositoryHandlerItems();
            }
        }

        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// Named mutexes don't cross processes on Mono, so there the service counts as up once the
        /// process started here has created its IPC endpoint (a socket file in the temp folder).
        /// </summary>
        private static Mutex OpenRepositoryServiceMutex()
        {
            string endpointPath = Path.Combine(Path.GetTempPath(), RepositoryServiceChannel.Server);
            // The endpoint file must be no older than the launched process's start time, so a file
            // left by an earlier process does not count as the service being up.
            if (IsMono && RepositoryServiceProcess != null && !RepositoryServiceProcess.HasExited
                && File.Exists(endpointPath) && File.GetLastWriteTime(endpointPath) >= RepositoryServiceProcess.StartTime)
            {
                return new Mutex(false);
            }
            // Throws WaitHandleCannotBeOpenedException when the service has not created its mutex,
            // and that is what makes StartUp launch the executable.
            return Mutex.OpenExisting(RepositoryServiceMutex.Name);
        }

        private static string MapSoMVersionToCodeSysPath()
        {
            // Returns the same directory name for every product and version.
            return CodeSysPath_V3_5SP10;
        }

        public static void StartUp(string path, string product = null, Version version = null)
        {
            // A change of product or version shuts down a service already held before the new
            // values are stored; on a first call the mutex is null, so nothing is shut down.
            if(Product != product || Version != version)
            {
                if (RepositoryServiceProgramMutex != null)
                {
                    ShutDown();
                }

                Product = product;
                Version = version;
            }
            RepositoryServicePath = path;

            Process.GetCurrentProcess().EnableRaisingEvents = true;

            // On a fresh start the loop usually runs twice: the first open fails and the process
            // is launched, then after the inner loop succeeds the open is retried and finds the
            // mutex.
            while (RepositoryServiceProgramMutex == null)
            {
                try
                {
                    RepositoryServiceProgramMutex = OpenRepositoryServiceMutex();
                }
                catch (WaitHandleCannotBeOpenedException)
                {
                    RepositoryServiceProcess = new Process();
                    string codesysPath = MapSoMVersionToCodeSysPath();

                    // With a path of D:\Tools, the executable is
                    // D:\Tools\RepositoryService\<version
                    // directory>\Common\JaldeMex.RepositoryService.exe.
                    string repositoryServiceExePath = Path.Combine(RepositoryServicePath, "RepositoryService", codesysPath, "Common", "JaldeMex.RepositoryService.exe");
                    RepositoryServiceProcess.StartInfo = IsMono ? new ProcessStartInfo("mono", "\"" + repositoryServiceExePath + "\"") : new ProcessStartInfo(repositoryServiceExePath);
                    RepositoryServiceProcess.StartInfo.UseShellExecute = false;
                    RepositoryServiceProcess.StartInfo.CreateNoWindow = true;
                    // The child runs without the shell and inherits this process's environment, so
                    // variables set here before Start reach the service.
                    System.Environment.SetEnvironmentVariable("ParentProcessPid", Process.GetCurrentProcess().Id.ToString());
                    //clean-up previous value in case if previous value not cleaned up.
                    System.Environment.SetEnvironmentVariable("RepositoryServiceStartupExceptionProxy", "");

                    RepositoryServiceProcess.EnableRaisingEvents = true;
                    RepositoryServiceProcess.Exited += repoProcessExitEventHandler;


                    RepositoryServiceProcess.Start();
                    int count = 0;
                    while (RepositoryServiceRepositoryServiceMutex == null)
                    {
                        try
                        {
                            RepositoryServiceRepositoryServiceMutex = OpenRepositoryServiceMutex();
                            // Holding the service's mutex covers building the channel and raising
                            // the present event; the finally releases it even if that step throws.
                            RepositoryServiceRepositoryServiceMutex.WaitOne();
                            try
                            {
                                RaiseRepositoryServicePresentEvent();
                            }
                            finally
                            {
                                RepositoryServiceRepositoryServiceMutex.ReleaseMutex();
                            }
                        }
                        catch(Exception)
                        {
                            // With the default 300000 ms the limit is 300: failures at count 0
                            // through 300 each sleep 100 ms, and the failure at count 301 is
                            // rethrown.
                            if (count > (m_WaitForRepositoryServiceIsPresentTimeout / 1000))
                                throw;

                            System.Threading.Thread.Sleep(100);
                        }
                        ++count;
                    } // RepositoryServiceRepositoryServiceMutex 
                } // catch (WaitHandleCannotBeOpenedException)
            } // while (RepositoryServiceProgramMutex == null)
        }
        #endregion
    }
}
