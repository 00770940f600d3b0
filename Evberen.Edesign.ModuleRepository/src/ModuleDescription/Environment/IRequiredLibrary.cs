using Evberen.Edesign.RuleInterfaces;
using System;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.Environment
{
    /// <summary>
    /// Zeigt eine zu importierende (Standard-)Bibliothek an. Es handelt sich hierbei noch
    /// nicht um eine validierte Bibliothek, sondern nur die Werte für den Import sind
    /// hier enthalten. Die Validierung wird in den Workspaceservices vorgenommen.
    /// </summary>
    public interface IRequiredLibrary : IEquatable<IRequiredLibrary>
    {
        /// <summary>
        /// Bibliothekstitel
        /// </summary>
        String Title { get; }

        /// <summary>
        /// Bibliotheksversion 
        /// </summary>
        Version Version { get; }

        /// <summary>
        /// Bibliotheksanbieter 
        /// </summary>
        String Vendor { get; }

        /// <summary>
        /// Zeigt an, dass die Bibliothek änderbare Konstanten enthält.
        /// </summary>
        Boolean ContainsOverridableConstants { get; }

        /// <summary>
        /// Versionsabhängige Dateien.
        /// </summary>
        IEmbeddedFileCollection EmbeddedFiles { get; }
    }
}
