using Evberen.Edesign.RuleInterfaces;
using Evberen.Edesign.ModuleRepository.ModuleDescription.Info;
using Evberen.Edesign.ModuleRepository.ModuleDescription.Design;
using Evberen.Edesign.ModuleRepository.ModuleDescription.Environment;
using Evberen.Edesign.ModuleRepository.ModuleDescription.DeviceHandling;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription
{
    /// <summary>
    /// Enumeration der verschiedenen Modul-Arten
    /// </summary>
    public enum ModuleSort
    {
        /// <summary>
        /// Maschinen-Modul
        /// </summary>
        MachineModule,

        /// <summary>
        /// Knoten-Modul
        /// </summary>
        NodeModule,

        /// <summary>
        /// Blatt-Modul
        /// </summary>
        LeafModule
    }

    /// <summary>
    /// Definiert die Zugriffsmöglichkeiten für die Modulbeschreibungen
    /// </summary>
    public interface IModuleDescription
    {
        /// <summary>
        /// Modul-Art des Moduls <see cref="ModuleSort"/>
        /// </summary>
        ModuleSort ModuleSort { get; }

        /// <summary>
        /// Modul-Id des Moduls
        /// </summary>
        IModuleIdentification ModuleIdentification { get; }

        /// <summary>
        /// Zugriff auf modulbeschreibende Informationen 
        /// </summary>
        IModuleInfo ModuleInfo { get; }

        /// <summary>
        /// Zugriff auf Design relevante Informationen 
        /// </summary>
        IVisualAppearance VisualAppearance { get; }

        /// <summary>
        /// Zugriff auf Workbench relevante Informationen 
        /// </summary>
        IEnvironmentInfo EnvironmentInfo { get; }

        /// <summary>
        /// Zugriff auf DeviceHandling relevante Informationen 
        /// </summary>
        IDeviceHandling DeviceHandling { get; }
    }
}
