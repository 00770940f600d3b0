/*
 * Contract for one product's selection, state, install folders, version, build, label, languages,
 * release information and documentation path, with every member readable and settable.
 */
using System.Collections.Generic;
using System.Xml;
namespace JaldeMex.Utilities
{
    public interface IInstallerProductConfiguration
    {
        bool IsSelected { get; set; }

        string Name { get; set; }

        string Id { get; set; }

        string State { get; set; }

        string CustomInstallFolder { get; set; }

        string InstallationPath { get; set; }

        string Version { get; set; }

        string Build { get; set; }

        string Label { get; set; }

        bool IsInstalled { get; set; }

        /// <summary>
        /// Available languages stay a raw XmlNode, while installed languages are one string.
        /// </summary>
        XmlNode AvailableLanguages { get; set; }

        string InstalledLanguages { get; set; }

        /// <summary>
        /// Release information maps strings to strings, and the interface sets no rule on its keys.
        /// </summary>
        Dictionary<string, string> ReleaseInformation { get; set; }

        string DocumentationPath { get; set; }

    }
}
