/*
 * An exception type derived from QUAREVIAException, whose constructors mirror the base
 * constructors and pass their arguments straight through.
 */
using QUAREVIA.Framework.Domain.DataContract.Exceptions;
using System;
using System.Runtime.Serialization;

namespace QUAREVIA.Market.Client.ImsConnection
{
    public class ImsDataAccessException : QUAREVIAException
    {
        public ImsDataAccessException() { }
        public ImsDataAccessException(string message) : base(message) { }
        public ImsDataAccessException(string message, Exception innerException)
            : base(message, innerException) { }
        /// <summary>
        /// Serialization constructor, used when a formatter rebuilds the exception from
        /// SerializationInfo; the base restores the message and inner exception.
        /// </summary>
        protected ImsDataAccessException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
