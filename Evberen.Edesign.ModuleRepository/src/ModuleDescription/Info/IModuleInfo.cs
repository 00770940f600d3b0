using SD = System.Drawing;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.Info
{
    /// <summary>
    /// Zugriff auf modulbeschreibende Informationen 
    /// </summary>
    public interface IModuleInfo
    {
        /// <summary>
        /// Name des Moduls
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Kategorien des Moduls
        /// </summary>
        System.Collections.ObjectModel.ReadOnlyCollection<IModuleCategory> Categories { get; }

        /// <summary>
        /// Beschreibung des Moduls
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Vendor des Moduls
        /// </summary>
        string Vendor { get; }

        /// <summary>
        /// Kleines Icon des Moduls
        /// </summary>
        SD.Icon SmallIcon { get; }

        /// <summary>
        /// Großes Icon des Moduls
        /// </summary>
        SD.Icon LargeIcon { get; }
        
        /// <summary>
        /// Vorgeschlagener Instanzname des Moduls
        /// </summary>
        string DefaultInstanceName { get; }

        /// <summary>
        /// Zugriff auf die verschieden Informationen 
        /// </summary>
        IFileReferenceCollection AdditionalFiles { get; }

        /// <summary>
        /// Defines a modul help id.
        /// </summary>
        int OnlineHelpId { get; }
    }
}
