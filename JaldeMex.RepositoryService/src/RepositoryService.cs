/*
 * Exposes repository install, uninstall and lookup operations to remote callers, and relays dialog
 * requests back to whoever subscribed. Every install and uninstall method makes the same calls on
 * the static RepositoryActionEvents type. It stores the path or identifier with the target
 * repository, signals the matching RepositoryActions value, blocks until the action reports
 * finished, and then returns the result that type holds last. The IsXxxInstalled queries skip that
 * path: each builds a new artefact object with the identifier and repository path and asks it
 * directly. The message and prompt events keep their handlers in static fields behind instance
 * accessors, so all instances share one subscriber list that the static Fire methods raise.
 */
using System;
using Valvilia.Common.RemotingTypes;
using _3S.CoDeSys.Core;
using JaldeMex.RepositoryService.CoDeSys.Artifacts;

namespace JaldeMex.RepositoryService
{
    /// <summary>
    /// Provides an interface for installing libaries, device descriptions and module repository artifacts to the target repository. 
    /// </summary>
    public class RepositoryService : MarshalByRefObject, IRepositoryService
    {
        #region IRepositoryService Members

        /// <summary>
        /// Installes the COdeSys library to the device repository.
        /// </summary>
        /// <param name="filePath">The file path of the library to install.</param>
        /// <param name="targetRepositoryPath">The target repository path to install to.</param>
        /// <returns>A RemottingResult</returns>
        public IRemotingResult InstallLibrary(string filePath, string targetRepositoryPath)
        {
                // Stores the library file path and target repository in RepositoryActionEvents
                // before any action is signalled. The third argument is null in every Prepare call
                // in this class.
                RepositoryActionEvents.PrepareInstall(filePath, targetRepositoryPath, null);
                // Picks the operation that runs on the stored arguments. PrepareInstall is the
                // same call for libraries, device descriptions, edesign artefacts and smart
                // template artefacts, so this enum value alone tells them apart.
                RepositoryActionEvents.Set(RepositoryActions.InstallLibrary);
                // Blocks this remoting call until the action reports finished, so the caller gets
                // a finished result rather than one still pending.
                RepositoryActionEvents.WaitRepositoryActionFinished();
            // Read from static state after the wait, so the caller receives whatever
            // RepositoryActionEvents holds as its last result once this wait returns. Every
            // install and uninstall method in the class reads this same member.
            return RepositoryActionEvents.LastRepositoryActionResult;
        }

        /// <summary>
        /// Uninstalles the library with the defining id.
        /// </summary>
        /// <param name="libraryId">The id to identify the library to remove.</param>
        /// <param name="targetRepositoryPath">The path of the target repository path.</param>
        /// <returns>A RemottingResult.</returns>
        public IRemotingResult UninstallLibrary(string libraryId, string targetRepositoryPath)
        {

                // For uninstalls the first argument is an identifier, not a file path. It is
                // stored through PrepareUninstall in the same slot order as an install:
                // identifier, repository path, null.
                RepositoryActionEvents.PrepareUninstall(libraryId, targetRepositoryPath, null);
                // UnInstallLibrary and UnInstallDeviceDescription are spelled with a capital I,
                // while the smart template and edesign members further down use Uninstall. Match
                // the enum spelling exactly when adding or renaming calls.
                RepositoryActionEvents.Set(RepositoryActions.UnInstallLibrary);
                // Same blocking wait as the install path. Control does not return to the remote
                // caller until the signalled uninstall reports finished.
                RepositoryActionEvents.WaitRepositoryActionFinished();
            // Returns the shared last result, which has the same type whether the action was an
            // install or an uninstall.
            return RepositoryActionEvents.LastRepositoryActionResult;
        }

        /// <summary>
        /// Installes the device description.
        /// </summary>
        /// <param name="filePath">The file path of the device description installation package.</param>
        /// <param name="targetRepositoryPath">The target repository path.</param>
        /// <returns>A RemottingResult.</returns>
        public IRemotingResult InstallDeviceDescription(string filePath, string targetRepositoryPath)
        {

                // Identical to the library install except for the action value below. The file
                // path here is the device description installation package.
                RepositoryActionEvents.PrepareInstall(filePath, targetRepositoryPath, null);
                // Only this value separates a device description install from a library install,
                // because both store their arguments through the same PrepareInstall.
                RepositoryActionEvents.Set(RepositoryActions.InstallDeviceDescription);
                // Waits for the device description install to report finished before the result is
                // read.
                RepositoryActionEvents.WaitRepositoryActionFinished();
            // The returned IRemotingResult is the shared last result, read only after the wait.
            return RepositoryActionEvents.LastRepositoryActionResult;
        }

        /// <summary>
        /// Uninstalles the device description with the defining id.
        /// </summary>
        /// <param name="deviceId">The id to identify the device description to remove.</param>
        /// <param name="targetRepositoryPath">The path of the target repository path.</param>
        /// <returns>A RemottingResult.</returns>
        public IRemotingResult UninstallDeviceDescription(string deviceId, string targetRepositoryPath)
        {

                // The device id goes into the same first argument that the library uninstall uses
                // for a library id.
                RepositoryActionEvents.PrepareUninstall(deviceId, targetRepositoryPath, null);
                // Signals the device description removal for the identifier stored by the previous
                // line, which is the reason PrepareUninstall is called first.
                RepositoryActionEvents.Set(RepositoryActions.UnInstallDeviceDescription);
                // Holds the caller until the removal reports finished.
                RepositoryActionEvents.WaitRepositoryActionFinished();
            // Returns the shared last result once the wait has ended.
            return RepositoryActionEvents.LastRepositoryActionResult;
        }

