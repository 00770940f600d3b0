/*
 * Exception type for required component problems, carrying only what Exception itself carries.
 */
using System;
using System.Runtime.Serialization;

namespace JaldeMex.Installer.Engine.RequiredComponents
{
    [Serializable]
    public class RequiredComponentException : Exception
    {
        public RequiredComponentException()
        {
        }
        public RequiredComponentException(string message)
            : base(message)
        {
        }

        public RequiredComponentException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Restores the message and inner exception from SerializationInfo, pairing with the
        /// Serializable attribute on the class.
        /// </summary>
        protected RequiredComponentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
