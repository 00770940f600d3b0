/*
 * Ties one key to a dictionary of string translations for it.
 */
using System.Collections.Generic;

namespace JaldeMex.Installer.Engine.DTOs
{
    public class TranslationDTO
    {
        public string Key { get; set; }

        public Dictionary<string, string> Translations { get; set; }
    }
}
