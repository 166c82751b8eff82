/*
 * Declares a sealed, internal exception type that derives from QUAREVIAException, adds no state of
 * its own, and passes every constructor straight to the base class.
 */
#region

using System;
using System.Runtime.Serialization;
using QUAREVIA.Framework.Domain.DataContract.Exceptions;

#endregion

namespace QUAREVIA.Market.Service.OrdPosTrkAdapter
{
    [Serializable]
    internal sealed class OriResultException : QUAREVIAException
    {
        public OriResultException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the caught exception as the inner exception so its stack trace stays with the new
        /// message.
        /// </summary>
        public OriResultException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Runs during deserialization; since the class adds no fields, everything is restored by
        /// the base class.
        /// </summary>
        public OriResultException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
