using System.IO;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.Info
{
    /// <summary>
    /// Zeigt zusätzliche Pfade zu Dateien an.
    /// </summary>
    public interface IFileReference
    {
        /// <summary>
        /// Name bzw. Schlüssel dieses Objekts.
        /// </summary>
        string Name
        {
            // Key under which IFileReferenceCollection returns this entry.
            get;
        }

        /// <summary>
        /// Vollständiger Pfad zur Datei. Kann auch ein Stream sein.
        /// </summary>
        string FullPath
        {
            // May name a stream rather than a file, so read content through OpenFileStream instead
            // of opening this path directly.
            get;
        }

        /// <summary>
        /// opens a filestream on this file
        /// </summary>
        /// <returns>new file stream to be read</returns>
        Stream OpenFileStream();
    }
}
