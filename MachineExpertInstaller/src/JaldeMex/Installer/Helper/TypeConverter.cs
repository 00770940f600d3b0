/*
 * Maps an installation type to its localized display text from SharedStrings.
 */
using JaldeMex.Installer.Utilities;
using JaldeMex.Installer.Translations;

namespace JaldeMex.Installer.Helper
{
    class TypeConverter
    {
        public static string GetProcessType(InstallationType installationType)
        {
            switch (installationType)
            {
                case InstallationType.AddOnsPatches:
                    return SharedStrings.AddOnsPatches;
                case InstallationType.NewInstallation:
                    return SharedStrings.NewInstallation;
                case InstallationType.OfflineMedium:
                    return SharedStrings.OfflineMedium;
                case InstallationType.ModifySoftware:
                    return SharedStrings.ModifySoftware;
                // Any value outside the four listed cases, such as an undefined cast, yields an
                // empty string.
                default:
                    return string.Empty;
            }
        }
    }
}
