/*
 * Exception that ExtractorService throws around extraction failures; it offers the four standard
 * constructors, including the protected one used to deserialize it under the Serializable
 * attribute.
 */
using System;
using System.Runtime.Serialization;

namespace JaldeMex.Installer.Engine.Extractor
{
    [Serializable]
    public class ExtractorServiceException : Exception
    {
        public ExtractorServiceException()
        {
        }

        public ExtractorServiceException(string message) : base(message)
        {
        }

        public ExtractorServiceException(string message, Exception inner) : base(message, inner)
        {
        }

        protected ExtractorServiceException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
