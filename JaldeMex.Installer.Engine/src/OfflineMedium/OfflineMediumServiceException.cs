/*
 * Exception for the OfflineMedium services, with the standard message and inner-exception
 * constructors. Because it is Serializable, its protected constructor restores it from
 * SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace JaldeMex.Installer.Engine.OfflineMedium
{
    [Serializable]
    public class OfflineMediumServiceException : Exception
    {
        public OfflineMediumServiceException()
        { }

        public OfflineMediumServiceException(string message)
            : base(message)
        { }

        public OfflineMediumServiceException(string message, Exception innerException)
            : base(message, innerException)
        { }

        protected OfflineMediumServiceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
