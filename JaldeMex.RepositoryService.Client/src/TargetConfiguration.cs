/*
 * Describes a target product by name, version and language codes, and derives that product's
 * installation, online help, LogicBuilder and settings paths. Every path getter goes through
 * GetVersionDirectoryName. That method uses CustomInstallationFolderName when it is set and the
 * product version qualifies, and otherwise builds a name from the version. The install path and
 * the two settings paths are rooted at folders supplied by SpecialFolders, and the remaining
 * getters append fixed subfolders to the install path. ProductName and ProductVersion must be set
 * before any getter is called, including when the parameterless constructor was used.
 */
using JaldeMex.Installer.Environment;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace JaldeMex.RepositoryService.Client
{

    #pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

    public class TargetConfiguration
    {
        public string ProductName { get; set; }
        public Version ProductVersion { get; set; }
        public List<string> SupportedLanguageCodes { get; set; }

        /// <summary>
        /// Minimum versions at which the two named products accept a custom folder name.
        /// </summary>
        private Version SoMachineMotionCustomFolderNameVersion = new Version(4, 4, 0, 0);
        private Version SoMachineCustomFolderNameVersion = new Version(4, 3, 0, 0);

        public TargetConfiguration(string productName, Version productVersion, List<string> supportedLanguageCodes)
        {
            ProductName = productName;
            ProductVersion = productVersion;
            SupportedLanguageCodes = supportedLanguageCodes;
        }
        public TargetConfiguration()
        {
        }
        public string CustomInstallationFolderName { get; set; }

        private bool isCustomInstallationFolderCompliantVersion()
        {          
            if (ProductName.Equals("SoMachine Motion Software", StringComparison.OrdinalIgnoreCase))
            {
                if (ProductVersion < SoMachineMotionCustomFolderNameVersion && ProductVersion != new Version(4, 31, 0, 0))
                {
                    return false;
                }
            } 
            else  if (ProductName.Equals("EcoStruxure Machine Expert", StringComparison.OrdinalIgnoreCase))
            {
                if (ProductVersion < SoMachineCustomFolderNameVersion)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// A custom name is ignored when it is empty or the version does not qualify, and the
        /// generated legacy name is returned instead.
        /// </summary>
        public string GetVersionDirectoryName()
        {
            if (!(string.IsNullOrEmpty(CustomInstallationFolderName)) && isCustomInstallationFolderCompliantVersion())
            {
                return CustomInstallationFolderName;
            }
            return LegacyFolderNameCreation();
        }

        public string GetSoMachineInstallationVersionPath()
        {
            return Path.Combine(SpecialFolders.EcoStruxureMachineExpertInstallationPath.FullName, GetVersionDirectoryName());
        }

        /// <summary>
        /// With the default empty culture, Path.Combine ignores the last segment, so the result is
        /// the OnlineHelp folder itself.
        /// </summary>
        public string GetOnlineHelpPath(string culture = "")
        {
            return Path.Combine(GetSoMachineInstallationVersionPath(), "OnlineHelp", culture);
        }

        public string GetOnlineHelpAddOnsPath(string culture)
        {
            return Path.Combine(GetOnlineHelpPath(culture), "AddOns");
        }

        public string GetLogicBuilderPath()
        {
            return Path.Combine(GetSoMachineInstallationVersionPath(), "LogicBuilder");
        }

        public string GetLogicBuilderCommonPath()
        {
            return Path.Combine(GetLogicBuilderPath(), "Common");
        }

        public string GetLogicBuilderPlugInsPath()
        {
            return Path.Combine(GetLogicBuilderPath(), "PlugIns");
        }

        public string GetLogicBuilderProfilesPath()
        {
            return Path.Combine(GetLogicBuilderPath(), "Profiles");
        }

        public string GetLogicBuilderSettingsPath()
        {
            return Path.Combine(GetLogicBuilderPath(), "Settings");
        }

        public string GetSoMachineSharedSettingsPath()
        {
            return Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, GetVersionDirectoryName());
        }

        public string GetSoMachineUserSettingsPath()
        {
            return Path.Combine(SpecialFolders.SoMachineUserSettingsPath.FullName, GetVersionDirectoryName());
        }

        private string LegacyFolderNameCreation()
        {
            String[] versionParts = ProductVersion.ToString().Split('.');

            // Version.ToString prints only the components that were set, so a version built as new
            // Version(2, 1) yields "2.1" and fails this check.
            if (versionParts.Length != 4)
            {
                throw new InvalidOperationException("target configuration product version does not match expected format");
            }

            StringBuilder folderName = new StringBuilder();

            folderName.Append('V');

            folderName.Append(versionParts[0]);
            folderName.Append('.');
            folderName.Append(versionParts[1]);

            // Most products do not have 0 as the service pack, so when we find that, don't include it in the name
            if (versionParts[2] != "0")
            {
                folderName.Append(" SP");
                folderName.Append(versionParts[2]);
            }

            // The test ignores case, so any product whose name contains "motion" gets the suffix.
            if (ProductName.ToLower().Contains("motion")) 
            {
                folderName.Append(" Motion");
            }

            return folderName.ToString();
        }
    }

    #pragma warning restore CS1591 // Missing XML comment for publicly visible type or member

}
