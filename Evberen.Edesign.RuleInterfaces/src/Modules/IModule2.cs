namespace Evberen.Edesign.RuleInterfaces.Rules.Modules {
	/// <summary>
	/// Interface to modules in the component data
	/// Note that module instances are version-specific
	/// </summary>
	public interface IModule2:IModule {
		/// <summary>
		/// Returns the IDeclaration object for this Module
		/// </summary>
		/// <returns>IDeclaration object for this Module</returns>
		Declaration.IDeclaration GetDeclaration();
        
        /// <summary>
        /// Enumerates all sub objects (top-level methods, properties, etc.) in this module
        /// </summary>
        System.Collections.Generic.IEnumerable<ISubObject> AllSubObjects { get; }
	}
}
