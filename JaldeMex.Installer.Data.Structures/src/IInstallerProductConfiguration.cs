/*
 * Describes one product's installer configuration as read-write properties: selection and install
 * state, identity, version and build strings, install and documentation paths, languages and
 * per-language release notes, with no methods.
 */
using System;
using System.Collections.Generic;

namespace JaldeMex.Installer.Data.Structures
{
    public interface IInstallerProductConfiguration
    {
        bool IsSelected { get; set; }
        string Name { get; set; }
        string Id { get; set; }
        /// <summary>
        /// State is a plain string, not an enum, so the interface restricts no values.
        /// </summary>
        string State { get; set; }
        string CustomInstallFolder { get; set; }
        string InstallationPath { get; set; }
        string Version { get; set; }
        string Build { get; set; }
        string Label { get; set; }
        bool IsInstalled { get; set; }
        string InstalledLanguages { get; set; }

        /// <summary>
        ///  lang => url of release note (RNF format)
        /// </summary>
        Dictionary<string, string> ReleaseInformation { get; set; }
        string DocumentationPath { get; set; }
    }
}