        /// <summary>
        /// Determines whether the library is installed or not.
        /// </summary>
        /// <param name="libraryId">The id of the library to determine.</param>
        /// <param name="targetRepositoryPath">The target repository path.</param>
        /// <returns>
        ///   <c>true</c> if the library is installed; otherwise, <c>false</c>.
        /// </returns>
        public bool IsLibraryInstalled(string libraryId, string targetRepositoryPath)
        {
            // The library id is passed in as DisplayName, while the device description query below
            // sets ID. Whatever string a caller sends as libraryId is therefore what Library
            // treats as its display name.
            var library = new Library()
            {
                DisplayName = libraryId,
                TargetRepositoryPath = targetRepositoryPath
            };

            // Runs the lookup on this new object. IsInstalled is read only after this call, so
            // removing or reordering it would skip the check entirely.
            library.DetermineIsInstalled();

            // Nothing is signalled through RepositoryActionEvents here. The answer comes from the
            // Library object on the calling thread, with no wait.
            return library.IsInstalled;
        }

        /// <summary>
        /// Determines whether the device description is installed or not.
        /// </summary>
        /// <param name="deviceId">The id of the device description to determine.</param>
        /// <param name="targetRepositoryPath">The target repository path.</param>
        /// <returns>
        ///   <c>true</c> if the device description is installed; otherwise, <c>false</c>.
        /// </returns>
        public bool IsDeviceDescriptionInstalled(string deviceId, string targetRepositoryPath)
        {
            // Device descriptions are identified by ID, unlike libraries, smart templates and
            // edesign artefacts, which all set DisplayName.
            var deviceDescription = new DeviceDescription()
            {
                ID = deviceId,
                TargetRepositoryPath = targetRepositoryPath
            };

            // Must run before IsInstalled is read, the same two-step pattern as the Library query
            // above.
            deviceDescription.DetermineIsInstalled();

            // Returns the flag filled by DetermineIsInstalled on this single-use object. Nothing
            // is kept between calls.
            return deviceDescription.IsInstalled;
        }

        /// <summary>
        /// Installes an edesign rule assembly.
        /// </summary>
        /// <param name="filePath">The file path of the edesign rule assembly to install.</param>
        /// <param name="targetRepositoryPath">The target repository path to install to.</param>
        /// <returns>A result as described in IRemotingResult.</returns>
        public Valvilia.Common.RemotingTypes.IRemotingResult InstallEdesignRuleAssembly(string filePath, string targetRepositoryPath)
        {
            // Edesign rule assemblies use the same Prepare, Set and Wait sequence as libraries.
            // Only the RepositoryActions value on the next line differs.
            RepositoryActionEvents.PrepareInstall(filePath, targetRepositoryPath, null);
            // Signals the rule assembly install on the arguments just stored.
            RepositoryActionEvents.Set(RepositoryActions.InstallEdesignRuleAssembly);

            // Blocks until the edesign install reports finished.
            RepositoryActionEvents.WaitRepositoryActionFinished();

            // The returned value is the shared last result, read after the wait as in every other
            // install.
            return RepositoryActionEvents.LastRepositoryActionResult;
        }

        /// <summary>
        /// Installes a smart template module.
        /// </summary>
        /// <param name="filePath">The file path of the smart template module to install.</param>
        /// <param name="targetRepositoryPath">The target repository path to install to.</param>
        /// <returns>A result as described in IRemotingResult.</returns>
        public Valvilia.Common.RemotingTypes.IRemotingResult InstallSmartTemplateModule(string filePath, string targetRepositoryPath)
        {
            // Smart template modules, plugins and common artefacts all store their file path
            // through this same PrepareInstall call.
            RepositoryActionEvents.PrepareInstall(filePath, targetRepositoryPath, null);
            // InstallSmartTemplateModule is the only thing that marks this install as a module
            // rather than a plugin or common artefact.
            RepositoryActionEvents.Set(RepositoryActions.InstallSmartTemplateModule);

            // Keeps the remote caller waiting until the module install reports finished.
            RepositoryActionEvents.WaitRepositoryActionFinished();

            // Returns the shared last result after the wait.
            return RepositoryActionEvents.LastRepositoryActionResult;
        }

        /// <summary>
        /// Installes a smart template plugin.
        /// </summary>
        /// <param name="filePath">The file path of the smart template plugin to install.</param>
        /// <param name="targetRepositoryPath">The target repository path to install to.</param>
        /// <returns>A result as described in IRemotingResult.</returns>
        public Valvilia.Common.RemotingTypes.IRemotingResult InstallSmartTemplatePlugin(string filePath, string targetRepositoryPath)
        {
            // Stores the plugin file path exactly as the module and common installs store theirs.
            RepositoryActionEvents.PrepareInstall(filePath, targetRepositoryPath, null);
            // The plugin install differs from the module and common installs only in this action
            // value.
            RepositoryActionEvents.Set(RepositoryActions.InstallSmartTemplatePlugin);

            // Waits for the plugin install to report finished.
            RepositoryActionEvents.WaitRepositoryActionFinished();

            // The caller receives the result that RepositoryActionEvents holds once the wait
            // returns.
            return RepositoryActionEvents.LastRepositoryActionResult;
        }

