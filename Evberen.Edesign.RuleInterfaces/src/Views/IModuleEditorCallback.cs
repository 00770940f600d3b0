using System;
using Evberen.Edesign.RuleInterfaces.Rules.OnlineHelp;
using Evberen.Edesign.RuleInterfaces.Rules.MechanicalData;
using Evberen.Edesign.RuleInterfaces.CodeGenerator.Api;

namespace Evberen.Edesign.RuleInterfaces.Rules.Views
{
    /// <summary>
    /// This interface is provided by the Products application as a callback to the module editor
    /// </summary>
    public interface IModuleEditorCallback
    {
        /// <summary>
        /// Gets the configuration data.
        /// </summary>
        /// <param name="toModify">if set to <c>true</c> [to modify].</param>
        IConfigurationData GetConfigurationData(bool toModify);

        /// <summary>
        /// Returns an IOnlineHelpService object if online help is enabled, or null otherwise
        /// </summary>
        IOnlineHelpService OnlineHelp { get; }

        /// <summary>
        /// Gives the module editor access to some machine configuration data
        /// </summary>
        IMechanics Mechanics { get; }

        /// <summary>
        /// Returns an IOnlineMonitor object or null if not available.
        /// </summary>
        /// <remarks>This is new with version 9.43, and it replaces IOnlineMonitor.</remarks>
        IOnlineMonitor2 OnlineMonitor { get; }
    }

    /// <summary>
    /// Version 2 of the module editor callback interface
    /// </summary>
    public interface IModuleEditorCallback2 : IModuleEditorCallback {
        /// <summary>
        /// Execute a script file (e.g. an "Konfigurieren" script) 
        /// </summary>
        /// <param name="filePath">Path of the script file</param>
        /// <param name="arguments">Additional arguments for the script</param>
        void ExecuteScriptFile(string filePath, string arguments = null);
    }
}
