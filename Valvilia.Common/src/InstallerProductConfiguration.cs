/*
 * Holds the settings of one installable product, such as its components, versions, languages,
 * install folders, online help and advertisement options, for the rest of the installer to read
 * and change. It is a plain container: apart from creating an empty SelectedLanguages dictionary,
 * it does no work of its own, and every value comes from whatever code fills it. Collections other
 * than SelectedLanguages start null, and the int limits start at 0 until assigned.
 */
using System.Collections.Generic;
using JaldeMex.Installer.Manifest;
using JaldeMex.Installer.Manifest.PackageCompatibility;

namespace JaldeMex.Installer.Data.Structures
{
    public class InstallerProductConfiguration : IInstallerProductConfiguration
    {
        public InstallerProductConfiguration()
        {
            // Only SelectedLanguages is created here; AvailableLanguages, ReleaseInformation,
            // AdvertisementFile and Components stay null until assigned, so code reading them must
            // allow for null.
            SelectedLanguages = new Dictionary<string, string>();
        }

        /// <summary>
        /// The internal setter means only code in this assembly can replace the list, while other
        /// code can still change the list's contents.
        /// </summary>
        public List<ComponentInfo> Components { get; internal set; }
        public string InstallationPath { get; set; }
        public string InstallerConfigurations { get; set; }
        public string Version { get; set; }
        public TranslatableElement VersionName { get; set; }
        public string Build { get; set; }
        public string Label { get; set; }
        public bool IsInstalled { get; set; }
        public bool IsSelected { get; set; }
        public string Name { get; set; }
        public TranslatableElement NameWithTranslations { get; set; }
        public TranslatableElement DescriptionWithTranslations { get; set; }
        public string Id { get; set; }
        public string State { get; set; }
        public string CustomInstallFolder { get; set; }
        public string InstalledLanguages { get; set; }
        /// <summary>
        /// language tag => installer parameter of the language
        /// </summary>
        public Dictionary<string, string> AvailableLanguages { get; set; }
        /// <summary>
        /// Starts empty rather than null, so callers can add entries without creating the
        /// dictionary first.
        /// </summary>
        public Dictionary<string, string> SelectedLanguages { get; set; }
        public string DefaultLanguage { get; set; }
        public Dictionary<string, string> ReleaseInformation { get; set; }
        public string DocumentationPath { get; set; }
        public string MeiMinimumInstalledVersion { get; set; }
        public string ProductSpecification { get; set; }
        public string AddOnList { get; set; }
        public string PublicKey { get; set; }
        public bool IsSignatureValid { get; set; }
        public string OnlineHelpServer { get; set; }
        public string OnlineHelpProduct { get; set; }
        public string OnlineHelpVersion { get; set; }
        public string OnlineHelpDownloadPath { get; set; }
        public bool OnlineHelpAvailable { get; set; }
        /// <summary>
        /// Stays 0 if never set, like MaxInstallDirLength.
        /// </summary>
        public int MaxHelpDownloadPathLength { get; set; }
        public bool IsHelpDownloadPathSelectable { get; set; }
        public string HelpDownloadPathRegistryKey { get; set; }
        public string InstallDirX86 { get; set; }
        public string InstallDirX64 { get; set; }
        public string InstallationDriveAdditionalComponents { get; set; }
        public bool IsInstallDirSelectable { get; set; }
        public bool IsOptionalComponentsDriveSelectable { get; set; }
        public int MaxInstallDirLength { get; set; }
        public List<string> AdvertisementFile { get; set; }
        public string AdvertisementHtml { get; set; }
        public bool HasAdvertisement { get; set; }
        public bool AreCDSPackagesSupported { get; set; }
        public string CDSStoreServer { get; set; }
        public ElreviaPackages CodesysPackages { get; set; }
    }
}