        /// <summary>
        /// Installes a smart template common artifact.
        /// </summary>
        /// <param name="filePath">The file path of the smart template common artifact to install.</param>
        /// <param name="targetRepositoryPath">The target repository path to install to.</param>
        /// <returns>A result as described in IRemotingResult.</returns>
        public Valvilia.Common.RemotingTypes.IRemotingResult InstallSmartTemplateCommon(string filePath, string targetRepositoryPath)
        {
            // Stores the common artefact path in the same way as the other smart template
            // installs.
            RepositoryActionEvents.PrepareInstall(filePath, targetRepositoryPath, null);
            // InstallSmartTemplateCommon selects the common-artefact variant of the install.
            RepositoryActionEvents.Set(RepositoryActions.InstallSmartTemplateCommon);

            // Waits for completion before the result is read.
            RepositoryActionEvents.WaitRepositoryActionFinished();

            // Returns the shared last result.
            return RepositoryActionEvents.LastRepositoryActionResult;
        }

        /// <summary>
        /// Uninstalles a smart template module.
        /// </summary>
        /// <param name="displayName">The display name to identify the smart template module to remove.</param>
        /// <param name="targetRepositoryPath">The target repository path to install to.</param>
        /// <returns>A result as described in IRemotingResult.</returns>
        public Valvilia.Common.RemotingTypes.IRemotingResult UninstallSmartTemplateModule(string displayName, string targetRepositoryPath)
        {
            // Smart template removals are keyed by display name, which is stored as the uninstall
            // identifier.
            RepositoryActionEvents.PrepareUninstall(displayName, targetRepositoryPath, null);
            // Signals removal of a smart template module under the display name just stored.
            RepositoryActionEvents.Set(RepositoryActions.UninstallSmartTemplateModule);

            // Blocks until the module removal reports finished.
            RepositoryActionEvents.WaitRepositoryActionFinished();

            // Returns the shared last result for the removal.
            return RepositoryActionEvents.LastRepositoryActionResult;
        }

        /// <summary>
        /// Uninstalles a smart template plugin.
        /// </summary>
        /// <param name="displayName">The display name to identify the smart template plugin to remove.</param>
        /// <param name="targetRepositoryPath">The target repository path to install to.</param>
        /// <returns>A result as described in IRemotingResult.</returns>
        public Valvilia.Common.RemotingTypes.IRemotingResult UninstallSmartTemplatePlugin(string displayName, string targetRepositoryPath)
        {
            // The plugin display name is stored in the same identifier slot used by every other
            // uninstall.
            RepositoryActionEvents.PrepareUninstall(displayName, targetRepositoryPath, null);
            // UninstallSmartTemplatePlugin separates this call from the module and common
            // removals.
            RepositoryActionEvents.Set(RepositoryActions.UninstallSmartTemplatePlugin);

            // Waits for the plugin removal to report finished.
            RepositoryActionEvents.WaitRepositoryActionFinished();

            // Returns the result that RepositoryActionEvents holds after the wait.
            return RepositoryActionEvents.LastRepositoryActionResult;
        }

        /// <summary>
        /// Uninstalles a smart template common artifact.
        /// </summary>
        /// <param name="displayName">The display name to identify the smart template common artifact to remove.</param>
        /// <param name="targetRepositoryPath">The target repository path to install to.</param>
        /// <returns>A result as described in IRemotingResult.</returns>
        public Valvilia.Common.RemotingTypes.IRemotingResult UninstallSmartTemplateCommon(string displayName, string targetRepositoryPath)
        {
            // Stores the display name of the common artefact to remove.
            RepositoryActionEvents.PrepareUninstall(displayName, targetRepositoryPath, null);
            // Selects removal of a smart template common artefact.
            RepositoryActionEvents.Set(RepositoryActions.UninstallSmartTemplateCommon);

            // The caller stays blocked until this removal reports finished.
            RepositoryActionEvents.WaitRepositoryActionFinished();

            // Returns the shared last result.
            return RepositoryActionEvents.LastRepositoryActionResult;
        }

        /// <summary>
        /// Determines whether a smart template module is installed or not.
        /// </summary>
        /// <param name="displayName">The display name of the smart template module to determine.</param>
        /// <param name="targetRepositoryPath">The target repository path.</param>
        /// <returns>true on success.</returns>
        public bool IsSmartTemplateModuleInstalled(string displayName, string targetRepositoryPath)
        {
            // A new SmartTemplateArtefact is built on each call, so nothing from an earlier query
            // carries over into this one.
            var installationArtefact = new SmartTemplateArtefact()
            {
                DisplayName = displayName,
                TargetRepositoryPath = targetRepositoryPath
            };

            // Unlike Library and DeviceDescription, this artefact answers through a method call,
            // so no separate determine step comes first.
            return installationArtefact.IsInstalled();
        }

