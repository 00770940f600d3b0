/*
 * Declares the contract between the repository service and its callers. Callers install, uninstall
 * and query five kinds of artifacts, and each call names a target repository path. The service
 * sends messages and prompts back through 27 events, and each event's delegate type has the same
 * name as the event. Every such name spells out the handler's parameters in order, and a
 * RepositoryServiceServerMessageSink subclass answers the matching calls on the caller's side.
 * PromptChoice and PromptResult are the enums those prompts pass and return.
 */
namespace Valvilia.Common.RemotingTypes
{
    /// <summary>
    /// Values are implicit, 0 to 5 in declaration order, so both ends of a call must be built from
    /// the same member order or a choice will be read as a different one.
    /// </summary>
    public enum PromptChoice
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel,
        RetryCancel,
        AbortRetryIgnore
    }

    /// <summary>
    /// Values are implicit, 0 to 6, and there is no "none" member, so an unassigned PromptResult
    /// reads as OK.
    /// </summary>
    public enum PromptResult
    {
        OK,
        Cancel,
        Yes,
        No,
        Retry,
        Abort,
        Ignore
    }

    /// <summary>
    /// Outcome and exception are read-only through this interface, while the device ID and display
    /// name can be set by whoever holds the result; RemotingResult implements all four with public
    /// setters.
    /// </summary>
    public interface IRemotingResult
    {
        RepositoryActionResult RepositoryActionResult { get; }
        System.Exception Exception { get; }
        string DeviceID { get; set; }
        string DisplayName { get; set; }
    }

    /// <summary>
    /// Each artifact family follows one pattern: Install takes a file path, Uninstall takes an
    /// identifier or display name, and an Is…Installed query takes the same key. All of them work
    /// against the repository named by targetRepositoryPath.
    /// </summary>
    public interface IRepositoryService
    {
        /// <summary>
        /// Install and Uninstall report through IRemotingResult, so a failure can come back as a
        /// Failed result carrying its exception instead of a thrown one.
        /// </summary>
        IRemotingResult InstallLibrary(string filePath, string targetRepositoryPath);
        IRemotingResult UninstallLibrary(string libraryId, string targetRepositoryPath);
        /// <summary>
        /// The Is…Installed queries return a bare bool, so they carry no device ID, display name or
        /// exception back to the caller.
        /// </summary>
        bool IsLibraryInstalled(string libraryId, string targetRepositoryPath);

        IRemotingResult InstallDeviceDescription(string filePath, string targetRepositoryPath);
        IRemotingResult UninstallDeviceDescription(string deviceId, string targetRepositoryPath);
        bool IsDeviceDescriptionInstalled(string deviceId, string targetRepositoryPath);

        /// <summary>
        /// The rule-assembly and module-description families are keyed by display name, not by an
        /// ID as libraries and device descriptions are.
        /// </summary>
        IRemotingResult InstallEdesignRuleAssembly(string filePath, string targetRepositoryPath);
        IRemotingResult UninstallEdesignRuleAssembly(string displayName, string targetRepositoryPath);
        bool IsEdesignRuleAssemblyInstalled(string displayName, string targetRepositoryPath);

        IRemotingResult InstallEdesignModuleDescription(string filePath, string targetRepositoryPath);
        IRemotingResult UninstallEdesignModuleDescription(string displayName, string targetRepositoryPath);
        bool IsEdesignModuleDescriptionInstalled(string displayName, string targetRepositoryPath);

        /// <summary>
        /// Smart templates come in three kinds, module, plugin and common, and each kind has its
        /// own install, uninstall and query method.
        /// </summary>
        IRemotingResult InstallSmartTemplateModule(string filePath, string targetRepositoryPath);
        IRemotingResult InstallSmartTemplatePlugin(string filePath, string targetRepositoryPath);
        IRemotingResult InstallSmartTemplateCommon(string filePath, string targetRepositoryPath);
        IRemotingResult UninstallSmartTemplateModule(string displayName, string targetRepositoryPath);
        IRemotingResult UninstallSmartTemplatePlugin(string displayName, string targetRepositoryPath);
        IRemotingResult UninstallSmartTemplateCommon(string displayName, string targetRepositoryPath);
        bool IsSmartTemplateModuleInstalled(string displayName, string targetRepositoryPath);
        bool IsSmartTemplatePluginInstalled(string displayName, string targetRepositoryPath);
        bool IsSmartTemplateCommonInstalled(string displayName, string targetRepositoryPath);

        /// <summary>
        /// Most message kinds come in two forms, and the second adds a message key and a params
        /// argument array after the text.
        /// </summary>
        event Error_Message Error_Message;
        event Error_Message_MessageKey_MessageArguments Error_Message_MessageKey_MessageArguments;
        event ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs;
        event ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments;
        event Information_Message Information_Message;
        event Information_Message_MessageKey_MessageArguments Information_Message_MessageKey_MessageArguments;
        event InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs;
        event InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments;
        /// <summary>
        /// These two events return an int, and the prompt events below return a PromptResult. When
        /// several handlers are attached, invoking a multicast delegate yields only the last
        /// handler's return value.
        /// </summary>
        event MultipleChoicePrompt_Message_Options_InitialSelection_Cancellable_MessageKey_MessageArguments MultipleChoicePrompt_Message_Options_InitialSelection_Cancellable_MessageKey_MessageArguments;
        event MultipleChoicePromptWithDetails_Message_Options_InitialSelection_Cancellable_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments MultipleChoicePromptWithDetails_Message_Options_InitialSelection_Cancellable_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments;
        event Prompt_Message_Choice_DefaultResult Prompt_Message_Choice_DefaultResult;
        event Prompt_Message_Choice_DefaultResult_MessageKey_MessageArguments Prompt_Message_Choice_DefaultResult_MessageKey_MessageArguments;
        event Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey;
        event Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_MessageKey_MessageArguments Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_MessageKey_MessageArguments;
        /// <summary>
        /// The Items variants return the user's picks through an out bool[] named selection, so
        /// every handler must assign it.
        /// </summary>
        event Prompt_Message_Items_Choice_DefaultResult_Selection Prompt_Message_Items_Choice_DefaultResult_Selection;
        event Prompt_Message_Items_Choice_DefaultResult_Selection_MessageKey_MessageArguments Prompt_Message_Items_Choice_DefaultResult_Selection_MessageKey_MessageArguments;
        event PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs;
        event PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments;
        event PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs;
        event PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments;
        event PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs;
        event PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments;
        /// <summary>
        /// Takes the same key string that the StoreResultText prompts receive as stStoredResultKey.
        /// </summary>
        event ResetStoredResult_StoredResultKey ResetStoredResult_StoredResultKey;
        event Warning_Message Warning_Message;
        event Warning_Message_MessageKey_MessageArguments Warning_Message_MessageKey_MessageArguments;
        event WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs;
        event WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments;
    }
}
