using Evberen.Edesign.RuleInterfaces.Rules.Modules;
using System.Windows.Forms;

namespace Evberen.Edesign.RuleInterfaces.Rules.Views {
	/// <summary>
	/// A modal module editor is one that must be shown modally to the user
	/// </summary>
	public interface IModalModuleEditor {
		/// <summary>
		/// Returns the module editor
		/// </summary>
		IModuleEditor Editor { get; }
		/// <summary>
		/// Returns the modal form
		/// </summary>
		Form Form { get; }
	}
}