        /// <summary>
        /// Determines whether a smart template plugin is installed or not.
        /// </summary>
        /// <param name="displayName">The display name of the smart template plugin to determine.</param>
        /// <param name="targetRepositoryPath">The target repository path.</param>
        /// <returns>true on success.</returns>
        public bool IsSmartTemplatePluginInstalled(string displayName, string targetRepositoryPath)
        {
            // Built exactly as in IsSmartTemplateModuleInstalled: only displayName and
            // targetRepositoryPath are set, and no property here distinguishes a plugin.
            var installationArtefact = new SmartTemplateArtefact()
            {
                DisplayName = displayName,
                TargetRepositoryPath = targetRepositoryPath
            };

            // The answer depends only on the two values set above, the same inputs the module and
            // common queries pass.
            return installationArtefact.IsInstalled();
        }

        /// <summary>
        /// Determines whether a smart template common artifact is installed or not.
        /// </summary>
        /// <param name="displayName">The display name of the smart template common artifact to determine.</param>
        /// <param name="targetRepositoryPath">The target repository path.</param>
        /// <returns>true on success.</returns>
        public bool IsSmartTemplateCommonInstalled(string displayName, string targetRepositoryPath)
        {
            // The same construction as the module and plugin queries, with the common artefact's
            // display name.
            var installationArtefact = new SmartTemplateArtefact()
            {
                DisplayName = displayName,
                TargetRepositoryPath = targetRepositoryPath
            };

            // Returns the artefact's own installed check. No RepositoryActionEvents action is
            // signalled and nothing waits.
            return installationArtefact.IsInstalled();
        }

        /// <summary>
        /// Uninstalles an edesign rule assembly.
        /// </summary>
        /// <param name="displayName">The display name to identify the edesign rule assembly to remove.</param>
        /// <param name="targetRepositoryPath">The target repository path.</param>
        /// <returns>A result as described in IRemotingResult.</returns>
        public Valvilia.Common.RemotingTypes.IRemotingResult UninstallEdesignRuleAssembly(string displayName, string targetRepositoryPath)
        {
            // Stores the rule assembly display name as the identifier to remove.
            RepositoryActionEvents.PrepareUninstall(displayName, targetRepositoryPath, null);
            // Signals removal of the edesign rule assembly named above.
            RepositoryActionEvents.Set(RepositoryActions.UninstallEdesignRuleAssembly);

            // Blocks until the edesign removal reports finished.
            RepositoryActionEvents.WaitRepositoryActionFinished();

            // Returns the shared last result.
            return RepositoryActionEvents.LastRepositoryActionResult;
        }

        /// <summary>
        /// Determines whether an edesign rule assembly is installed or not.
        /// </summary>
        /// <param name="displayName">The display name of the edesign rule assembly to determine.</param>
        /// <param name="targetRepositoryPath">The target repository path.</param>
        /// <returns>true on success.</returns>
        public bool IsEdesignRuleAssemblyInstalled(string displayName, string targetRepositoryPath)
        {
            // The ArtefactType given to the constructor picks which kind of edesign artefact is
            // checked: RuleAssembly here and ModuleDescription in
            // IsEdesignModuleDescriptionInstalled. The display name and path are the same kind of
            // input for both.
            var installationArtefact = new EdesignArtefact(Evberen.Edesign.ModuleRepository.ValviliaInstallation.ArtefactType.RuleAssembly)
            {
                DisplayName = displayName,
                TargetRepositoryPath = targetRepositoryPath,
            };

            // Returns the artefact's own answer directly, without the determine-then-read pattern
            // used for Library and DeviceDescription.
            return installationArtefact.IsInstalled();

        }

        /// <summary>
        /// Installes an edesign module description.
        /// </summary>
        /// <param name="filePath">The file path of the edesign rule module description to install.</param>
        /// <param name="targetRepositoryPath">The target repository path to install to.</param>
        /// <returns>A result as described in IRemotingResult.</returns>
        public Valvilia.Common.RemotingTypes.IRemotingResult InstallEdesignModuleDescription(string filePath, string targetRepositoryPath)
        {
            // The module description file path is stored like every other install argument.
            RepositoryActionEvents.PrepareInstall(filePath, targetRepositoryPath, null);
            // InstallEdesignModuleDescription selects this install among all those sharing
            // PrepareInstall.
            RepositoryActionEvents.Set(RepositoryActions.InstallEdesignModuleDescription);

            // Waits for the module description install to report finished.
            RepositoryActionEvents.WaitRepositoryActionFinished();

            // Returns the shared last result after the wait.
            return RepositoryActionEvents.LastRepositoryActionResult;

        }

        /// <summary>
        /// Uninstalles an edesign module description.
        /// </summary>
        /// <param name="displayName">The display name to identify the edesign module description to remove.</param>
        /// <param name="targetRepositoryPath">The target repository path.</param>
        /// <returns>A result as described in IRemotingResult.</returns>
        public Valvilia.Common.RemotingTypes.IRemotingResult UninstallEdesignModuleDescription(string displayName, string targetRepositoryPath)
        {
            // Stores the module description's display name as the identifier to remove.
            RepositoryActionEvents.PrepareUninstall(displayName, targetRepositoryPath, null);
            // Signals removal of the edesign module description.
            RepositoryActionEvents.Set(RepositoryActions.UninstallEdesignModuleDescription);

            // Blocks the caller until the removal reports finished.
            RepositoryActionEvents.WaitRepositoryActionFinished();

            // Returns the shared last result.
            return RepositoryActionEvents.LastRepositoryActionResult;
        }

