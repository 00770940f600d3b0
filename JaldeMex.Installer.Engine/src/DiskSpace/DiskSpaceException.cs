/*
 * Exception type raised for disk space problems, adding no state of its own to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace JaldeMex.Installer.Engine.DiskSpace
{
    [Serializable]
    public class DiskSpaceException : Exception
    {
        public DiskSpaceException()
        {
        }

        public DiskSpaceException(string message)
            : base(message)
        {
        }

        public DiskSpaceException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data; with the Serializable attribute this allows
        /// formatter-based serialization.
        /// </summary>
        protected DiskSpaceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
