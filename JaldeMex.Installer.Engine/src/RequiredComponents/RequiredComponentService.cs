/*
 * Checks the local machine registry for an installed .NET Framework version, and implements a
 * disposal pattern that only records being disposed. IsDotNetVersionInstalled is static, so it
 * needs no instance and is unaffected by Dispose.
 */
using System;
using Microsoft.Win32;

namespace JaldeMex.Installer.Engine.RequiredComponents
{
    public class RequiredComponentService : IBaseService, IDisposable
    {
        #region Members

        bool _disposed = false;

        #endregion Members

        #region Methods

        /// <summary>
        /// checks if .net is installed or not.
        /// </summary>
        public static bool IsDotNetVersionInstalled(string dotNetVersion)
        {
            bool result = false;

            using (var baseRegistryKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, ""))
            {
                // A null version returns false without reading any subkey.
                if (dotNetVersion != null)
                {
                    using (RegistryKey ndpKey =
                    baseRegistryKey.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\" + dotNetVersion))
                    {
                        // True only if the NDP subkey for the version exists and its SP value
                        // reads as the string "1"; for example version "v3.5" with SP 1 yields
                        // true, while SP 0 or a missing key yields false.
                        if (ndpKey != null && ndpKey.GetValue("SP") != null &&
                            "1".Equals(ndpKey.GetValue("SP").ToString()))
                        {
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        #endregion Methods

        #region Dispose
        
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!_disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    _disposed = true;
                }
            }
        }

        public void Dispose()
        {
            // Repeated calls do nothing once the flag is set.
            if (!_disposed)
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        #endregion Dispose
    }
}
