/*
 * Runs a single-instance background process that performs library, device-description and artefact
 * install or uninstall requests on its main thread until the process named by the ParentProcessPid
 * environment variable exits. Main sets up a named mutex, the parent-exit hook, a CoDeSysFacade
 * and an IPC remoting endpoint for RepositoryService. It then loops on
 * RepositoryActionEvents.WaitAnyRepositoryAction, passing each action to its handler. When the
 * parent exits, Terminate is signalled, the loop ends, and the facade and mutex are released.
 */
using Valvilia.Common.RemotingTypes;
using JaldeMex.RepositoryService.CoDeSys;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting;
using System.Reflection;

namespace JaldeMex.RepositoryService
{
	public class Program : ISingleInstanceApp
	{
		/// <summary>
		/// Set once in Main from the ParentProcessPid environment variable; its Exited event is
		/// what ends the service.
		/// </summary>
		internal static Process ParentProcess;
		public static Program Instance;

		internal static CoDeSysFacade CoDeSysFacade { get; private set; }

		/// <summary>
		/// Always reports true and ignores the arguments, so a second launch's command line has no
		/// effect on this instance.
		/// </summary>
		public bool SignalExternalCommandLineArgs(IList<string> args)
		{
			return true;
		}

		/// <summary>
		/// Runs on a thread-pool thread when the parent exits; signalling Terminate is the only way
		/// the loop in Main ends.
		/// </summary>
		private static void ParentProcess_Exited(object sender, EventArgs e)
		{
			RepositoryActionEvents.Set(RepositoryActions.Terminate);
		}

		/// <summary>
		/// Removes the folder named after the entry assembly's file name without extension, under
		/// both the all-users and the current-user application data paths. For an entry assembly at
		/// C:\x\Repo.exe, each path ends in "Repo". Each deletion has its own empty catch, so a
		/// failure in one does not stop the other, and both are ignored.
		/// </summary>
		private static void DeleteOptFolders()
		{
			try
			{
				var di = new DirectoryInfo(Path.Combine(JaldeMex.Installer.Environment.SpecialFolders.ApplicationDataPathAllUsers.ToString(), Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location)));
				if (di.Exists)
				{
					di.Delete(true);
				}
			}
			catch
			{ }

			try
			{
				var di = new DirectoryInfo(Path.Combine(JaldeMex.Installer.Environment.SpecialFolders.ApplicationDataPathCurrentUser.ToString(), Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location)));
				if (di.Exists)
				{
					di.Delete(true);
				}
			}
			catch
			{ }
		}

		static void Main(string[] args)
		{
			Instance = new Program();

			// A second instance cleans up its single-instance registration and exits with code 1
			// before touching any shared state.
			if (!SingleInstance<Program>.InitializeAsFirstInstance(RepositoryServiceProgramMutex.Name))
			{
				SingleInstance<Program>.Cleanup();
				Environment.Exit(1);
			}

			// Created already owned by this thread, and held until the IPC channel and service
			// type are registered, so its release marks the point where the endpoint is up.
			var repositoryServiceMutex = new Mutex(true, RepositoryServiceMutex.Name);

			// A missing variable, a non-numeric value or a process id that no longer exists all
			// throw here and end in the catch below.
			try
			{
				// Get the parent process
				ParentProcess = Process.GetProcessById(int.Parse(Environment.GetEnvironmentVariable("ParentProcessPid")));
				ParentProcess.Exited += ParentProcess_Exited;
				// Exited fires only once EnableRaisingEvents is true; the handler is attached
				// first so that no exit goes unhandled once raising begins.
				ParentProcess.EnableRaisingEvents = true;
			}
			catch
			{
				// Waits for a key press before exiting with code 1, so a console started by hand
				// shows the message.
				Console.WriteLine(
					"Invalid process startup convention. You are not allowed to uses this program in this way!\n" +
					"Terminated immediatly!"
				);
				Console.Write("Press any key ...");
				Console.ReadKey();
				Environment.Exit(1);
			}

			// Runs both at startup and after the loop, so leftovers from an earlier run are
			// removed before work begins.
			DeleteOptFolders();

			CoDeSysFacade = new CoDeSysFacade();

			var serverProvider = new BinaryServerFormatterSinkProvider();
			// Low limits which types the binary formatter will deserialize for incoming remote
			// calls.
			serverProvider.TypeFilterLevel = TypeFilterLevel.Low;

			var props = new Hashtable();
			props["portName"] = RepositoryServiceChannel.Server;
			IpcChannel channel = new IpcChannel(props, null, serverProvider);
			ChannelServices.RegisterChannel(channel, false);
			// Singleton mode means one RepositoryService object serves every client connected
			// through this channel.
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(RepositoryService), RepositoryServiceChannel.Uri, WellKnownObjectMode.Singleton);

			repositoryServiceMutex.ReleaseMutex();

			// This thread signals Pulse every 100 ms, so the loop below wakes regularly even when
			// no request arrives.
			Thread doEventsThread = new Thread(RepositoryActionEvents.DoEvents);
			doEventsThread.Start();

			// Wait for repository action requests until termination ...
			RepositoryActions repositoryAction;
			// Actions without a case here, such as Pulse and the plug-in actions, fall through the
			// switch and the loop simply waits again.
			while ((repositoryAction = RepositoryActionEvents.WaitAnyRepositoryAction()) != RepositoryActions.Terminate)
			{
				switch (repositoryAction)
				{
					case RepositoryActions.InstallLibrary:
						RepositoryActionEvents.InstallLibrary();
						break;

					case RepositoryActions.UnInstallLibrary:
						RepositoryActionEvents.UninstallLibrary();
						break;

					case RepositoryActions.InstallDeviceDescription:
						RepositoryActionEvents.InstallDeviceDescription();
						break;

					case RepositoryActions.UnInstallDeviceDescription:
						RepositoryActionEvents.UninstallDeviceDescription();
						break;

					case RepositoryActions.InstallEdesignRuleAssembly:
					case RepositoryActions.UninstallEdesignRuleAssembly:
					case RepositoryActions.InstallEdesignModuleDescription:
					case RepositoryActions.UninstallEdesignModuleDescription:
						RepositoryActionEvents.HandleEdesignArtefact(repositoryAction);
						break;

					case RepositoryActions.InstallSmartTemplatePlugin:
					case RepositoryActions.InstallSmartTemplateCommon:
					case RepositoryActions.InstallSmartTemplateModule:
					case RepositoryActions.UninstallSmartTemplatePlugin:
					case RepositoryActions.UninstallSmartTemplateCommon:
					case RepositoryActions.UninstallSmartTemplateModule:
						RepositoryActionEvents.HandleSmartTemplateArtefact(repositoryAction);
						break;
				}
			}

			// The DoEvents loop never returns by itself, so the thread is aborted once Terminate
			// has been received.
			doEventsThread.Abort();

			repositoryServiceMutex.Close();
			repositoryServiceMutex.Dispose();

			CoDeSysFacade.Dispose();
			DeleteOptFolders();
		}
	}
}
