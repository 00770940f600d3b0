/*
 * Defines a sealed, serializable exception that carries no data of its own; the private
 * constructor lets serialization rebuild it after transfer.
 */
using System;
using System.Runtime.Serialization;

namespace Valvilia.Common.RemotingTypes
{
    [Serializable]
    public sealed class ItemNotFoundException : Exception
    {
        public ItemNotFoundException()
        {
        }

        private ItemNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
