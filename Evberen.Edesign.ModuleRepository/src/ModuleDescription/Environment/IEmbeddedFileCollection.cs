using System;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.Environment
{
    /// <summary>
    /// Enthält versionsabhängige Dateien.
    /// </summary>
    public interface IEmbeddedFileCollection
    {
        /// <summary>
        /// Zugriff auf die Dateischlüssel
        /// </summary>
        String[] EmbeddedFileKeys { get; }

        /// <summary>
        /// Zugriff auf die verschiedenen Dateien.
        /// </summary>
        IEmbeddedFile this[String embeddedFileKey] { get; }
    }
}
