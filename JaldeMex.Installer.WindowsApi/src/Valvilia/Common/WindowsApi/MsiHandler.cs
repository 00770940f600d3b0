using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JaldeMex.Installer.WindowsApi.WindowsApi;

namespace JaldeMex.Installer.WindowsApi
{
    /// <summary>
    /// The installer engine's calls into Windows Installer, over the P/Invoke declarations in
    /// Msi.NativeMethods.
    /// </summary>
    public static class MsiHandler
    {
        /// <summary>
        /// The message types an external UI handler gets during an install or removal.
        /// </summary>
        private const Msi.INSTALLOGMODE UiMessages =
            Msi.INSTALLOGMODE.INSTALLOGMODE_FATALEXIT | Msi.INSTALLOGMODE.INSTALLOGMODE_ERROR |
            Msi.INSTALLOGMODE.INSTALLOGMODE_WARNING | Msi.INSTALLOGMODE.INSTALLOGMODE_USER |
            Msi.INSTALLOGMODE.INSTALLOGMODE_INFO | Msi.INSTALLOGMODE.INSTALLOGMODE_FILESINUSE |
            Msi.INSTALLOGMODE.INSTALLOGMODE_RMFILESINUSE | Msi.INSTALLOGMODE.INSTALLOGMODE_RESOLVESOURCE |
            Msi.INSTALLOGMODE.INSTALLOGMODE_OUTOFDISKSPACE | Msi.INSTALLOGMODE.INSTALLOGMODE_ACTIONSTART |
            Msi.INSTALLOGMODE.INSTALLOGMODE_ACTIONDATA | Msi.INSTALLOGMODE.INSTALLOGMODE_PROGRESS |
            Msi.INSTALLOGMODE.INSTALLOGMODE_COMMONDATA | Msi.INSTALLOGMODE.INSTALLOGMODE_INITIALIZE |
            Msi.INSTALLOGMODE.INSTALLOGMODE_TERMINATE | Msi.INSTALLOGMODE.INSTALLOGMODE_SHOWDIALOG;

        /// <summary>
        /// True when a product of this upgrade code is installed; productCode is then the first
        /// one found, else empty.
        /// </summary>
        public static bool IsUpgradeCodeInstalled(Guid upgradeCode, out string productCode)
        {
            productCode = GetRelatedProducts(upgradeCode).FirstOrDefault() ?? string.Empty;
            return productCode.Length > 0;
        }

        public static bool IsProductCodeInstalled(string productCode, Guid upgradeCode)
        {
            return Guid.TryParse(productCode, out var code) &&
                   GetRelatedProducts(upgradeCode).Any(related => new Guid(related) == code);
        }

        /// <summary>
        /// Fills the value of each property named by a key of the dictionary; a property the
        /// product doesn't have keeps its value.
        /// </summary>
        public static void GetInstalledProductProperties(Guid productCode, Dictionary<string, string> properties)
        {
            foreach (var property in properties.Keys.ToList())
            {
                var value = GetProductInfo(productCode.ToString("B"), property);
                if (value != null)
                    properties[property] = value;
            }
        }

        /// <summary>
        /// False when the product isn't installed or its VersionString isn't a version.
        /// </summary>
        public static bool GetInstalledVersion(string productCode, out Version version)
        {
            version = null;
            return Guid.TryParse(productCode, out var code) &&
                   Version.TryParse(GetProductInfo(code.ToString("B"), Msi.ProductInfoProperties.INSTALLPROPERTY_VERSIONSTRING), out version);
        }

        /// <summary>
        /// Null when the product isn't installed or has no package code.
        /// </summary>
        public static string GetInstalledPackageCode(string productCode)
        {
            return Guid.TryParse(productCode, out var code)
                ? GetProductInfo(code.ToString("B"), Msi.ProductInfoProperties.INSTALLPROPERTY_PACKAGECODE)
                : null;
        }

        /// <summary>
        /// Installs the package with the command line's PROPERTY=value pairs; the handler gets the
        /// installer's messages for the length of the call.
        /// </summary>
        public static Msi.MSI_ERROR InstallMsi(string packagePath, string commandLine, Msi.InstallUiHandlerRecord uiHandler)
        {
            Msi.NativeMethods.MsiSetExternalUIRecord(uiHandler, UiMessages, IntPtr.Zero, out var previousHandler);
            try
            {
                return (Msi.MSI_ERROR)Msi.NativeMethods.MsiInstallProduct(packagePath, commandLine);
            }
            finally
            {
                Msi.NativeMethods.MsiSetExternalUIRecord(previousHandler, UiMessages, IntPtr.Zero, out _);
            }
        }

        /// <summary>
        /// Sets the product to installState (Absent removes it), the handler getting the
        /// installer's messages for the length of the call.
        /// </summary>
        public static Msi.MSI_ERROR UnInstallMsi(string productCode, Msi.INSTALLLEVEL installLevel, Msi.INSTALLSTATE installState,
            Msi.InstallUiHandlerRecord uiHandler, string commandLine = null)
        {
            Msi.NativeMethods.MsiSetExternalUIRecord(uiHandler, UiMessages, IntPtr.Zero, out var previousHandler);
            try
            {
                return (Msi.MSI_ERROR)Msi.NativeMethods.MsiConfigureProductEx(productCode, installLevel, installState, commandLine);
            }
            finally
            {
                Msi.NativeMethods.MsiSetExternalUIRecord(previousHandler, UiMessages, IntPtr.Zero, out _);
            }
        }

        private static List<string> GetRelatedProducts(Guid upgradeCode)
        {
            var products = new List<string>();
            var productCode = new StringBuilder(39);
            for (uint index = 0;
                 Msi.NativeMethods.MsiEnumRelatedProducts(upgradeCode.ToString("B"), 0, index, productCode) == (uint)Msi.MSI_ERROR.ERROR_SUCCESS;
                 index++)
                products.Add(productCode.ToString());
            return products;
        }

        /// <summary>
        /// Null when the product isn't installed or lacks the property.
        /// </summary>
        private static string GetProductInfo(string productCode, string property)
        {
            var value = new StringBuilder(64);
            var length = value.Capacity;
            var result = (Msi.MSI_ERROR)Msi.NativeMethods.MsiGetProductInfo(productCode, property, value, ref length);
            if (result == Msi.MSI_ERROR.ERROR_MORE_DATA)
            {
                value.Capacity = ++length;
                result = (Msi.MSI_ERROR)Msi.NativeMethods.MsiGetProductInfo(productCode, property, value, ref length);
            }
            return result == Msi.MSI_ERROR.ERROR_SUCCESS ? value.ToString() : null;
        }
    }
}
