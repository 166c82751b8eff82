using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer {
    /// <summary>
    /// Raised when a DNS lookup for a remote domain returns nothing. As with the connection failure
    /// type, the single-string constructor expects the domain and yields "No DNS results received
    /// for {domain}.", so passing a ready-made message would nest it inside that sentence. Only the
    /// two-argument form takes text as given and keeps the cause. Serialization needs both the
    /// attribute and the protected constructor; the base restores all state.
    /// </summary>
    [Serializable()]
    public class NoDnsResultsReceivedException : ApplicationException, ISerializable {
        /// <summary>
        /// Initializes a new instance of the <see cref="NoDnsResultsReceivedException"/> class.
        /// </summary>
        public NoDnsResultsReceivedException() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoDnsResultsReceivedException"/> class.
        /// </summary>
        /// <param name="toDomain">To domain.</param>
        public NoDnsResultsReceivedException(string toDomain)
            : base(string.Format("No DNS results received for {0}.", toDomain)) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoDnsResultsReceivedException"/> class.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="ex">The EX.</param>
        public NoDnsResultsReceivedException(string description, Exception ex)
            : base(description, ex) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoDnsResultsReceivedException"/> class.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        /// <exception cref="T:System.Runtime.Serialization.SerializationException">The class name is null or <see cref="P:System.Exception.HResult"/> is zero (0). </exception>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="info"/> parameter is null. </exception>
        protected NoDnsResultsReceivedException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) {
        }
    }
}