        /// <summary>
        /// Determines whether an edesign module description is installed or not.
        /// </summary>
        /// <param name="displayName">The display name of the edesign module description to determine.</param>
        /// <param name="targetRepositoryPath">The target repository path.</param>
        /// <returns>true on success.</returns>
        public bool IsEdesignModuleDescriptionInstalled(string displayName, string targetRepositoryPath)
        {
            // ModuleDescription is passed to the constructor so the check targets module
            // descriptions rather than rule assemblies.
            var installationArtefact = new EdesignArtefact(Evberen.Edesign.ModuleRepository.ValviliaInstallation.ArtefactType.ModuleDescription)
            {
                DisplayName = displayName,
                TargetRepositoryPath = targetRepositoryPath,
            };

            // Returns the installed flag from a single-use artefact object.
            return installationArtefact.IsInstalled();

        }

        #endregion

        #region Message Events

        /// <summary>
        /// Static backing field: a handler added through any RepositoryService instance lands in
        /// this one list, and the static Fire methods read from it.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.Error_Message Error_Message_Event;

        /// <summary>
        /// Public instance event whose add and remove forward to the static field. A subscriber
        /// sees the same handlers whichever instance or remoting proxy it subscribed through.
        /// </summary>
        public event Valvilia.Common.RemotingTypes.Error_Message Error_Message
        {
            // Adding the same handler twice makes it run twice each time the message is fired.
            add { Error_Message_Event += value; }
            // Removing a handler that was never added leaves the list unchanged and throws
            // nothing. Removing the last handler sets the field back to null.
            remove { Error_Message_Event -= value; }
        }

        /// <summary>
        /// Backs the keyed error message. Its Fire method passes the message text, a message key
        /// and the argument array.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.Error_Message_MessageKey_MessageArguments Error_Message_MessageKey_MessageArguments_Event;

        /// <summary>
        /// Forwards to the static field, so subscriptions outlive the instance used to make them.
        /// </summary>
        public event Valvilia.Common.RemotingTypes.Error_Message_MessageKey_MessageArguments Error_Message_MessageKey_MessageArguments
        {
            add { Error_Message_MessageKey_MessageArguments_Event += value; }
            remove { Error_Message_MessageKey_MessageArguments_Event -= value; }
        }

        /// <summary>
        /// Carries a details click handler and its EventArgs along with the message, so the
        /// subscriber receives the delegate to call for details.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_Event;

        /// <summary>
        /// Subscribing here and through any other instance adds to the same static list.
        /// </summary>
        public event Valvilia.Common.RemotingTypes.ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs
        {
            add { ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_Event += value; }
            remove { ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_Event -= value; }
        }

        /// <summary>
        /// The keyed form of the error-with-details message, which adds a message key and arguments
        /// to the details pair.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event;

        public event Valvilia.Common.RemotingTypes.ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments
        {
            add { ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event += value; }
            remove { ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event -= value; }
        }

        /// <summary>
        /// Backs the plain information message, raised with only its text.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.Information_Message Information_Message_Event;

        public event Valvilia.Common.RemotingTypes.Information_Message Information_Message
        {
            add { Information_Message_Event += value; }
            remove { Information_Message_Event -= value; }
        }

        /// <summary>
        /// Keyed information message carrying a message key and an argument array.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.Information_Message_MessageKey_MessageArguments Information_Message_MessageKey_MessageArguments_Event;

        public event Valvilia.Common.RemotingTypes.Information_Message_MessageKey_MessageArguments Information_Message_MessageKey_MessageArguments
        {
            add { Information_Message_MessageKey_MessageArguments_Event += value; }
            remove { Information_Message_MessageKey_MessageArguments_Event -= value; }
        }

        /// <summary>
        /// Information message that also hands the subscriber a details click handler and its args.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_Event;

        public event Valvilia.Common.RemotingTypes.InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs
        {
            add { InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_Event += value; }
            remove { InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_Event -= value; }
        }

        /// <summary>
        /// Keyed information-with-details message, combining the details pair with a key and
        /// arguments.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event;

        public event Valvilia.Common.RemotingTypes.InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments
        {
            add { InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event += value; }
            remove { InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event -= value; }
        }

        /// <summary>
        /// The multiple-choice prompt delegate returns an int, which its Fire method returns to the
        /// caller unchanged.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.MultipleChoicePrompt_Message_Options_InitialSelection_Cancellable_MessageKey_MessageArguments MultipleChoicePrompt_Message_Options_InitialSelection_Cancellable_MessageKey_MessageArguments_Event;

        /// <summary>
        /// Whoever answers multiple-choice prompts must subscribe here before one is fired.
        /// </summary>
        public event Valvilia.Common.RemotingTypes.MultipleChoicePrompt_Message_Options_InitialSelection_Cancellable_MessageKey_MessageArguments MultipleChoicePrompt_Message_Options_InitialSelection_Cancellable_MessageKey_MessageArguments
        {
            add { MultipleChoicePrompt_Message_Options_InitialSelection_Cancellable_MessageKey_MessageArguments_Event += value; }
            remove { MultipleChoicePrompt_Message_Options_InitialSelection_Cancellable_MessageKey_MessageArguments_Event -= value; }
        }

