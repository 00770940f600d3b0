using System;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.Info
{
    /// <summary>
    /// Zeigt eine Sammlung zusätzlicher Pfade zu Dateien an.
    /// </summary>
    public interface IFileReferenceCollection
    {
        /// <summary>
        /// Zugriff auf die Dateischlüssel
        /// </summary>
        String[] FileReferenceKeys { get; }

        /// <summary>
        /// Zugriff auf die verschiedenen Dateien.
        /// </summary>
        IFileReference this[String fileReferenceKey] { get; }
    }
}
