using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Core.SASL
{
    /// <summary>
    /// Exception that is thrown when the server unexpectedly closes the stream earlier then expected
    /// during the auth handshake.
    /// </summary>
    [Serializable]
    public class UnexpectedStreamCloseException : System.ApplicationException
    {
        /// <summary>
        /// Create a new UnexpectedStreamCloseException exception with the default message.
        /// </summary>
        public UnexpectedStreamCloseException() : this(
          "An unexpected stream close has occurred during the auth process.")
        { }

        /// <summary>
        /// Create a new UnexpectedStreamCloseException exception with the specified message.
        /// </summary>
        /// <param name="description">The error message.</param>
        public UnexpectedStreamCloseException(string description) : base(description) { }

        /// <summary>
        /// Create a new UnexpectedStreamCloseException exception that is associated with a serialization stream.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected UnexpectedStreamCloseException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Create a new UnexpectedStreamCloseException exception with the specified message and and inner exception.
        /// </summary>
        /// <param name="description">The error message.</param>
        /// <param name="innerExeception">The inner exception message.</param>
        public UnexpectedStreamCloseException(string description, Exception innerExeception) : base(description, innerExeception) { }
    }
}
