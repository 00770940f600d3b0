/*
 * Exception for Windows Installer failures. Its constructors can take the message text from
 * NativeMethods.MsiErrorText for an MSI error code, optionally wrapping an inner exception.
 */
using System;
using System.Runtime.Serialization;
using JaldeMex.Installer.WindowsApi;
using static JaldeMex.Installer.WindowsApi.WindowsApi.Msi;
using MsiError = JaldeMex.Installer.WindowsApi.WindowsApi.Msi.MSI_ERROR;

namespace JaldeMex.Installer.Engine.MsiSeviceHandler
{
    [Serializable]
    public class MsiInstallerException : Exception
    {
        public MsiInstallerException()
        {
        }

        public MsiInstallerException(string message, Exception exception) : base(message, exception)
        {
        }

        public MsiInstallerException(MsiError msiError)
            : base(NativeMethods.MsiErrorText[msiError])
        {
        }

        public MsiInstallerException(MsiError msiError, Exception inner) : base(NativeMethods.MsiErrorText[msiError],
            inner)
        {
        }

        /// <summary>
        /// Deserialization constructor required by the Serializable attribute.
        /// </summary>
        protected MsiInstallerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
