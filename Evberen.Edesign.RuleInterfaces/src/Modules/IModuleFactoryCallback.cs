using System.Windows.Forms;

namespace Evberen.Edesign.RuleInterfaces.Rules.Modules {
	/// <summary>
	/// Callback interface to communicate back to the Products application while creating / updating modules
    /// <para/>
	/// Do not implement this interface
	/// </summary>
	public interface IModuleFactoryCallback {
		/// <summary>
		/// Creates a new method declaration in the module
		/// </summary>
		/// <param name="module">the module to create the method declaration in</param>
		/// <param name="name">the method name</param>
		/// <param name="declarationText">the text of the method declaration</param>
		/// <param name="implementationText">the method implementation</param>
		void CreateMethod(IModule module, string name, string declarationText, string implementationText);
	}

    /// <summary>
    /// More recent version of IModuleFactoryCallback interface
    /// Provides new methods to communicate with the deisgn
    /// </summary>
    public interface IModuleFactoryCallback2 : IModuleFactoryCallback {
        /// <summary>
        /// Execute a script file (e.g. an "Konfigurieren" script) 
        /// </summary>
        /// <param name="filePath">Path of the script file</param>
        /// <param name="arguments">Additional arguments for the script</param>
        void ExecuteScriptFile(string filePath, string arguments=null);
    }
}
