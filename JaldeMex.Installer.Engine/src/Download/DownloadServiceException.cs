/*
 * Marks failures raised by the download service, with the standard set of exception constructors,
 * so callers can catch download errors apart from other exceptions.
 */
using System;
using System.Runtime.Serialization;

namespace JaldeMex.Installer.Engine.Download
{
    [Serializable]
    public class DownloadServiceException : Exception
    {
        public DownloadServiceException()
        {
        }

        public DownloadServiceException(string message)
            : base(message)
        {
        }

        public DownloadServiceException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialization constructor that goes with [Serializable], so the exception can be
        /// rebuilt from SerializationInfo after crossing a serialization boundary.
        /// </summary>
        protected DownloadServiceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
