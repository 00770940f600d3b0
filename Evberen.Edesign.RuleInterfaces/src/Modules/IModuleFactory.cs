using System.Windows.Forms;
using Evberen.Edesign.RuleInterfaces.Rules;

namespace Evberen.Edesign.RuleInterfaces.Rules.Modules {
	/// <summary>
	/// Every module plugin must provide a class that implements this interface.
	/// </summary>
	/// <remarks>
	/// It must also declare a default constructor.
	/// </remarks>
	public interface IModuleFactory {
		/// <summary>
		/// Returns a Control that is used for the module name wizard page
		/// </summary>
		Control ModuleNameControl { get; }
		/// <summary>
		/// Creates a Control that is used as a wizard page with module-specific controls.
		/// </summary>
		/// <param name="parentModule">The module's parent module. Null if the module is created at application level.</param>
		Control GetWizardPage(IModule parentModule);
		/// <summary>
		/// Assigns the creation parameters to the wizard page.  This method is always called before GetCreationParametersFromWizardPage is called.
		/// </summary>
		/// <param name="wizardPage">wizardPage.  Must be the same parameter as previously returned by GetWizardPage.</param>
		/// <param name="creationParameters">The parameters used to create the module.</param>
		void AssignCreationParametersToWizardPage(Control wizardPage, ICreationParameters creationParameters);
        /// <summary>
        /// Asks the wizard page for the creation parameters
        /// </summary>
        /// <param name="wizardPage">must be the same parameter as previously returned by GetWizardPage</param>
        /// <returns>The new module's creation parameters</returns>
		ICreationParameters GetCreationParametersFromWizardPage(Control wizardPage);
		/// <summary>
		/// Is called after the module has been created.
		/// </summary>
		/// <param name="module">
		/// The module that has been created.
		/// This reference is only valid inside this method implementation. (It may become invalid after exiting this method)
		/// </param>
		void ModuleCreated(IModule module, IModuleFactoryCallback callback); 
	}

	/// <summary>
	/// Extended version of IModuleFactory that provides some new functions
	/// </summary>
    public interface IModuleFactory2 : IModuleFactory {
        /// <summary>
        /// Called when the modules get updated, if an update is required.
        /// This happens most often when opening an older design.
        /// </summary>
		void ModuleVersionUpdated(IModule module, IModuleFactoryCallback callback,  IModuleIdentification oldModuleIdentification);

	}

}
