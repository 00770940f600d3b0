/*
 * Coordinates repository requests between threads with one auto-reset event per RepositoryActions
 * value. Set signals an action, and the main thread's WaitAnyRepositoryAction returns it. A
 * handler then runs on that thread, reading the parameters staged by PrepareInstall or
 * PrepareUninstall. Each handler stores LastRepositoryActionResult and sets the separate finished
 * event, which WaitRepositoryActionFinished blocks on. For one request, the shown methods fit
 * together in this order: prepare parameters, Set the action, wait for finished, then read the
 * result.
 */
using Evberen.Edesign.ModuleRepository;
using ValviliaInstallation = Evberen.Edesign.ModuleRepository.ValviliaInstallation;
using Valvilia.Common.RemotingTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Path = System.IO.Path;

namespace JaldeMex.RepositoryService
{
	static class RepositoryActionEvents
	{
		/// <summary>
		/// The staged parameters are static, so they are shared by every request; a second Prepare
		/// call before the handler runs overwrites the first request's values.
		/// </summary>
		internal static string FilePath { get; private set; }

		internal static string Id { get; private set; }

		internal static string TargetRepositoryPath { get; private set; }

		internal static string LogicBuilderCommonPath { get; private set; }

		/// <summary>
		/// Kept outside the dictionary, so WaitAnyRepositoryAction never returns
		/// RepositoryActionFinished.
		/// </summary>
		private static readonly EventWaitHandle RepositoryActionFinishedEventHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

		/// <summary>
		/// Nineteen actions, each with its own auto-reset handle. The entry order matters, because
		/// WaitAny favours the lowest index among signalled handles. Pulse, placed last, is
		/// returned only when no other action is signalled. Any action not listed here, other than
		/// RepositoryActionFinished, makes Set and Reset throw KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<RepositoryActions, EventWaitHandle> RepositoryActionEventWaitHandles = new Dictionary<RepositoryActions, EventWaitHandle>
		{
			{ RepositoryActions.InstallLibrary, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.UnInstallLibrary, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.InstallDeviceDescription, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.UnInstallDeviceDescription, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.InstallEdesignRuleAssembly, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.UninstallEdesignRuleAssembly, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.InstallEdesignModuleDescription, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.UninstallEdesignModuleDescription, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.InstallSmartTemplatePlugin, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.InstallSmartTemplateCommon, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.InstallSmartTemplateModule, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.UninstallSmartTemplatePlugin, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.UninstallSmartTemplateCommon, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.UninstallSmartTemplateModule, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.InstallPlugIn, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.UninstallPlugIn, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.ResetPlugInCache, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.Terminate, new EventWaitHandle(false, EventResetMode.AutoReset) },
			{ RepositoryActions.Pulse, new EventWaitHandle(false, EventResetMode.AutoReset) }
		};

		internal static IRemotingResult LastRepositoryActionResult;

		/// <summary>
		/// A non-serializable exception is replaced by a plain Exception that carries its ToString
		/// text, so the result holds only a serializable exception.
		/// </summary>
		private static RemotingResult createResultFromException(Exception ex, string id, string name)
		{
			// Check if exception is serializable
			if (ex.GetType().IsSerializable)
			{
				return new RemotingResult(ex, id, name);
			}
			else
			{
				return new RemotingResult(new Exception(ex.ToString()), id, name);
			}
		}

		internal static RepositoryActions WaitAnyRepositoryAction()
		{
			// If Terminate and Pulse are both signalled, index 17 is returned and only the
			// Terminate handle is auto-reset, leaving Pulse set for the next call.
			int index = WaitHandle.WaitAny(RepositoryActionEventWaitHandles.Values.ToArray());
			// Keys and Values of the same dictionary enumerate in matching order, so the handle
			// index maps back to its action.
			return RepositoryActionEventWaitHandles.Keys.ElementAt(index);
		}

		internal static RepositoryActions WaitRepositoryActionFinished()
		{
			// Auto-reset releases one waiter per completion and clears the signal for the next
			// request.
			RepositoryActionFinishedEventHandle.WaitOne();
			return RepositoryActions.RepositoryActionFinished;
		}

		internal static void Set(RepositoryActions repositoryAction)
		{
			// RepositoryActionFinished is routed to its own handle; every other value is looked up
			// in the dictionary.
			if (repositoryAction == RepositoryActions.RepositoryActionFinished)
			{
				RepositoryActionFinishedEventHandle.Set();
				return;
			}
			RepositoryActionEventWaitHandles[repositoryAction].Set();
		}

