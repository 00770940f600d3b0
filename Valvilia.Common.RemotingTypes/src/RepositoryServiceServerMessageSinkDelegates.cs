/*
 * Declares the 27 delegate types behind the IRepositoryService events. Each type name spells out
 * its parameter list in order, and each signature matches, parameter for parameter, the On and
 * Fire_ pair with the same suffix in RepositoryServiceServerMessageSink. A handler built for one
 * of these delegates can therefore forward its arguments directly to the sink's Fire_ method.
 */
using System;

namespace Valvilia.Common.RemotingTypes
{
    /// <summary>
    /// The WithDetails shapes add an EventHandler and its EventArgs after the message, and the
    /// longer form then appends the key and params arguments.
    /// </summary>
    public delegate void ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
    public delegate void ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
    /// <summary>
    /// The plain shapes take only the message text, and their _MessageKey_MessageArguments twins
    /// add a key and a params array as the last parameters.
    /// </summary>
    public delegate void Error_Message(string stMessage);
    public delegate void Error_Message_MessageKey_MessageArguments(string stMessage, string stMessageKey, params object[] messageArguments);
    public delegate void InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
    public delegate void InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
    public delegate void Information_Message(string stMessage);
    public delegate void Information_Message_MessageKey_MessageArguments(string stMessage, string stMessageKey, params object[] messageArguments);
    /// <summary>
    /// Only the two multiple-choice delegates return int; when several handlers are attached,
    /// invoking the event yields the last handler's value.
    /// </summary>
    public delegate int MultipleChoicePromptWithDetails_Message_Options_InitialSelection_Cancellable_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, string[] options, int nInitialSelection, bool bCancellable, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
    public delegate int MultipleChoicePrompt_Message_Options_InitialSelection_Cancellable_MessageKey_MessageArguments(string stMessage, string[] options, int nInitialSelection, bool bCancellable, string stMessageKey, params object[] messageArguments);
    /// <summary>
    /// These return PromptResult and take the PromptChoice and a default PromptResult right after
    /// the message.
    /// </summary>
    public delegate PromptResult PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs(string stMessage, PromptChoice choice, PromptResult defaultResult, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
    public delegate PromptResult PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
    public delegate PromptResult PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
    public delegate PromptResult PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
    /// <summary>
    /// The Items shapes put out bool[] selection before the details pair and any key or arguments,
    /// because params must come last. Every handler must assign selection before it returns.
    /// </summary>
    public delegate PromptResult PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
    public delegate PromptResult PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
    /// <summary>
    /// This is the smallest prompt shape, with a message, a choice and a default, and the other
    /// prompt delegates extend it.
    /// </summary>
    public delegate PromptResult Prompt_Message_Choice_DefaultResult(string stMessage, PromptChoice choice, PromptResult defaultResult);
    public delegate PromptResult Prompt_Message_Choice_DefaultResult_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, string stMessageKey, params object[] messageArguments);
    /// <summary>
    /// The StoreResultText shapes add two strings, a text and a key, and
    /// ResetStoredResult_StoredResultKey takes the same key.
    /// </summary>
    public delegate PromptResult Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey);
    public delegate PromptResult Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, string stMessageKey, params object[] messageArguments);
    public delegate PromptResult Prompt_Message_Items_Choice_DefaultResult_Selection(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection);
    public delegate PromptResult Prompt_Message_Items_Choice_DefaultResult_Selection_MessageKey_MessageArguments(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, string stMessageKey, params object[] messageArguments);
    /// <summary>
    /// This is the only delegate whose single parameter is the stored-result key rather than a
    /// message.
    /// </summary>
    public delegate void ResetStoredResult_StoredResultKey(string stStoredResultKey);
    /// <summary>
    /// The Warning shapes mirror the Error and Information ones exactly, so one handler method can
    /// often serve all three.
    /// </summary>
    public delegate void Warning_Message(string stMessage);
    public delegate void Warning_Message_MessageKey_MessageArguments(string stMessage, string stMessageKey, params object[] messageArguments);
    public delegate void WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
    /// <summary>
    /// This last delegate matches OnWarningWithDetails_…_MessageKey_MessageArguments parameter for
    /// parameter.
    /// </summary>
    public delegate void WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
}
