/*
 * Reads details of installed MSI products. Each lookup first resolves an upgrade code to an
 * installed product code, then asks for one named property through a dictionary seeded with that
 * property's name.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Installer.Environment;

namespace JaldeMex.Installer.Engine.MsiSeviceHandler
{
    public static class MsiHandlerUtilityMethods
    {
        public static string GetInstallationLocation(string upgradeCode)
        {
            string productCode;

            // new Guid throws FormatException for a string that is not a GUID. An upgrade code
            // with no installed product yields an empty string.
            if (!WindowsApi.MsiHandler.IsUpgradeCodeInstalled(new Guid(upgradeCode), out productCode))
                return string.Empty;

            // The key names the property to fetch; its empty value is returned unchanged unless
            // the call fills it.
            var dictionary = new Dictionary<string, string> { { "InstallLocation", string.Empty } };
            WindowsApi.MsiHandler.GetInstalledProductProperties(new Guid(productCode), dictionary);

            return dictionary["InstallLocation"];
        }

        public static string GetMeiInstalledVersion()
        {
            string productCode;

            if (!WindowsApi.MsiHandler.IsUpgradeCodeInstalled(
                new Guid(SpecialGuids.MeiUpgradeCodeGuid.ToString("B")),
                out productCode)) return string.Empty;

            var dictionary = new Dictionary<string, string> { { "VersionString", string.Empty } };
            WindowsApi.MsiHandler.GetInstalledProductProperties(new Guid(productCode), dictionary);

            return dictionary["VersionString"];
        }

        public static Guid GetRepoServiceUpgradeCode
        {
            // Formats the GUID in braced form and parses it back, producing a fresh equal value on
            // every read.
            get { return new Guid(SpecialGuids.RepoServiceUpgradeCodeGuid.ToString("B")); }
        }
    }
}
