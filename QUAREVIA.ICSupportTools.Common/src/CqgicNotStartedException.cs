using System;
using System.Runtime.Serialization;
using QUAREVIA.Framework.Domain.DataContract.Exceptions;

namespace QUAREVIA.ICSupportTools.Common
{
    /// <summary>
    /// The exception that is thrown when the application is not properly started.
    /// </summary>
    [Serializable]
    public class CqgicNotStartedException : QUAREVIAException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CqgicNotStartedException"/> class.
        /// </summary>
        public CqgicNotStartedException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CqgicNotStartedException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public CqgicNotStartedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CqgicNotStartedException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception. </param>
        /// <param name="inner">The exception that is the cause of the current exception. If the <paramref name="inner"/> parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public CqgicNotStartedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CqgicNotStartedException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown. </param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected CqgicNotStartedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
