/*
 * Hosts a CoDeSys engine for the repository service inside a profile folder of its own, and relays
 * the engine's user messages and prompts. The constructor creates a temp folder keyed by process
 * id with a restricted access list, then initializes the ComponentManager singleton on it. It
 * builds and activates a "RepService" profile from the plug-in cache, then starts the engine with
 * this object as its message service. Every message, warning, error and prompt member passes its
 * arguments unchanged to a static Fire_ method on RepositoryService and returns that method's
 * result. Dispose shuts the engine down and deletes the profile folder the constructor created.
 */
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Valvilia.Common.RemotingTypes;

namespace JaldeMex.RepositoryService.CoDeSys
{
   /// <summary>
   /// Implements IMessageService5 so the engine can route its output here, and IDisposable so the
   /// engine and its temp profile folder are released together.
   /// </summary>
   public class CoDeSysFacade : IMessageService5, IDisposable
   {
      #region Properties
      /// <summary>
      /// Set once in the constructor; Dispose deletes the folder at this path, so it must keep
      /// pointing at the folder CreateDynamicProfileFolder made.
      /// </summary>
      string ProfilePath { get; set; }
      /// <summary>
      /// Guards Dispose so a second call neither shuts the engine down again nor deletes the folder
      /// again.
      /// </summary>
      bool Disposed { get; set; }
      /// <summary>
      /// The running engine returned by StartEngine; Dispose calls Shutdown on it.
      /// </summary>
      IEngine Engine { get; set; }
      #endregion

      #region Constructor
      /// <summary>
      /// Starts the engine in a profile of its own: the plug-in cache is read, the dynamic profile
      /// is saved in a fresh profile folder and made active, and the engine reports through this
      /// facade.
      /// </summary>
      public CoDeSysFacade()
      {
         // The folder must exist before Initialize, which receives its path as the profile
         // location.
         ProfilePath = CreateDynamicProfileFolder();
         // ComponentManager is a singleton, so initialization and the active profile set below
         // apply process-wide, not only to this facade.
         ComponentManager componentManager = ComponentManager.Singleton;
         // Must come before InitializeDynamicProfile, which reads PlugInCache from this same
         // manager.
         componentManager.Initialize(ProfilePath, InitializePlugInCacheCallback);
         // The active profile must be set before StartEngine, so the engine starts against the
         // "RepService" profile built here.
         InitializeDynamicProfile(componentManager);
         // Passing this makes the engine send its messages and prompts through the IMessageService
         // members below.
         Engine = componentManager.StartEngine(this, CreateSystemInstancesCallback);
      }
      #endregion

      #region Private and protected implementations
      /// <summary>
      /// Progress callback for Initialize: currentPlugIn counts up toward totalPlugIns, for example
      /// 3 of 40. With this empty body nothing is reported.
      /// </summary>
      void InitializePlugInCacheCallback(string plugInDll, int currentPlugIn, int totalPlugIns)
      {
         // One may want to update a progress dialog here.
      }

      /// <summary>
      /// Progress callback for StartEngine, called per system instance type with currentType out of
      /// totalTypes; the body does nothing.
      /// </summary>
      void CreateSystemInstancesCallback(PlugInName pluginName, Guid typeGuid, int currentType, int totalTypes)
      {
         // During the creation of the system instances one may want to call Application. DoEvents() here in order to reduce flickering. 
         // Besides an indication of the current progression may be reasonable as well.
      }

