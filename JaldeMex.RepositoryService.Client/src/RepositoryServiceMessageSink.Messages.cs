using System;

using Valvilia.Common.RemotingTypes;

namespace JaldeMex.RepositoryService.Client
{
    /// <summary>
    /// Shows the service's messages in this process: errors go to the error stream, information
    /// and warnings to the output stream. Nobody is asked here, so a prompt answers with its
    /// default result (nothing selected) and a multiple choice with its initial selection.
    /// </summary>
    internal sealed partial class RepositoryServiceMessageSink
    {
        protected override void OnError_Message(string stMessage)
        {
            Console.Error.WriteLine(stMessage);
        }

        protected override void OnError_Message_MessageKey_MessageArguments(string stMessage, string stMessageKey, params object[] messageArguments)
        {
            Console.Error.WriteLine(stMessage);
        }

        protected override void OnErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            Console.Error.WriteLine(stMessage);
        }

        protected override void OnErrorWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            Console.Error.WriteLine(stMessage);
        }

        protected override void OnInformation_Message(string stMessage)
        {
            Console.WriteLine(stMessage);
        }

        protected override void OnInformation_Message_MessageKey_MessageArguments(string stMessage, string stMessageKey, params object[] messageArguments)
        {
            Console.WriteLine(stMessage);
        }

        protected override void OnInformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            Console.WriteLine(stMessage);
        }

        protected override void OnInformationWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            Console.WriteLine(stMessage);
        }

        protected override int OnMultipleChoicePrompt_Message_Options_InitialSelection_Cancellable_MessageKey_MessageArguments(string stMessage, string[] options, int nInitialSelection, bool bCancellable, string stMessageKey, params object[] messageArguments)
        {
            Console.WriteLine(stMessage);
            return nInitialSelection;
        }

        protected override int OnMultipleChoicePromptWithDetails_Message_Options_InitialSelection_Cancellable_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, string[] options, int nInitialSelection, bool bCancellable, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            Console.WriteLine(stMessage);
            return nInitialSelection;
        }

        protected override PromptResult OnPrompt_Message_Choice_DefaultResult(string stMessage, PromptChoice choice, PromptResult defaultResult)
        {
            Console.WriteLine(stMessage);
            return defaultResult;
        }

        protected override PromptResult OnPrompt_Message_Choice_DefaultResult_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, string stMessageKey, params object[] messageArguments)
        {
            Console.WriteLine(stMessage);
            return defaultResult;
        }

        protected override PromptResult OnPrompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey)
        {
            Console.WriteLine(stMessage);
            return defaultResult;
        }

        protected override PromptResult OnPrompt_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, string stMessageKey, params object[] messageArguments)
        {
            Console.WriteLine(stMessage);
            return defaultResult;
        }

        protected override PromptResult OnPrompt_Message_Items_Choice_DefaultResult_Selection(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection)
        {
            Console.WriteLine(stMessage);
            selection = new bool[items.Length];
            return defaultResult;
        }

        protected override PromptResult OnPrompt_Message_Items_Choice_DefaultResult_Selection_MessageKey_MessageArguments(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, string stMessageKey, params object[] messageArguments)
        {
            Console.WriteLine(stMessage);
            selection = new bool[items.Length];
            return defaultResult;
        }

        protected override PromptResult OnPromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs(string stMessage, PromptChoice choice, PromptResult defaultResult, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            Console.WriteLine(stMessage);
            return defaultResult;
        }

        protected override PromptResult OnPromptWithDetails_Message_Choice_DefaultResult_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            Console.WriteLine(stMessage);
            return defaultResult;
        }

        protected override PromptResult OnPromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            Console.WriteLine(stMessage);
            return defaultResult;
        }

        protected override PromptResult OnPromptWithDetails_Message_Choice_DefaultResult_StoreResultText_StoredResultKey_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            Console.WriteLine(stMessage);
            return defaultResult;
        }

        protected override PromptResult OnPromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            Console.WriteLine(stMessage);
            selection = new bool[items.Length];
            return defaultResult;
        }

        protected override PromptResult OnPromptWithDetails_Message_Items_Choice_DefaultResult_Selection_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            Console.WriteLine(stMessage);
            selection = new bool[items.Length];
            return defaultResult;
        }

        protected override void OnResetStoredResult_StoredResultKey(string stStoredResultKey)
        {
            // No answer is ever remembered here, so there is nothing to forget.
        }

        protected override void OnWarning_Message(string stMessage)
        {
            Console.WriteLine(stMessage);
        }

        protected override void OnWarning_Message_MessageKey_MessageArguments(string stMessage, string stMessageKey, params object[] messageArguments)
        {
            Console.WriteLine(stMessage);
        }

        protected override void OnWarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            Console.WriteLine(stMessage);
        }

        protected override void OnWarningWithDetails_Message_DetailsClickHandler_DetailsClickArgs_MessageKey_MessageArguments(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments)
        {
            Console.WriteLine(stMessage);
        }
    }
}
