using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer {
    /// <summary>
    /// Raised when the chat server for a remote domain cannot be reached. The single-string
    /// constructor takes a domain, not a message, and builds "XMPP server for domain {domain} could
    /// not be reached."; a null domain leaves a blank in that sentence. The two-argument form uses
    /// its text verbatim and keeps the cause. The attribute plus the protected constructor let
    /// instances be serialized, and the base restores all state because no fields are added.
    /// </summary>
    [Serializable()]
    public class S2SConnectionAttemptsFailedException : ApplicationException, ISerializable {
        /// <summary>
        /// Initializes a new instance of the <see cref="S2SConnectionAttemptsFailedException"/> class.
        /// </summary>
        public S2SConnectionAttemptsFailedException() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="S2SConnectionAttemptsFailedException"/> class.
        /// </summary>
        /// <param name="toDomain">To domain.</param>
        public S2SConnectionAttemptsFailedException(string toDomain)
            : base(string.Format("XMPP server for domain {0} could not be reached.", toDomain)) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="S2SConnectionAttemptsFailedException"/> class.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="ex">The EX.</param>
        public S2SConnectionAttemptsFailedException(string description, Exception ex)
            : base(description, ex) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="S2SConnectionAttemptsFailedException"/> class.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        /// <exception cref="T:System.Runtime.Serialization.SerializationException">The class name is null or <see cref="P:System.Exception.HResult"/> is zero (0). </exception>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="info"/> parameter is null. </exception>
        protected S2SConnectionAttemptsFailedException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) {
        }
    }
}
