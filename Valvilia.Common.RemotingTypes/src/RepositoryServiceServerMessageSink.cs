/*
 * Receives messages and prompts by reference over remoting and hands each one to a subclass. A
 * caller invokes a public Fire_ method, and that method forwards its arguments unchanged to the
 * protected abstract On method with the same suffix. Any return value or out selection array
 * travels back the same way. The 27 method pairs match, name for name, the 27 events of
 * IRepositoryService and the 27 delegate types. The class keeps no state of its own, so every
 * behaviour comes from the subclass's overrides.
 */
using System;

namespace Valvilia.Common.RemotingTypes
{
    /// <summary>
    /// Deriving from MarshalByRefObject means remote callers get a proxy, and each Fire_ call runs
    /// in the process that created the concrete sink. A subclass must override all 27 On methods
    /// before it can be instantiated.
    /// </summary>
    public abstract class RepositoryServiceServerMessageSink : MarshalByRefObject
    {
        /// <summary>
        /// On methods are protected, so outside code reaches them only through the Fire_ method of
        /// the same suffix.
        /// </summary>
        protected abstract void OnError_Message(string stMessage);
        /// <summary>
        /// In the MessageKey variants, messageArguments arrives as an array. It is empty when the
        /// caller supplied no extra arguments, but it can be null if a caller passes null
        /// explicitly.
        /// </summary>
        protected abstract void OnError_Message_MessageKey_MessageArguments(string stMessage, string stMessageKey, params object[] messageArguments);
        /// <summary>
        /// The details handler and its EventArgs travel as a pair, and nothing here invokes the
        /// handler; doing so is left to the override.
        /// </summary>
        protected abstract void OnErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
        protected abstract void OnErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
        protected abstract void OnInformation_Message(string stMessage);
        protected abstract void OnInformation_Message_MessageKey_MessageArguments(string stMessage, string stMessageKey, params object[] messageArguments);
        protected abstract void OnInformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
        protected abstract void OnInformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
        /// <summary>
        /// The returned int is whatever the override decides, and nothing here checks it against
        /// options.Length, nInitialSelection or bCancellable.
        /// </summary>
        protected abstract int OnMultipleChoicePrompt_Message_Options_InitialSelection_Cancellable_MessageKey_MessageArguments(string stMessage, string[] options, int nInitialSelection, bool bCancellable, string stMessageKey, params object[] messageArguments);
        protected abstract int OnMultipleChoicePromptWithDetails_Message_Options_InitialSelection_Cancellable_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, string[] options, int nInitialSelection, bool bCancellable, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
        /// <summary>
        /// Nothing here checks that defaultResult belongs to the buttons implied by choice; for
        /// example, YesNo with a default of OK reaches the override unchanged.
        /// </summary>
        protected abstract PromptResult OnPrompt_Message_Choice_DefaultResult(string stMessage, PromptChoice choice, PromptResult defaultResult);
        protected abstract PromptResult OnPrompt_Message_Choice_DefaultResult_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, string stMessageKey, params object[] messageArguments);
        /// <summary>
        /// stStoreResultText and stStoredResultKey are passed through as plain strings;
        /// OnResetStoredResult_StoredResultKey receives the same kind of key.
        /// </summary>
        protected abstract PromptResult OnPrompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey);
        protected abstract PromptResult OnPrompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, string stMessageKey, params object[] messageArguments);
        /// <summary>
        /// The override must assign selection before it returns, because C# requires every out
        /// parameter to be set. Its length is not checked against items.Length.
        /// </summary>
        protected abstract PromptResult OnPrompt_Message_Items_Choice_DefaultResult_Selection(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection);
        protected abstract PromptResult OnPrompt_Message_Items_Choice_DefaultResult_Selection_MessageKey_MessageArguments(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, string stMessageKey, params object[] messageArguments);
        protected abstract PromptResult OnPromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs(string stMessage, PromptChoice choice, PromptResult defaultResult, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
        protected abstract PromptResult OnPromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
        protected abstract PromptResult OnPromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
        protected abstract PromptResult OnPromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
        protected abstract PromptResult OnPromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
        protected abstract PromptResult OnPromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
        /// <summary>
        /// Returns nothing, so the caller learns nothing back from a reset apart from an exception.
        /// </summary>
        protected abstract void OnResetStoredResult_StoredResultKey(string stStoredResultKey);
        /// <summary>
        /// The Warning group mirrors the Error and Information groups parameter for parameter, and
        /// only the severity in the name differs.
        /// </summary>
        protected abstract void OnWarning_Message(string stMessage);
        protected abstract void OnWarning_Message_MessageKey_MessageArguments(string stMessage, string stMessageKey, params object[] messageArguments);
        protected abstract void OnWarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
        protected abstract void OnWarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);

        /// <summary>
        /// No Fire_ method validates its arguments or catches anything, so an exception thrown by
        /// an override propagates straight back to whoever called Fire_.
        /// </summary>
        public void Fire_Error_Message(string stMessage)
        {
            OnError_Message(stMessage);
        }

        /// <summary>
        /// messageArguments is already an object[], so passing it to the params parameter hands
        /// over the same array instead of wrapping it. For example, Fire_…("m", "k", 1, 2) reaches
        /// the override as an array of length 2, not as a one-element array that holds an array.
        /// </summary>
        public void Fire_Error_Message_MessageKey_MessageArguments(string stMessage, string stMessageKey, params object[] messageArguments)
        {
            OnError_Message_MessageKey_MessageArguments(stMessage, stMessageKey, messageArguments);
        }

        /// <summary>
        /// The details handler is forwarded as received, so the override gets the same delegate the
        /// caller passed in.
        /// </summary>
        public void Fire_ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            OnErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs(stMessage, detailsClickHandler, detailsClickArgs);
        }

        public void Fire_ErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            OnErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(stMessage, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
        }

        /// <summary>
        /// This forwarding pattern is shared by every Fire_/On pair, so a new message kind needs a
        /// new abstract On method, a public Fire_ forwarder, a delegate and an IRepositoryService
        /// event, all named alike.
        /// </summary>
        public void Fire_Information_Message(string stMessage)
        {
            OnInformation_Message(stMessage);
        }

        /// <summary>
        /// The empty-array and null rules described for messageArguments apply to every MessageKey
        /// forwarder here.
        /// </summary>
        public void Fire_Information_Message_MessageKey_MessageArguments(string stMessage, string stMessageKey, params object[] messageArguments)
        {
            OnInformation_Message_MessageKey_MessageArguments(stMessage, stMessageKey, messageArguments);
        }

        public void Fire_InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            OnInformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs(stMessage, detailsClickHandler, detailsClickArgs);
        }

        public void Fire_InformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            OnInformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(stMessage, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
        }

        /// <summary>
        /// The int from the override is returned unchanged, so the caller sees exactly the value
        /// the subclass picked.
        /// </summary>
        public int Fire_MultipleChoicePrompt_Message_Options_InitialSelection_Cancellable_MessageKey_MessageArguments(string stMessage, string[] options, int nInitialSelection, bool bCancellable, string stMessageKey, params object[] messageArguments)
        {
            return OnMultipleChoicePrompt_Message_Options_InitialSelection_Cancellable_MessageKey_MessageArguments(stMessage, options, nInitialSelection, bCancellable, stMessageKey, messageArguments);
        }

        /// <summary>
        /// This variant has the widest int-returning signature: options, initial selection and
        /// cancellable flag, then the details pair, then the key and arguments.
        /// </summary>
        public int Fire_MultipleChoicePromptWithDetails_Message_Options_InitialSelection_Cancellable_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, string[] options, int nInitialSelection, bool bCancellable, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            return OnMultipleChoicePromptWithDetails_Message_Options_InitialSelection_Cancellable_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(stMessage, options, nInitialSelection, bCancellable, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
        }

        /// <summary>
        /// The PromptResult comes straight from the override, so the default is applied only if the
        /// subclass chooses to use it.
        /// </summary>
        public PromptResult Fire_Prompt_Message_Choice_DefaultResult(string stMessage, PromptChoice choice, PromptResult defaultResult)
        {
            return OnPrompt_Message_Choice_DefaultResult(stMessage, choice, defaultResult);
        }

        public PromptResult Fire_Prompt_Message_Choice_DefaultResult_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, string stMessageKey, params object[] messageArguments)
        {
            return OnPrompt_Message_Choice_DefaultResult_MessageKey_MessageArguments(stMessage, choice, defaultResult, stMessageKey, messageArguments);
        }

        /// <summary>
        /// The key and store text go through untouched, so any remembering of answers between calls
        /// depends on the override.
        /// </summary>
        public PromptResult Fire_Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey)
        {
            return OnPrompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey(stMessage, choice, defaultResult, stStoreResultText, stStoredResultKey);
        }

        public PromptResult Fire_Prompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, string stMessageKey, params object[] messageArguments)
        {
            return OnPrompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_MessageKey_MessageArguments(stMessage, choice, defaultResult, stStoreResultText, stStoredResultKey, stMessageKey, messageArguments);
        }

        /// <summary>
        /// The out parameter is passed on as out, so the array the override assigns is the one the
        /// caller receives.
        /// </summary>
        public PromptResult Fire_Prompt_Message_Items_Choice_DefaultResult_Selection(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection)
        {
            return OnPrompt_Message_Items_Choice_DefaultResult_Selection(stMessage, items, choice, defaultResult, out selection);
        }

        /// <summary>
        /// Here the out selection comes before the key and params arguments, because C# requires a
        /// params array to be the last parameter.
        /// </summary>
        public PromptResult Fire_Prompt_Message_Items_Choice_DefaultResult_Selection_MessageKey_MessageArguments(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, string stMessageKey, params object[] messageArguments)
        {
            return OnPrompt_Message_Items_Choice_DefaultResult_Selection_MessageKey_MessageArguments(stMessage, items, choice, defaultResult, out selection, stMessageKey, messageArguments);
        }

        public PromptResult Fire_PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs(string stMessage, PromptChoice choice, PromptResult defaultResult, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            return OnPromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs(stMessage, choice, defaultResult, detailsClickHandler, detailsClickArgs);
        }

        public PromptResult Fire_PromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            return OnPromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(stMessage, choice, defaultResult, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
        }

        /// <summary>
        /// The parameter order is the store text and key first and then the details pair, and the
        /// full variant below appends the key and arguments after that.
        /// </summary>
        public PromptResult Fire_PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            return OnPromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs(stMessage, choice, defaultResult, stStoreResultText, stStoredResultKey, detailsClickHandler, detailsClickArgs);
        }

        public PromptResult Fire_PromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            return OnPromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(stMessage, choice, defaultResult, stStoreResultText, stStoredResultKey, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
        }

        /// <summary>
        /// This variant combines the items and out selection with the details pair; selection is
        /// assigned by the override before control returns here.
        /// </summary>
        public PromptResult Fire_PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            return OnPromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs(stMessage, items, choice, defaultResult, out selection, detailsClickHandler, detailsClickArgs);
        }

        public PromptResult Fire_PromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            return OnPromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(stMessage, items, choice, defaultResult, out selection, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
        }

        /// <summary>
        /// Forwards only the key, which pairs with the stStoredResultKey given to the
        /// StoreResultText prompts.
        /// </summary>
        public void Fire_ResetStoredResult_StoredResultKey(string stStoredResultKey)
        {
            OnResetStoredResult_StoredResultKey(stStoredResultKey);
        }

        public void Fire_Warning_Message(string stMessage)
        {
            OnWarning_Message(stMessage);
        }

        public void Fire_Warning_Message_MessageKey_MessageArguments(string stMessage, string stMessageKey, params object[] messageArguments)
        {
            OnWarning_Message_MessageKey_MessageArguments(stMessage, stMessageKey, messageArguments);
        }

        public void Fire_WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            OnWarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs(stMessage, detailsClickHandler, detailsClickArgs);
        }

        /// <summary>
        /// This is the last of the 27 forwarders; each one corresponds to one abstract method above
        /// and one event in IRepositoryService.
        /// </summary>
        public void Fire_WarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            OnWarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(stMessage, detailsClickHandler, detailsClickArgs, stMessageKey, messageArguments);
        }
    }
}
