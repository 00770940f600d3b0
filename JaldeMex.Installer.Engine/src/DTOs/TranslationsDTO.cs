/*
 * Wraps the full collection of TranslationDTO entries in one object.
 */
using System.Collections.Generic;

namespace JaldeMex.Installer.Engine.DTOs
{
    public class TranslationsDTO
    {
        public IReadOnlyCollection<TranslationDTO> Translation { get; set; }
    }
}
