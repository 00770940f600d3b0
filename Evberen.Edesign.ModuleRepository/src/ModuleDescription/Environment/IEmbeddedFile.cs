using System;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.Environment
{
    /// <summary>
    /// Zeigt eine zur Systemversion zugehörige Datei an.
    /// </summary>
    public interface IEmbeddedFile
    {
        /// <summary>
        /// Dateiname (einschließlich Pfad).
        /// </summary>
        String FileName { get; }
    }
}
