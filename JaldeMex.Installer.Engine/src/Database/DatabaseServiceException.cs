/*
 * Defines a serializable exception for database service errors, offering the usual empty, message
 * and inner-exception constructors.
 */
using System;

namespace JaldeMex.Installer.Engine.Database
{
    [Serializable]
    public class DatabaseServiceException : Exception
    {
        public DatabaseServiceException()
        {
        }

        public DatabaseServiceException(string message)
            : base(message)
        {
        }

        public DatabaseServiceException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Lets serialization rebuild the exception from stored data; it works with the
        /// Serializable attribute above.
        /// </summary>
        protected DatabaseServiceException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