      /// <summary>
      /// Returns a path of the form &lt;temp&gt;\DynamicProfiles\&lt;pid&gt;, newly created with
      /// the access list built below; for pid 4812 the last segment is "4812".
      /// </summary>
      string CreateDynamicProfileFolder()
      {
         // Keying the folder on the process id gives each running process its own profile folder.
         int pid = Process.GetCurrentProcess().Id;
         string profilePath = Path.Combine(Path.GetTempPath(), "DynamicProfiles", pid.ToString());

         // A folder left behind at this path, such as one from an earlier process with the same
         // pid, is removed first, so the folder is always created here with the access list below.
         if (Directory.Exists(profilePath))
         {
            // The recursive delete removes all contents; if a file inside is locked, the exception
            // leaves the constructor and no engine is started.
            Directory.Delete(profilePath, true);
         }

         // Three rules follow, each granting FullControl: to Creator Owner,
         // Local System and Builtin Administrators. ContainerInherit plus ObjectInherit
         // carries every rule down to all subfolders and files created later in the profile.
         System.Security.Principal.SecurityIdentifier sec = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.CreatorOwnerSid, null);
         // Built empty, so the folder receives only the rules added here.
         System.Security.AccessControl.DirectorySecurity acl = new System.Security.AccessControl.DirectorySecurity();
         // Protects the list from inheritance and drops inherited rules, so the permissions of the
         // temp folder above do not apply; only the three explicit rules do.
         acl.SetAccessRuleProtection(true, false);
         // FullControl with PropagationFlags.None: the rule applies to the folder itself and to
         // everything beneath it.
         acl.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(sec, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));
         sec = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.LocalSystemSid, null);
         acl.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(sec, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));
         sec = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinAdministratorsSid, null);
         acl.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(sec, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));

         // This overload applies acl to the created folder.
         Directory.CreateDirectory(profilePath, acl);

         // The caller keeps this path in ProfilePath so Dispose can delete the same folder.
         return profilePath;
      }

      /// <summary>
      /// Takes ComponentManager5 but casts to ComponentManager for PlugInCache and the profile
      /// calls; the constructor passes a ComponentManager, so the casts hold there. After the loop
      /// the profile is saved, set active and named active, all under "RepService".
      /// </summary>
      void InitializeDynamicProfile(ComponentManager5 componentManager)
      {
         // Returns the Guids of all plug-ins known to the cache read during Initialize.
         Guid[] plugIns = ((ComponentManager)componentManager).PlugInCache.GetPlugIns();
         // Starts with no version constraints; the loop adds one for each plug-in that is not in
         // the set below.
         Profile profile = new Profile();
         // The same name is used to save the profile, activate it and mark it active, so the three
         // calls after the loop must agree on it.
         String profileName = "RepService";

         // A HashSet gives constant-time lookup per plug-in; a Guid repeated here would simply be
         // stored once. Listed plug-ins are left without a constraint in this profile.
         HashSet<Guid> whitelist = new HashSet<Guid>
         {
           (new Guid("35b10891-5176-4864-acc0-11df9c162b5e")),
           (new Guid("38e4ff21-e333-400d-8946-379569f5108d")),
           (new Guid("401b373c-4221-4aa7-9e23-80e49bc499bf")),
           (new Guid("75bd90bc-f435-4645-8f25-aac28f035240")),
           (new Guid("8e644866-7d2c-41fe-8ca1-b5b6b6b64060")),
           (new Guid("990dd344-f1a7-4d02-8a25-4a8fde8ca274")),
           (new Guid("ae30d327-db71-430d-a58a-dcd0806dc326")),
           (new Guid("dd354bb8-1f2d-4272-836f-c2b0adaa7f66")),
           (new Guid("ea4620a8-81f1-4213-8cd7-1233ee8adbcb")),
           (new Guid("0f0f8e9b-ffa4-48ce-991c-5290f1c404c0")),
           (new Guid("16752c88-16c7-4c47-9899-396e040ea596")),
           (new Guid("1c6ca0dd-95b8-4763-bd74-27c9212fc4d5")),
           (new Guid("42a31eb1-fcba-42ee-a654-5c48ab810787")),
           (new Guid("4f23e62e-abca-46d5-95a9-a62dd684c258")),
           (new Guid("5c48e520-b7c5-4b8b-8727-84a2335b3ba7")),
           (new Guid("7551f06d-3ca1-4437-b741-6e99607fd2d6")),
           (new Guid("7fa0ee75-941f-4065-b82b-a17744071430")),
           (new Guid("9ed42da1-8e1f-4a18-a071-5411c44cf0ec")),
           (new Guid("a0566ae1-7726-48fe-968a-979340e64451")),
           (new Guid("ac064d0a-f540-48f3-9b16-afc7b37f34ac")),
           (new Guid("b6dca448-8e27-4270-bdf7-9b81b6590d08")),
           (new Guid("c2015ab3-40cd-432a-83ba-5e29f8c1acc0")),
           (new Guid("e2156a81-9762-419b-810a-70e65fd45828")),
           (new Guid("f05b7279-9f2f-416f-a06f-eccc9f163dec")),
           (new Guid("20c3a280-7e1c-4e39-9420-47990ec785c8")),
           (new Guid("eccb8f08-e0bb-40e3-9b87-24a0b648a34e")),
           (new Guid("f843ba6b-4b77-4956-a072-cea5bae55efc")),
           (new Guid("81e11386-fb11-492c-b7c7-ba86fc8899cf")),
           (new Guid("b17bc9ee-34ca-4acf-8893-26eeef7992a9")),       
           (new Guid("bed01941-1f23-4cdb-a130-875ac78bcc44")),
           (new Guid("e9971fd1-4151-44be-b905-2b3cc448244e")),
           (new Guid("ed23048a-ee1d-4821-8134-69cccc20e85e")),
           (new Guid("fe338212-dba0-4072-a05e-bf8776e69308")),
           (new Guid("e7f452df-113b-470b-ad21-dfc9cdf6e5c1")),
           (new Guid("c9f427f2-d70b-4de9-bd3a-1b4e4ba212c1")),
           (new Guid("fe983d75-29cd-4efe-93c3-997ca2f61ae7")),
           (new Guid("c65c3e2c-0b88-44b2-8722-1b1b0a328ebc")),
           (new Guid("b34f2417-a632-43c1-914a-2600bd9c6b7c")),
           (new Guid("9b9bacd2-6d0a-4cea-b283-b0d69caa4dcf")),
           (new Guid("5207c3ef-51ea-4bef-8714-8c047475f381")),
           (new Guid("ABA5AF1D-894C-4fb2-BE4C-3153CFFEDC2E")),
           (new Guid("5cd5433d-6630-4c11-b9b7-9bf3cd367022")),
           (new Guid("1D0286F8-D89C-47ea-B8CD-675D984CFFAF")),
        };

         // Each cached plug-in is checked once; with an empty cache the profile stays without
         // constraints and is still saved and activated.
         foreach (var item in plugIns)
         {
            // Guid equality ignores letter case in the literals, so the mixed-case entries above
            // match normally.
            if (!whitelist.Contains(item))
            {
               // Every plug-in missing from the set gets a NewestVersionConstraint in this
               // profile; plug-ins in the set are skipped.
               profile.SetVersionConstraint(item, new NewestVersionConstraint());
            }
         }

         ((ComponentManager)componentManager).ProfileList.SaveProfile(profileName, profile);
         ((ComponentManager)componentManager).SetActiveProfile(profileName, profile);
         ((ComponentManager)componentManager).ActiveProfileName = profileName;
      }
      #endregion

      #region IDisposable
      /// <summary>
      /// Public entry of the dispose pattern: does the managed cleanup, then tells the GC to skip
      /// finalization for this object.
      /// </summary>
      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// With disposing false nothing is done and Disposed stays false. If Shutdown throws, the
      /// folder is kept and Disposed stays false, so a later call tries again.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
         if (!this.Disposed)
         {
            // Engine shutdown and folder deletion happen only on an explicit Dispose call.
            if (disposing)
            {
               // Shutdown the CoDeSys engine.
               Engine.Shutdown();

               // Shutdown runs first, so the engine is stopped before the folder it was
               // initialized with is removed. The checks skip deletion when the path is empty or
               // the folder is already gone.
               if (!string.IsNullOrEmpty(ProfilePath) && Directory.Exists(ProfilePath))
               {
                  Directory.Delete(ProfilePath, true);
               }

               // Set only after both steps succeed, so a failed attempt can be repeated.
               Disposed = true;
            }
         }
      }
      #endregion

      #region IMessageService Members

      /// <summary>
      /// Every IMessageService member from here on hands its arguments straight to
      /// RepositoryService and adds no formatting or filtering of its own.
      /// </summary>
      public void Error(string stMessage)
      {
         RepositoryService.Fire_Error_Message(stMessage);
      }
      #endregion

      #region IMessageService2 Members

      /// <summary>
      /// stMessageKey and messageArguments go through unchanged; params lets the engine pass any
      /// number of arguments, including none.
      /// </summary>
      public void Error(string stMessage, string stMessageKey, params object[] messageArguments)
      {
         RepositoryService.Fire_Error_Message_MessageKey_MessageArguments(stMessage, stMessageKey, messageArguments);
      }

      #endregion

      #region IMessageService5 Members

      /// <summary>
      /// The details handler and its args are passed along as given; this class never invokes them.
      /// </summary>
      public void ErrorWithDetails(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
      {
         RepositoryService.Fire_ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs(stMessage, detailsClickHandler, detailsClickArgs);
      }

      public void ErrorWithDetails(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
      {
         RepositoryService.Fire_ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(stMessage, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
      }

      #endregion

      #region IMessageService2 Members

      /// <summary>
      /// Same forwarding as the plain Information overload, with the message key and arguments
      /// added.
      /// </summary>
      public void Information(string stMessage, string stMessageKey, params object[] messageArguments)
      {
         RepositoryService.Fire_Information_Message_MessageKey_MessageArguments(stMessage, stMessageKey, messageArguments);
      }
      #endregion

      #region IMessageService Members

      public void Information(string stMessage)
      {
         RepositoryService.Fire_Information_Message(stMessage);
      }
      #endregion

      #region IMessageService5 Members

      public void InformationWithDetails(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
      {
         RepositoryService.Fire_InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs(stMessage, detailsClickHandler, detailsClickArgs);
      }

      public void InformationWithDetails(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
      {
         RepositoryService.Fire_InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(stMessage, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
      }

      #endregion

      #region IMessageService4 Members

      /// <summary>
      /// Returns the int from RepositoryService unchanged; the facade does not check it against
      /// options or nInitialSelection.
      /// </summary>
      public int MultipleChoicePrompt(string stMessage, string[] options, int nInitialSelection, bool bCancellable, string stMessageKey, params object[] messageArguments)
      {
         return RepositoryService.Fire_MultipleChoicePrompt_Message_Options_InitialSelection_Cancellable_MessageKey_MessageArguments(stMessage, options, nInitialSelection, bCancellable, stMessageKey, messageArguments);
      }

      public int MultipleChoicePromptWithDetails(string stMessage, string[] options, int nInitialSelection, bool bCancellable, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
      {
         return RepositoryService.Fire_MultipleChoicePromptWithDetails_Message_Options_InitialSelection_Cancellable_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(stMessage, options, nInitialSelection, bCancellable, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
      }

      /// <summary>
      /// The PromptResult comes from RepositoryService; defaultResult is only passed on, not
      /// applied here.
      /// </summary>
      public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stMessageKey, params object[] messageArguments)
      {
         return RepositoryService.Fire_Prompt_Message_Choice_DefaultResult_MessageKey_MessageArguments(stMessage, choice, defaultResult, stMessageKey, messageArguments);
      }

      /// <summary>
      /// selection is an out parameter assigned by the forwarded call, so the engine gets back
      /// whatever array that method sets.
      /// </summary>
      public PromptResult Prompt(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, string stMessageKey, params object[] messageArguments)
      {
         return RepositoryService.Fire_Prompt_Message_Items_Choice_DefaultResult_Selection_MessageKey_MessageArguments(stMessage, items, choice, defaultResult, out selection, stMessageKey, messageArguments);
      }

      public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, string stMessageKey, params object[] messageArguments)
      {
         return RepositoryService.Fire_Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_MessageKey_MessageArguments(stMessage, choice, defaultResult, stStoreResultText, stStoredResultKey, stMessageKey, messageArguments);
      }

      #endregion

      #region IMessageService Members

      /// <summary>
      /// The stored-result text and key are passed on; ResetStoredResult below forwards the same
      /// kind of key.
      /// </summary>
      public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey)
      {
         return RepositoryService.Fire_Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey(stMessage, choice, defaultResult, stStoreResultText, stStoredResultKey);
      }

      public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult)
      {
         return RepositoryService.Fire_Prompt_Message_Choice_DefaultResult(stMessage, choice, defaultResult);
      }

      public PromptResult Prompt(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection)
      {
         return RepositoryService.Fire_Prompt_Message_Items_Choice_DefaultResult_Selection(stMessage, items, choice, defaultResult, out selection);
      }

      #endregion

      #region IMessageService5 Members

      /// <summary>
      /// Same prompt forwarding as Prompt, with a details handler and its args added.
      /// </summary>
      public PromptResult PromptWithDetails(string stMessage, PromptChoice choice, PromptResult defaultResult, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
      {
         return RepositoryService.Fire_PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs(stMessage, choice, defaultResult, detailsClickHandler, detailsClickArgs);
      }

      public PromptResult PromptWithDetails(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
      {
         return RepositoryService.Fire_PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs(stMessage, items, choice, defaultResult, out selection, detailsClickHandler, detailsClickArgs);
      }

      public PromptResult PromptWithDetails(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
      {
         return RepositoryService.Fire_PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs(stMessage, choice, defaultResult, stStoreResultText, stStoredResultKey, detailsClickHandler, detailsClickArgs);
      }

      public PromptResult PromptWithDetails(string stMessage, PromptChoice choice, PromptResult defaultResult, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
      {
         return RepositoryService.Fire_PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(stMessage, choice, defaultResult, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
      }

      public PromptResult PromptWithDetails(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
      {
         return RepositoryService.Fire_PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(stMessage, items, choice, defaultResult, out selection, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
      }

      public PromptResult PromptWithDetails(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
      {
         return RepositoryService.Fire_PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(stMessage, choice, defaultResult, stStoreResultText, stStoredResultKey, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
      }

      #endregion

      #region IMessageService Members

      /// <summary>
      /// Forwards the key only; nothing is stored or cleared in this class.
      /// </summary>
      public void ResetStoredResult(string stStoredResultKey)
      {
         RepositoryService.Fire_ResetStoredResult_StoredResultKey(stStoredResultKey);
      }

      public void Warning(string stMessage, string stMessageKey, params object[] messageArguments)
      {
         RepositoryService.Fire_Warning_Message_MessageKey_MessageArguments(stMessage, stMessageKey, messageArguments);
      }

      public void Warning(string stMessage)
      {
         RepositoryService.Fire_Warning_Message(stMessage);
      }

      #endregion

      #region IMessageService5 Members

      /// <summary>
      /// Warnings with details follow the same one-call forwarding as errors and information.
      /// </summary>
      public void WarningWithDetails(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
      {
         RepositoryService.Fire_WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs(stMessage, detailsClickHandler, detailsClickArgs);
      }

      /// <summary>
      /// The longest warning overload; as in all the members above, the result of the engine's call
      /// depends on RepositoryService alone.
      /// </summary>
      public void WarningWithDetails(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
      {
         RepositoryService.Fire_WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(stMessage, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
      }

      #endregion
   }
}
