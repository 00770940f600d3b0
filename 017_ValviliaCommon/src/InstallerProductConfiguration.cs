using System.Collections.Generic;
using System.Xml;

namespace JaldeMex.Installer.Data.Structures
{
    /// <summary>
    /// Configuration of one installer product, with its version, paths, language data and release
    /// details.
    /// </summary>
    public class InstallerProductConfiguration : IInstallerProductConfiguration
    {
        /// <summary>
        /// Only this assembly can replace the list; callers elsewhere can still add or remove
        /// components.
        /// </summary>
        public List<ComponentInfo> Components { get; internal set; }
        public string InstallationPath { get; set; }
        public string InstallerConfigurations { get; set; }
        public string Version { get; set; }
        public string Build { get; set; }
        public string Label { get; set; }
        public bool IsInstalled { get; set; }
        public bool IsSelected { get; set; }
        public string Name { get; set; }
        public string Id { get; set; }
        public string State { get; set; }
        public string CustomInstallFolder { get; set; }
        public string InstalledLanguages { get; set; }
        public XmlNode AvailableLanguages { get; set; }
        public Dictionary<string, string> ReleaseInformation { get; set; }
        public string DocumentationPath { get; set; }
    }
}
