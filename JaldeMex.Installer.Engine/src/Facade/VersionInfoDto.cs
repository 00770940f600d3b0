using System.Collections.Generic;
using JaldeMex.Installer.Utilities;

namespace JaldeMex.Installer.Engine.Facade
{
    public class VersionInfoDto
    {
        /// <summary>
        /// Backing field for VersionBuild; if null or empty, the getter rebuilds it from Version
        /// and Build.
        /// </summary>
        private string _versionBuild;
        public string Id { get; set; }
        public string Build { get; set; }

        public string Version { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public InstallationStatus InstallationStatus { get; set; }
        public string ProductSpecification { get; set; }
        public string AddOnList { get; set; }
        public bool IsInstalled { get; set; }
        public string MeiMinimumInstalledVersion { get; set; }
        public string Label { get; set; }
        public Dictionary<string, string> ReleaseInformation { get; set; }
        public string DocumentationPath { get; set; }
        public List<ComponentInfoDto> Components { get; set; }
        public string InstallationPath { get; set; }
        public string InstallDirX86 { get; set; }
        public string InstallDirX64 { get; set; }
        public bool IsInstallDirSelectable { get; set; }
        public bool IsOptionalComponentsDriveSelectable { get; set; }
        public Dictionary<string, string> AvailableLanguages { get; set; }
        public bool OnlineHelpAvailable { get; set; }
        public bool IsHelpDownloadPathSelectable { get; set; }
        public bool AreCDSPackagesSupported { get; set; }
        public string CoDeSysPackageCompatibilityXmlFilePath { get; set; }
        public string CDSStoreServer { get; set; }
        public List<string> SupportedCDSPackages { get; set; }
        public bool HasAdvertisement { get; set; }

        /// <summary>
        /// Lazily derived and cached: the first read with an empty backing field joins Version and
        /// Build, and later reads return the cached text.
        /// </summary>
        public string VersionBuild
        {
            get
            {
                // Because the result is cached, changing Version or Build after the first read has
                // no effect on VersionBuild. Setting it to null or empty makes the next read
                // derive it again.
                if (string.IsNullOrEmpty(_versionBuild))
                {
                    // Example: Version "2.1" and Build "345" give "2.1_345"; if both are null,
                    // concatenation treats them as empty, giving "_".
                    _versionBuild = Version + "_" + Build;
                }
                return _versionBuild;
            }
            // An explicit value replaces the derived one and is returned as is, unless it is null
            // or empty.
            set { _versionBuild = value; }
        }
    }
}
