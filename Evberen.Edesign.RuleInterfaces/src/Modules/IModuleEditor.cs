using System.Xml;
using System.Windows.Forms;
using Evberen.Edesign.RuleInterfaces.Rules.Views;

namespace Evberen.Edesign.RuleInterfaces.Rules.Modules {
	/// <summary>
	/// This interface must be implemented by a module editor
	/// </summary>
	public interface IModuleEditor {
		/// <summary>
		/// Initializes the editor.  This method is called before any other method is called.
		/// </summary>
		/// <param name="module">Module object of the edited module.  Should not be saved.</param>
		/// <param name="moduleEditorCallback">Callback interface to ask the IDE a few things</param>
		void Initialize(IModule module, IModuleEditorCallback moduleEditorCallback);
		/// <summary>
		/// Is called if the module has to be reloaded (e.g. because the IDE detects changes in the edited module)
		/// </summary>
		void Reload();
		/// <summary>
		/// Saves the data.
		/// </summary>
		/// <returns>The XmlDocument object containing the data to save</returns>
		/// <remarks>
		///	- This method must always return a valid XmlDocument, even if the editing has been cancelled.
		///	- If the editing has been cancelled, you should restore the last saved is returned
		/// </remarks>
		XmlDocument Save();
	}

}
