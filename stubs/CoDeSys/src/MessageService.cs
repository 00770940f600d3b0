// Stand-in for the automation platform's message service interfaces (_3S.CoDeSys.Core.IMessageService..5):
// the platform reports errors, warnings and information and asks its prompts through the service that the
// host hands to ComponentManager.StartEngine. Prompt types are the ones the host already shares (RemotingTypes).
using System;
using Valvilia.Common.RemotingTypes;

namespace _3S.CoDeSys.Core
{
	public interface IMessageService
	{
		void Error(string stMessage);
		void Information(string stMessage);
		void Warning(string stMessage);
		void Warning(string stMessage, string stMessageKey, params object[] messageArguments);
		PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult);
		PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey);
		PromptResult Prompt(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection);
		void ResetStoredResult(string stStoredResultKey);
	}

	public interface IMessageService2 : IMessageService
	{
		void Error(string stMessage, string stMessageKey, params object[] messageArguments);
		void Information(string stMessage, string stMessageKey, params object[] messageArguments);
	}

	public interface IMessageService4 : IMessageService2
	{
		int MultipleChoicePrompt(string stMessage, string[] options, int nInitialSelection, bool bCancellable, string stMessageKey, params object[] messageArguments);
		int MultipleChoicePromptWithDetails(string stMessage, string[] options, int nInitialSelection, bool bCancellable, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
		PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stMessageKey, params object[] messageArguments);
		PromptResult Prompt(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, string stMessageKey, params object[] messageArguments);
		PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, string stMessageKey, params object[] messageArguments);
	}

	public interface IMessageService5 : IMessageService4
	{
		void ErrorWithDetails(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
		void ErrorWithDetails(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
		void InformationWithDetails(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
		void InformationWithDetails(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
		void WarningWithDetails(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
		void WarningWithDetails(string stMessage, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
		PromptResult PromptWithDetails(string stMessage, PromptChoice choice, PromptResult defaultResult, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
		PromptResult PromptWithDetails(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
		PromptResult PromptWithDetails(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, EventHandler detailsClickHandler, EventArgs detailsClickArgs);
		PromptResult PromptWithDetails(string stMessage, PromptChoice choice, PromptResult defaultResult, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
		PromptResult PromptWithDetails(string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
		PromptResult PromptWithDetails(string stMessage, PromptChoice choice, PromptResult defaultResult, string stStoreResultText, string stStoredResultKey, EventHandler detailsClickHandler, EventArgs detailsClickArgs, string stMessageKey, params object[] messageArguments);
	}

	/// <summary>
	/// The running platform, as ComponentManager.StartEngine returns it.
	/// </summary>
	public interface IEngine
	{
		IMessageService MessageService { get; }

		/// <summary>
		/// Disposes the system instances and writes the plug-in cache.
		/// </summary>
		void Shutdown();
	}
}