        /// <summary>
        /// Multiple-choice prompt that adds a details click handler. It also returns an int from
        /// the subscriber.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.MultipleChoicePromptWithDetails_Message_Options_InitialSelection_Cancellable_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments MultipleChoicePromptWithDetails_Message_Options_InitialSelection_Cancellable_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event;

        public event Valvilia.Common.RemotingTypes.MultipleChoicePromptWithDetails_Message_Options_InitialSelection_Cancellable_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments MultipleChoicePromptWithDetails_Message_Options_InitialSelection_Cancellable_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments
        {
            add { MultipleChoicePromptWithDetails_Message_Options_InitialSelection_Cancellable_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event += value; }
            remove { MultipleChoicePromptWithDetails_Message_Options_InitialSelection_Cancellable_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event -= value; }
        }

        /// <summary>
        /// The first of the PromptResult-returning prompts. The value a subscriber returns becomes
        /// the Fire method's return value.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.Prompt_Message_Choice_DefaultResult Prompt_Message_Choice_DefaultResult_Event;

        /// <summary>
        /// Remote dialog hosts subscribe here to answer simple prompts.
        /// </summary>
        public event Valvilia.Common.RemotingTypes.Prompt_Message_Choice_DefaultResult Prompt_Message_Choice_DefaultResult
        {
            add { Prompt_Message_Choice_DefaultResult_Event += value; }
            remove { Prompt_Message_Choice_DefaultResult_Event -= value; }
        }

        /// <summary>
        /// Keyed variant of the simple prompt, also returning PromptResult.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.Prompt_Message_Choice_DefaultResult_MessageKey_MessageArguments Prompt_Message_Choice_DefaultResult_MessageKey_MessageArguments_Event;

        public event Valvilia.Common.RemotingTypes.Prompt_Message_Choice_DefaultResult_MessageKey_MessageArguments Prompt_Message_Choice_DefaultResult_MessageKey_MessageArguments
        {
            add { Prompt_Message_Choice_DefaultResult_MessageKey_MessageArguments_Event += value; }
            remove { Prompt_Message_Choice_DefaultResult_MessageKey_MessageArguments_Event -= value; }
        }

        /// <summary>
        /// Prompt that carries store-result text and a stored-result key next to the choice and
        /// default result.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_Event;

        public event Valvilia.Common.RemotingTypes.Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey
        {
            add { Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_Event += value; }
            remove { Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_Event -= value; }
        }

        /// <summary>
        /// Keyed variant of the stored-result prompt.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_MessageKey_MessageArguments Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_MessageKey_MessageArguments_Event;

        public event Valvilia.Common.RemotingTypes.Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_MessageKey_MessageArguments Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_MessageKey_MessageArguments
        {
            add { Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_MessageKey_MessageArguments_Event += value; }
            remove { Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_MessageKey_MessageArguments_Event -= value; }
        }

        /// <summary>
        /// Item prompt whose delegate has an out bool[] selection, so the subscriber reports which
        /// items were chosen.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.Prompt_Message_Items_Choice_DefaultResult_Selection Prompt_Message_Items_Choice_DefaultResult_Selection_Event;

        public event Valvilia.Common.RemotingTypes.Prompt_Message_Items_Choice_DefaultResult_Selection Prompt_Message_Items_Choice_DefaultResult_Selection
        {
            add { Prompt_Message_Items_Choice_DefaultResult_Selection_Event += value; }
            remove { Prompt_Message_Items_Choice_DefaultResult_Selection_Event -= value; }
        }

        /// <summary>
        /// Keyed item prompt, with the same out selection as the plain form.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.Prompt_Message_Items_Choice_DefaultResult_Selection_MessageKey_MessageArguments Prompt_Message_Items_Choice_DefaultResult_Selection_MessageKey_MessageArguments_Event;

        public event Valvilia.Common.RemotingTypes.Prompt_Message_Items_Choice_DefaultResult_Selection_MessageKey_MessageArguments Prompt_Message_Items_Choice_DefaultResult_Selection_MessageKey_MessageArguments
        {
            add { Prompt_Message_Items_Choice_DefaultResult_Selection_MessageKey_MessageArguments_Event += value; }
            remove { Prompt_Message_Items_Choice_DefaultResult_Selection_MessageKey_MessageArguments_Event -= value; }
        }

        /// <summary>
        /// Prompt that also carries a details click handler and its args.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_Event;

        public event Valvilia.Common.RemotingTypes.PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs
        {
            add { PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_Event += value; }
            remove { PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_Event -= value; }
        }

        /// <summary>
        /// Keyed variant of the prompt with details.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event;

        public event Valvilia.Common.RemotingTypes.PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments
        {
            add { PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event += value; }
            remove { PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event -= value; }
        }

        /// <summary>
        /// Prompt with both the stored-result pair and the details pair.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_Event;

        public event Valvilia.Common.RemotingTypes.PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs
        {
            add { PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_Event += value; }
            remove { PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_Event -= value; }
        }

        /// <summary>
        /// The most complete prompt form: stored result, details and message key with arguments.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event;

        public event Valvilia.Common.RemotingTypes.PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments
        {
            add { PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event += value; }
            remove { PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event -= value; }
        }

        /// <summary>
        /// Item prompt with details, returning PromptResult and filling the out selection.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_Event;

