using Evberen.Edesign.RuleInterfaces.Rules.Modules;
using System.Windows.Forms;

namespace Evberen.Edesign.RuleInterfaces.Rules.Views {
	/// <summary>
	/// A modeless module editor is one that is provided using a Control instead of a Form
	/// </summary>
	public interface IModelessModuleEditor:IModuleView {
		/// <summary>
		/// Returns the module editor
		/// </summary>
		IModuleEditor Editor { get; }
	}
}
