using Evberen.Edesign.RuleInterfaces;
using Evberen.Edesign.ModuleRepository.ModuleDescription.Environment;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription
{
    /// <summary>
    /// Definiert die Zugriffsmöglichkeiten für die Infrastruktur
    /// </summary>
    public interface IInfrastructureDescription
    {
        /// <summary>
        /// Modul-Id der Infrastruktur
        /// </summary>
        IModuleIdentification ModuleIdentification { get; }
		
        /// <summary>
        /// Zugriff auf Infrastruktur relevante Informationen 
        /// </summary>
        IEnvironmentInfo EnvironmentInfo { get; }
    }
}
