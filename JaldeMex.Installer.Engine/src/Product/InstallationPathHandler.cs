/*
 * Works out and checks the folder and drive a product install will use. Each locator builds a
 * default under the Program Files folder from environment variables and asks MsiHandler whether
 * the upgrade code is installed. When that check or the caller's flag says a version is present,
 * it reads the recorded location from MsiHandlerUtilityMethods, and falls back to the default if
 * that call throws. The validators throw ArgumentException on failed checks, and the class holds
 * no state.
 */
using JaldeMex.Installer.Engine.MsiSeviceHandler;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.WindowsApi;
using System;
using System.IO;


namespace JaldeMex.Installer.Engine.Product
{
    using Environment = System.Environment;

    public static class InstallationPathHandler
    {
        public static string GetInstallDirX86(string productName, bool isVersionInstalled, string upgradeCode)
        {
            const string ProgramFiles64 = "ProgramFiles(x86)";
            const string ProgramFiles32 = "ProgramFiles";
            bool isUpgradeCodeInstalled;

            // A malformed or null upgradeCode makes new Guid throw, and that, like any failure of
            // the lookup, is treated as not installed.
            try
            {
                isUpgradeCodeInstalled = MsiHandler.IsUpgradeCodeInstalled(new Guid(upgradeCode), out string productCode);
            }
            catch (Exception)
            {
                isUpgradeCodeInstalled = false;
            }

            // On a 64-bit OS this reads the "ProgramFiles(x86)" variable, otherwise
            // "ProgramFiles"; for example, productName "Tool" gives ...\JaldeMex\Tool.
            string filePath = Path.Combine(Environment.Is64BitOperatingSystem
                    ? Environment.GetEnvironmentVariable(ProgramFiles64)
                    : Environment.GetEnvironmentVariable(ProgramFiles32),
                "JaldeMex", productName);

            // With no installed version, the default folder "Program Files\JaldeMex\<productName>"
            // is proposed.
            if (!isVersionInstalled && !isUpgradeCodeInstalled)
            {
                return filePath;
            }
            // A failed location lookup falls back to the default folder instead of failing the
            // call.
            try
            {
                return MsiHandlerUtilityMethods.GetInstallationLocation(upgradeCode);
            }
            catch (Exception)
            {
                return filePath;
            }
        }

        public static string GetInstallDirX64(string productName, bool isVersionInstalled, string upgradeCode)
        {
            // On a 64-bit OS "ProgramW6432" names the native Program Files folder even from a
            // 32-bit process, unlike the folder chosen in GetInstallDirX86.
            const string ProgramFiles64 = "ProgramW6432";
            const string ProgramFiles32 = "ProgramFiles";
            bool isUpgradeCodeInstalled; string installationDriveAndPath;

            try
            {
                isUpgradeCodeInstalled = MsiHandler.IsUpgradeCodeInstalled(new Guid(upgradeCode), out installationDriveAndPath);
            }
            catch (Exception)
            {
                isUpgradeCodeInstalled = false;
            }

            string filePath = Path.Combine(
                Environment.Is64BitOperatingSystem
                    ? Environment.GetEnvironmentVariable(ProgramFiles64)
                    : Environment.GetEnvironmentVariable(ProgramFiles32),
                "JaldeMex", productName);

            if (!isVersionInstalled && !isUpgradeCodeInstalled)
            {
                return filePath;
            }

            // The out value from IsUpgradeCodeInstalled is overwritten here, so the result always
            // comes from this lookup or the default.
            try
            {
                installationDriveAndPath = MsiHandlerUtilityMethods.GetInstallationLocation(upgradeCode);
            }
            catch (Exception)
            {
                installationDriveAndPath = filePath;
            }
            return installationDriveAndPath;
        }

        /// <summary>
        /// Returns only the drive root, so a location of D:\Apps\Tool yields D:\. The system
        /// folder's root is the fallback both when nothing is installed and when the lookup fails.
        /// </summary>
        public static string GetInstallationDriveAdditionalComponents(bool isVersionInstalled, string upgradeCode)
        {
            bool isUpgradeCodeInstalled;

            try
            {
                isUpgradeCodeInstalled = MsiHandler.IsUpgradeCodeInstalled(new Guid(upgradeCode), out string productCode);
            }
            catch (Exception)
            {
                isUpgradeCodeInstalled = false;
            }

            if (!isVersionInstalled && !isUpgradeCodeInstalled)
            {
                return Path.GetPathRoot(SpecialFolders.SystemPath.FullName);
            }
            try
            {
                return Path.GetPathRoot(MsiHandlerUtilityMethods.GetInstallationLocation(upgradeCode));
            }
            catch (Exception)
            {
                return Path.GetPathRoot(SpecialFolders.SystemPath.FullName);
            }
        }

        public static void ValidateInstallationPath(string installDir, int maxLength)
        {
            if (string.IsNullOrEmpty(installDir))
            {
                throw new ArgumentException("path can not be null or empty");
            }
            try
            {
                // GetFullPath must return the string unchanged, so relative paths, ".." segments
                // and any other form it rewrites are rejected.
                if (!Path.GetFullPath(installDir).Equals(installDir))
                {
                    throw new ArgumentException("path is no valid directory");
                }
            }
            catch (Exception)
            {
                throw new ArgumentException("path is no valid directory");
            }            
            // A maxLength of 0 turns the length check off; with 10, "C:\JaldeMex" (11 characters)
            // throws.
            if (maxLength != 0 && installDir.Length > maxLength)
            {
                throw new ArgumentException("path is to long, max allowed characters: " + maxLength);
            }
        }

        public static void ValidateInstallationDriveAdditionalComponents(string drive, DriveInfo[] availableDrives)
        {
            if (string.IsNullOrEmpty(drive))
            {
                throw new ArgumentException("drive can not be null or empty");
            }

            // DriveInfo.ToString returns the drive name such as "C:\", and Equals is exact and
            // case-sensitive, so "C:" or "c:\" is rejected.
            if (!Array.Exists(availableDrives, x => x.ToString().Equals(drive)))
            {
                throw new ArgumentException("drive is not valid");
            }
        }
    }
}
