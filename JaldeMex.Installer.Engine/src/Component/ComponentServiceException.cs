/*
 * Defines the exception raised when a component operation fails. It has the usual empty, message
 * and message-with-inner-cause constructors, plus a protected serialization constructor so the
 * [Serializable] type can be rebuilt from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    ///     Exception for failing component operations.
    /// </summary>
    [Serializable]
    public class ComponentServiceException : Exception
    {
        public ComponentServiceException()
        {
            
        }

        public ComponentServiceException(string message) : base(message)
        {
            
        }

        public ComponentServiceException(string message, Exception inner) : base(message, inner)
        {
            
        }

        protected ComponentServiceException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
            
        }
    }
}
