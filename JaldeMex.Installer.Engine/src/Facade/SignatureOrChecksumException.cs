using System;

namespace JaldeMex.Installer.Engine.Facade
{
    /// <summary>
    /// Exception use to warn that a problem exist when checking component signature or checksum
    /// </summary>
    public class SignatureOrChecksumException : Exception
    {
        //--------------------------------------------------------------
        #region Constructor
        //--------------------------------------------------------------
        public SignatureOrChecksumException()
        {
        }

        /// <summary>
        /// Message-only form for signature or checksum failures that have no underlying exception.
        /// </summary>
        public SignatureOrChecksumException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the original failure, such as a cryptography or I/O error, as InnerException.
        /// </summary>
        public SignatureOrChecksumException(string message, Exception inner)
            : base(message, inner)
        {
        }
        #endregion Constructor
    }
}
