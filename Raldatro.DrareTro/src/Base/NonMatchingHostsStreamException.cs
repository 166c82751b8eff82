using System;
using System.Runtime.Serialization;
using System.Security;
using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
    /// <summary>
    /// An exception which is raised when the Jabber ID presented by a remote entity
    /// is different from the entity being intended to being connected to
    /// </summary>
    [Serializable()]
    [Traceable(TraceLevel.High)]
    public class NonMatchingHostsStreamException : StreamException, ISerializable
    {
        /// <summary>
        /// Same value that every constructor either passes to the base or assigns afterwards, so it
        /// can be compared without an instance.
        /// </summary>
        public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.NonMatchingHosts;

        /// <summary>
        /// See <see cref="StreamException.StreamException()"/>
        /// </summary>
        public NonMatchingHostsStreamException() : base()
        {
            // The parameterless and description-only base constructors take no error type, so it
            // is assigned once construction has finished.
            this.ErrorType = StreamExceptionTypeEnum.NonMatchingHosts;
        }

        /// <summary>
        /// See <see cref="StreamException.StreamException(Int64)"/>
        /// </summary>
        public NonMatchingHostsStreamException(long socketID) : base(socketID, string.Empty, StreamExceptionTypeEnum.NonMatchingHosts)
            {}

        /// <summary>
        /// See <see cref="StreamException.StreamException(String)"/>
        /// </summary>
        public NonMatchingHostsStreamException(string description) : base(description)
        {
            this.ErrorType = StreamExceptionTypeEnum.NonMatchingHosts;
        }

        /// <summary>
        /// See <see cref="StreamException.StreamException(Int64, String)"/>
        /// </summary>
        public NonMatchingHostsStreamException(long socketID, string description) : 
			base(socketID, description, StreamExceptionTypeEnum.NonMatchingHosts)
		{}

        /// <summary>
        /// See <see cref="StreamException.StreamException(SerializationInfo, StreamingContext)"/>
        /// </summary>
        protected NonMatchingHostsStreamException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {}

        /// <summary>
        /// See <see cref="StreamException.StreamException(String, Exception)"/>
        /// </summary>
        public NonMatchingHostsStreamException(string description, Exception innerException) :
            base(description, innerException)
        {
            // The base overload that takes an inner exception has no error type parameter, so the
            // type is set here.
            this.ErrorType = StreamExceptionTypeEnum.NonMatchingHosts;
        }

        /// <summary>
        /// See <see cref="StreamException.StreamException(Int64, String, Exception)"/>
        /// </summary>
        public NonMatchingHostsStreamException(long socketID, string description, Exception innerException) :
            base(socketID, description, StreamExceptionTypeEnum.NonMatchingHosts, innerException)
        {}

        /// <summary>
        /// See <see cref="StreamException.StreamException(Int64, String, XmlElement)"/>
        /// </summary>
        public NonMatchingHostsStreamException(long socketID, string description, XmlElement customExceptionInfo) :
            base(socketID, description, StreamExceptionTypeEnum.NonMatchingHosts, customExceptionInfo)
        {}

        /// <summary>
        /// See <see cref="StreamException.StreamException(Int64, String, Exception, XmlElement)"/>
        /// </summary>
        public NonMatchingHostsStreamException(long socketID, string description, Exception innerException, XmlElement customExceptionInfo) :
            base(socketID, description, StreamExceptionTypeEnum.NonMatchingHosts, innerException, customExceptionInfo)
        {}
    }
}
