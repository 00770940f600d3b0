using System.Windows.Forms;
using Evberen.Edesign.RuleInterfaces.Rules.Commands;

namespace Evberen.Edesign.RuleInterfaces.Rules.Views {
	/// <summary>
	/// This interface must be implemented by the provider of a module editor
	/// </summary>
	/// <remarks>
	/// Note that the different methods may be called multiple times, and not always at the same time
	/// Most implementations of this interface will report inconsistent results during Initializing / Destroying, so the caller must use the Set- / ClearDestructionPrevention method to prevent these.
	/// </remarks>
	public interface IModuleView {
		/// <summary>
		/// Must return the user control that is used to display the editor
		/// </summary>
		Control Control { get; }

		/// <summary>
		/// Must return an array of Controls that represent config panes.
		/// These Controls are packed to a Window's MDI child and can be switched by a pane view.
		/// Tabs are ignored.
		/// The order should be the same as the sequence of tabs, if these are existing
		/// </summary>
		Control[] Panes {
			// Returns an array. Its order should follow the editor's tab sequence so that
			// switching panes in the pane view matches the tabs. Because the getter may be called
			// several times and at any moment, it should not assume it is read once or only after
			// initialization has finished.
			get;
		}
		/// <summary>
		/// Determines whether the specified command can be executed
		/// </summary>
		/// <param name="command">The command.</param>
		/// <returns>
		/// <c>true</c> if this command can be executed, otherwise <c>false</c>.
		/// </returns>
		bool CanExecuteStandardCommand(StandardCommand command);
		/// <summary>
		/// Executes the specified command.  Only called when CanExecuteStandardCommand was called previously with the same command and returned true
		/// </summary>
		/// <param name="command">The command.</param>
		void ExecuteStandardCommand(StandardCommand command);

	}

    
}