        public event Valvilia.Common.RemotingTypes.PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs
        {
            add { PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_Event += value; }
            remove { PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_Event -= value; }
        }

        /// <summary>
        /// Keyed item prompt with details.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event;

        public event Valvilia.Common.RemotingTypes.PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments
        {
            add { PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event += value; }
            remove { PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event -= value; }
        }

        /// <summary>
        /// The only event here whose payload is just a stored-result key.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.ResetStoredResult_StoredResultKey ResetStoredResult_StoredResultKey_Event;

        /// <summary>
        /// Lets subscribers react when a stored prompt answer is reset.
        /// </summary>
        public event Valvilia.Common.RemotingTypes.ResetStoredResult_StoredResultKey ResetStoredResult_StoredResultKey
        {
            add { ResetStoredResult_StoredResultKey_Event += value; }
            remove { ResetStoredResult_StoredResultKey_Event -= value; }
        }

        /// <summary>
        /// Backs the plain warning message.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.Warning_Message Warning_Message_Event;

        public event Valvilia.Common.RemotingTypes.Warning_Message Warning_Message
        {
            add { Warning_Message_Event += value; }
            remove { Warning_Message_Event -= value; }
        }

        /// <summary>
        /// Keyed warning message with a key and argument array.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.Warning_Message_MessageKey_MessageArguments Warning_Message_MessageKey_MessageArguments_Event;

        public event Valvilia.Common.RemotingTypes.Warning_Message_MessageKey_MessageArguments Warning_Message_MessageKey_MessageArguments
        {
            add { Warning_Message_MessageKey_MessageArguments_Event += value; }
            remove { Warning_Message_MessageKey_MessageArguments_Event -= value; }
        }

        /// <summary>
        /// Warning that also hands over a details click handler and its args.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_Event;

        public event Valvilia.Common.RemotingTypes.WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs
        {
            add { WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_Event += value; }
            remove { WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_Event -= value; }
        }

        /// <summary>
        /// Keyed warning with details, the last of the message events.
        /// </summary>
        private static event Valvilia.Common.RemotingTypes.WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event;

        public event Valvilia.Common.RemotingTypes.WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments
        {
            add { WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event += value; }
            remove { WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event -= value; }
        }

        #endregion

        #region Fire Methods

        /// <summary>
        /// The Fire methods raise dialogs on whatever client subscribed. A message with no
        /// subscriber is dropped; a prompt needs a handler already attached, because invoking an
        /// event with no subscribers throws a NullReferenceException.
        /// </summary>
        public static void Fire_Error_Message(string stMessage)
        {
            // The ?. operator reads the field once and skips the call when it is null, so an error
            // raised with no subscriber is simply lost. With several subscribers, each receives
            // the message in the order it subscribed.
            Error_Message_Event?.Invoke(stMessage);
        }

        public static void Fire_Error_Message_MessageKey_MessageArguments(string stMessage, string stMessageKey, params object[] messageArguments)
        {
            // messageArguments is params: a call with only a message and key passes an empty
            // array, while one with two trailing values, such as 3 and a string, passes a
            // two-element array to every handler.
            Error_Message_MessageKey_MessageArguments_Event?.Invoke(stMessage, stMessageKey, messageArguments);
        }

        public static void Fire_ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            // The details handler and args are only forwarded. This method never invokes
            // detailsClickHandler itself.
            ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_Event?.Invoke(stMessage, detailsClickHandler, detailsClickArgs);
        }

        public static void Fire_ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            // Same null-checked forwarding as the other error messages. If a handler throws, later
            // handlers do not run and the exception reaches the caller of this method.
            ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event?.Invoke(stMessage, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
        }

        public static void Fire_Information_Message(string stMessage)
        {
            // An information message with no subscriber does nothing, just like the error and
            // warning messages.
            Information_Message_Event?.Invoke(stMessage);
        }

        public static void Fire_Information_Message_MessageKey_MessageArguments(string stMessage, string stMessageKey, params object[] messageArguments)
        {
            // Forwards the key and arguments unchanged to every subscribed handler.
            Information_Message_MessageKey_MessageArguments_Event?.Invoke(stMessage, stMessageKey, messageArguments);
        }

