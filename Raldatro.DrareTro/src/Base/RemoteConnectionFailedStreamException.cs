/*
 * Stream exception for the RemoteConnectionFailed error type, which is published as ERROR_TYPE.
 * Constructors that take a socket ID pass the ID and the type to a StreamException overload. The
 * description-only and description-plus-inner-exception constructors call base overloads without a
 * type and assign ErrorType in their bodies.
 */
using System;
using System.Xml;
using System.Runtime.Serialization;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
    [Serializable]
    [Traceable(TraceLevel.Config)]
    public class RemoteConnectionFailedStreamException : StreamException, ISerializable
    {
        #region Constants
        /// <summary>
        /// Compile-time copy of the error type, usable without an instance.
        /// </summary>
        public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.RemoteConnectionFailed;
        #endregion

        #region Constructors
        public RemoteConnectionFailedStreamException()
        {
            this.ErrorType = StreamExceptionTypeEnum.RemoteConnectionFailed;
        }

        /// <summary>
        /// Chains to the socket-ID overload with an empty description, so the type is set there.
        /// </summary>
        public RemoteConnectionFailedStreamException(long socketID) : this(socketID, string.Empty)
        {
        }

        public RemoteConnectionFailedStreamException(string description) : base(description)
        {
            this.ErrorType = StreamExceptionTypeEnum.RemoteConnectionFailed;
        }

        public RemoteConnectionFailedStreamException(long socketID, string description) : base(socketID, description, StreamExceptionTypeEnum.RemoteConnectionFailed)
        {
        }

        /// <summary>
        /// Deserialization constructor; state is restored by the base.
        /// </summary>
        protected RemoteConnectionFailedStreamException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public RemoteConnectionFailedStreamException(string description, Exception innerException) : base(description, innerException)
        {
            this.ErrorType = StreamExceptionTypeEnum.RemoteConnectionFailed;
        }

        public RemoteConnectionFailedStreamException(long socketID, string description, Exception innerException) : base(socketID, description, StreamExceptionTypeEnum.RemoteConnectionFailed, innerException)
        {
        }

        /// <summary>
        /// The custom XML element travels to the base together with the socket ID and the type.
        /// </summary>
        public RemoteConnectionFailedStreamException(long socketID, string description, XmlElement customExceptionInfo)
            : base(socketID, description, StreamExceptionTypeEnum.RemoteConnectionFailed, customExceptionInfo)
        {
        }

        public RemoteConnectionFailedStreamException(long socketID, string description, Exception innerException, XmlElement customExceptionInfo)
            : base(socketID, description, StreamExceptionTypeEnum.RemoteConnectionFailed, innerException, customExceptionInfo)
        {
        }

        #endregion
    }

}
