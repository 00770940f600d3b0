/*
 * A plain data holder implementing IProduct, with settable identifier, plain and translatable name
 * and description, language dictionary and custom registry keys, and no logic of its own.
 */
using System.Collections.Generic;
using JaldeMex.Installer.Manifest;
using JaldeMex.Installer.Manifest.ProductList;

namespace JaldeMex.Installer.Engine.Product
{
    /// <summary>
    /// Implementation of the IProduct interface
    /// </summary>
    public class SapProduct : IProduct
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public TranslatableElement NameWithTranslations { get; set; }

        public string Description { get; set; }

        public TranslatableElement DescriptionWithTranslations { get; set; }

        public Dictionary<string, string> AvailableLanguages { get; set; }

        public CustomRegistryKeys CustomRegistryKeys { get; set; }
    }
}