		internal static void Reset(RepositoryActions repositoryAction)
		{
			if (repositoryAction == RepositoryActions.RepositoryActionFinished)
			{
				RepositoryActionFinishedEventHandle.Reset();
				return;
			}
			RepositoryActionEventWaitHandles[repositoryAction].Reset();
		}

		/// <summary>
		/// Never returns. Each pass signals Pulse and pumps pending window messages on this thread,
		/// then sleeps 100 ms.
		/// </summary>
		internal static void DoEvents()
		{
			while (true)
			{
				Set(RepositoryActions.Pulse);
				// Without a display (Mono on a server) there is no message loop to pump.
				if (Type.GetType("Mono.Runtime") == null || System.Environment.GetEnvironmentVariable("DISPLAY") != null)
					Application.DoEvents();
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// Clearing Id and the previous result means a reader sees null until the next handler
		/// stores its outcome.
		/// </summary>
		internal static void PrepareInstall(string FilePath, string TargetRepositoryPath, string LogicBuilderCommonPath = null)
		{
			RepositoryActionEvents.FilePath = FilePath;
			RepositoryActionEvents.TargetRepositoryPath = TargetRepositoryPath;
			RepositoryActionEvents.LogicBuilderCommonPath = LogicBuilderCommonPath;
			Id = null;
			LastRepositoryActionResult = null;
		}

		/// <summary>
		/// Clears FilePath, so the artefact handlers, which read both Id and FilePath, get only the
		/// identifier for an uninstall.
		/// </summary>
		internal static void PrepareUninstall(string Id, string TargetRepositoryPath, string LogicBuilderCommonPath = null)
		{
			RepositoryActionEvents.Id = Id;
			RepositoryActionEvents.TargetRepositoryPath = TargetRepositoryPath;
			RepositoryActionEvents.LogicBuilderCommonPath = LogicBuilderCommonPath;
			FilePath = null;
			LastRepositoryActionResult = null;
		}

		internal static void InstallLibrary()
		{
			// Install reads only FilePath and the target path; the result reports the library's
			// DisplayName with an empty id.
			CoDeSys.Artifacts.Library library = new CoDeSys.Artifacts.Library { FilePath = FilePath, TargetRepositoryPath = TargetRepositoryPath };
			try
			{
				library.Install();
				LastRepositoryActionResult = new RemotingResult(RepositoryActionResult.OK, "", library.DisplayName);
			}
			catch (Exception ex)
			{
				LastRepositoryActionResult = createResultFromException(ex, "", library.DisplayName);
			}
			Set(RepositoryActions.RepositoryActionFinished);
		}

		internal static void UninstallLibrary()
		{
			// For libraries the uninstall identifier is taken as the display name, while device
			// descriptions use it as their ID.
			CoDeSys.Artifacts.Library library = new CoDeSys.Artifacts.Library
			{
				DisplayName = Id,
				TargetRepositoryPath = TargetRepositoryPath
			};
			try
			{
				library.Uninstall();
				LastRepositoryActionResult = new RemotingResult(RepositoryActionResult.OK, "", "");
			}
			catch (ItemNotFoundException)
			{
				// A library that is not found counts as NotRemovedButIgnored instead of an error.
				LastRepositoryActionResult = new RemotingResult(RepositoryActionResult.NotRemovedButIgnored, "", "");
			}
			catch (Exception ex)
			{
				LastRepositoryActionResult = createResultFromException(ex, "", "");
			}
			Set(RepositoryActions.RepositoryActionFinished);
		}

		internal static void InstallDeviceDescription()
		{
			CoDeSys.Artifacts.DeviceDescription deviceDescription = new CoDeSys.Artifacts.DeviceDescription { FilePath = FilePath, TargetRepositoryPath = TargetRepositoryPath };
			try
			{
				deviceDescription.Install();
				// Both the ID and the display name come from the description after Install, so a
				// failed install reports whatever those properties hold at that point.
				LastRepositoryActionResult = new RemotingResult(RepositoryActionResult.OK, deviceDescription.ID, deviceDescription.DisplayName);
			}
			catch (Exception ex)
			{
				LastRepositoryActionResult = createResultFromException(ex, deviceDescription.ID, deviceDescription.DisplayName);
			}
			Set(RepositoryActions.RepositoryActionFinished);
		}

		internal static void UninstallDeviceDescription()
		{
			CoDeSys.Artifacts.DeviceDescription deviceDescription = new CoDeSys.Artifacts.DeviceDescription
			{
				ID = Id,
				TargetRepositoryPath = TargetRepositoryPath
			};
			try
			{
				deviceDescription.Uninstall();
				LastRepositoryActionResult = new RemotingResult(RepositoryActionResult.OK, "", "");
			}
			catch (ItemNotFoundException)
			{
				LastRepositoryActionResult = new RemotingResult(RepositoryActionResult.NotRemovedButIgnored, "", "");
			}
			catch (Exception ex)
			{
				LastRepositoryActionResult = createResultFromException(ex, "", "");
			}
			Set(RepositoryActions.RepositoryActionFinished);
		}

		/// <summary>
		/// Called from Main only for the four Edesign actions. Setting the finished event in
		/// finally signals completion for every outcome of the install or uninstall. The artefact
		/// is built before the try, so an exception from GetEdesignArtefactType leaves the finished
		/// event unset.
		/// </summary>
		public static void HandleEdesignArtefact(RepositoryActions repositoryAction)
		{
			CoDeSys.Artifacts.EdesignArtefact edesignArtefact = new CoDeSys.Artifacts.EdesignArtefact(GetEdesignArtefactType(repositoryAction))
			{
				DisplayName = Id,
				FilePath = FilePath,
				TargetRepositoryPath = TargetRepositoryPath
			};

			try
			{
				switch (repositoryAction)
				{
					case RepositoryActions.InstallEdesignRuleAssembly:
					case RepositoryActions.InstallEdesignModuleDescription:
						edesignArtefact.Install();
						break;
					case RepositoryActions.UninstallEdesignRuleAssembly:
					case RepositoryActions.UninstallEdesignModuleDescription:
						edesignArtefact.Uninstall();
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(repositoryAction));
				}
				LastRepositoryActionResult = new RemotingResult(RepositoryActionResult.OK, string.Empty, edesignArtefact.DisplayName);
			}
			catch (ItemNotFoundException)
			{
				LastRepositoryActionResult = new RemotingResult(RepositoryActionResult.NotRemovedButIgnored, string.Empty, string.Empty);
			}
			catch (Exception exception)
			{
				// Unlike the library and device handlers, the exception is stored as is, without
				// passing through createResultFromException.
				LastRepositoryActionResult = new RemotingResult(exception, string.Empty, edesignArtefact.DisplayName);
			}
			finally
			{
				Set(RepositoryActions.RepositoryActionFinished);
			}
		}

		/// <summary>
		/// Maps each install/uninstall pair onto one artefact type; any other action throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private static ValviliaInstallation.ArtefactType GetEdesignArtefactType(RepositoryActions repositoryAction)
		{
			switch (repositoryAction)
			{
				case RepositoryActions.InstallEdesignRuleAssembly:
				case RepositoryActions.UninstallEdesignRuleAssembly:
					return ValviliaInstallation.ArtefactType.RuleAssembly;
				case RepositoryActions.InstallEdesignModuleDescription:
				case RepositoryActions.UninstallEdesignModuleDescription:
					return ValviliaInstallation.ArtefactType.ModuleDescription;
				default:
					throw new ArgumentOutOfRangeException(nameof(repositoryAction));
			}
		}

		/// <summary>
		/// The same artefact object serves all three template kinds, since only install versus
		/// uninstall is chosen here; the kind is not passed to it.
		/// </summary>
		public static void HandleSmartTemplateArtefact(RepositoryActions repositoryAction)
		{
			CoDeSys.Artifacts.SmartTemplateArtefact artefact = new CoDeSys.Artifacts.SmartTemplateArtefact
			{
				DisplayName = Id,
				FilePath = FilePath,
				TargetRepositoryPath = TargetRepositoryPath
			};

			try
			{
				switch (repositoryAction)
				{
					case RepositoryActions.InstallSmartTemplatePlugin:
					case RepositoryActions.InstallSmartTemplateCommon:
					case RepositoryActions.InstallSmartTemplateModule:
						artefact.Install();
						break;
					case RepositoryActions.UninstallSmartTemplatePlugin:
					case RepositoryActions.UninstallSmartTemplateCommon:
					case RepositoryActions.UninstallSmartTemplateModule:
						artefact.Uninstall();
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(repositoryAction));
				}

				LastRepositoryActionResult = new RemotingResult(RepositoryActionResult.OK, string.Empty, artefact.DisplayName);
			}
			catch (ItemNotFoundException)
			{
				// A missing template on either path gives NotRemovedButIgnored with an empty
				// display name, even though the artefact's DisplayName was set from Id.
				LastRepositoryActionResult = new RemotingResult(RepositoryActionResult.NotRemovedButIgnored, string.Empty, string.Empty);
			}
			catch (Exception exception)
			{
				LastRepositoryActionResult = new RemotingResult(exception, string.Empty, artefact.DisplayName);
			}
			finally
			{
				Set(RepositoryActions.RepositoryActionFinished);
			}
		}
	}
}