        public static void Fire_InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            // The details pair passes straight through to the subscriber.
            InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_Event?.Invoke(stMessage, detailsClickHandler, detailsClickArgs);
        }

        public static void Fire_InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            // The keyed information-with-details message, also null-checked.
            InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event?.Invoke(stMessage, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
        }

        public static int Fire_MultipleChoicePrompt_Message_Options_InitialSelection_Cancellable_MessageKey_MessageArguments(string stMessage, string[] options, int nInitialSelection, bool bCancellable, string stMessageKey, params object[] messageArguments)
        {
            // If two clients subscribed and the first returns 2 while the second returns 0, this
            // returns 0. A multicast delegate yields the last handler's return value and drops the
            // earlier one.
            return MultipleChoicePrompt_Message_Options_InitialSelection_Cancellable_MessageKey_MessageArguments_Event.Invoke(stMessage, options, nInitialSelection, bCancellable, stMessageKey, messageArguments);
        }

        public static int Fire_MultipleChoicePromptWithDetails_Message_Options_InitialSelection_Cancellable_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, string[] options, int nInitialSelection, bool bCancellable, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            // nInitialSelection and bCancellable are only forwarded, with no check against
            // options.Length, so an initial selection of 5 with three options reaches the handler
            // as 5.
            return MultipleChoicePromptWithDetails_Message_Options_InitialSelection_Cancellable_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event.Invoke(stMessage, options, nInitialSelection, bCancellable, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
        }

        public static PromptResult Fire_Prompt_Message_Choice_DefaultResult(string stMessage, PromptChoice choice, PromptResult defaultResult)
        {
            // Returns the PromptResult of the last subscribed handler. defaultResult is only
            // forwarded for the handler to use, and this method never returns it on its own.
            return Prompt_Message_Choice_DefaultResult_Event.Invoke(stMessage, choice, defaultResult);
        }

        public static PromptResult Fire_Prompt_Message_Choice_DefaultResult_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, string stMessageKey, params object[] messageArguments)
        {
            // The same last-handler-wins result as the unkeyed prompt, with the key and arguments
            // passed through.
            return Prompt_Message_Choice_DefaultResult_MessageKey_MessageArguments_Event.Invoke(stMessage, choice, defaultResult, stMessageKey, messageArguments);
        }

        public static PromptResult Fire_Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey)
        {
            // stStoreResultText and stStoredResultKey are passed to the handler untouched.
            // Fire_ResetStoredResult_StoredResultKey takes a key string of the same kind.
            return Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_Event.Invoke(stMessage, choice, defaultResult, stStoreResultText, stStoredResultKey);
        }

        public static PromptResult Fire_Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, string stMessageKey, params object[] messageArguments)
        {
            // Keyed stored-result prompt. Its return value again comes from the last handler.
            return Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_MessageKey_MessageArguments_Event.Invoke(stMessage, choice, defaultResult, stStoreResultText, stStoredResultKey, stMessageKey, messageArguments);
        }

        public static PromptResult Fire_Prompt_Message_Items_Choice_DefaultResult_Selection(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection)
        {
            // selection is an out parameter filled by the handler. With several handlers each
            // writes it in turn, so the caller sees the last handler's array alongside that
            // handler's PromptResult.
            return Prompt_Message_Items_Choice_DefaultResult_Selection_Event.Invoke(stMessage, items, choice, defaultResult, out selection);
        }

        public static PromptResult Fire_Prompt_Message_Items_Choice_DefaultResult_Selection_MessageKey_MessageArguments(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, string stMessageKey, params object[] messageArguments)
        {
            // Same out-selection behaviour as the unkeyed item prompt, with the key and arguments
            // added.
            return Prompt_Message_Items_Choice_DefaultResult_Selection_MessageKey_MessageArguments_Event.Invoke(stMessage, items, choice, defaultResult, out selection, stMessageKey, messageArguments);
        }

        public static PromptResult Fire_PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs(string stMessage, PromptChoice choice, PromptResult defaultResult, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            // The details pair is forwarded and the last handler's PromptResult is returned.
            return PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_Event.Invoke(stMessage, choice, defaultResult, detailsClickHandler, detailsClickArgs);
        }

        public static PromptResult Fire_PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            // Keyed prompt with details. Any exception thrown by a handler propagates out of this
            // call.
            return PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event.Invoke(stMessage, choice, defaultResult, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
        }

        public static PromptResult Fire_PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            // Stored-result prompt with details. The result comes from the last subscribed
            // handler.
            return PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_Event.Invoke(stMessage, choice, defaultResult, stStoreResultText, stStoredResultKey, detailsClickHandler, detailsClickArgs);
        }

        public static PromptResult Fire_PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            // The fullest prompt form, forwarding every argument in the order the delegate
            // declares.
            return PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event.Invoke(stMessage, choice, defaultResult, stStoreResultText, stStoredResultKey, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
        }

        public static PromptResult Fire_PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            // Item prompt with details. selection and the return value both come from the last
            // handler that ran.
            return PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_Event.Invoke(stMessage, items, choice, defaultResult, out selection, detailsClickHandler, detailsClickArgs);
        }

        public static PromptResult Fire_PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            // Keyed item prompt with details, the last of the value-returning Fire methods.
            return PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event.Invoke(stMessage, items, choice, defaultResult, out selection, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
        }

        public static void Fire_ResetStoredResult_StoredResultKey(string stStoredResultKey)
        {
            // Null-checked like the message methods, so resetting a stored result with no
            // subscriber does nothing.
            ResetStoredResult_StoredResultKey_Event?.Invoke(stStoredResultKey);
        }

        public static void Fire_Warning_Message(string stMessage)
        {
            // A warning with no subscriber is dropped without error.
            Warning_Message_Event?.Invoke(stMessage);
        }

        public static void Fire_Warning_Message_MessageKey_MessageArguments(string stMessage, string stMessageKey, params object[] messageArguments)
        {
            // Forwards the warning key and arguments to every handler in subscription order.
            Warning_Message_MessageKey_MessageArguments_Event?.Invoke(stMessage, stMessageKey, messageArguments);
        }

        public static void Fire_WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            // Passes the details handler and args on without calling them.
            WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_Event?.Invoke(stMessage, detailsClickHandler, detailsClickArgs);
        }

        public static void Fire_WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            // Keyed warning with details, forwarded only when at least one handler is attached.
            WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments_Event?.Invoke(stMessage, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
        }

        #endregion
    }
}
