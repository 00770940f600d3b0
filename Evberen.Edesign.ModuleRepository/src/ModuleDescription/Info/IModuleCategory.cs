using System;

using SD = System.Drawing;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.Info
{
    /// <summary>
    /// Kategorie eines Moduls
    /// </summary>
    public interface IModuleCategory
    {
        /// <summary>
        /// ID der Kategorie bzw. des Moduls
        /// </summary>
        Guid ID { get; }

        /// <summary>
        /// Name der Kategorie
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Icon des Moduls
        /// </summary>
        SD.Icon Icon { get; }
    }
}
