using System;
using System.Runtime.Serialization;
using System.Security;
using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
    /// <summary>
    ///   An exception which is raised when the underlying XML received by the <see cref = "JabberStream" />
    ///   within the context of the current XML stream is not proper XML.
    /// </summary>
    [Serializable()]
    [Traceable(TraceLevel.High)]
    public class XMLNotWellFormedStreamException : StreamException, ISerializable
    {
        /// <summary>
        /// Same value that every constructor either passes to the base or assigns afterwards, so it
        /// can be compared without an instance.
        /// </summary>
        public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.XMLNotWellFormed;

        /// <summary>
        ///   See <see cref = "StreamException.StreamException()" />
        /// </summary>
        public XMLNotWellFormedStreamException() : base()
        {
            // The parameterless and description-only base constructors take no error type, so it
            // is assigned after construction.
            ErrorType = StreamExceptionTypeEnum.XMLNotWellFormed;
        }

        /// <summary>
        ///   See <see cref = "StreamException.StreamException(Int64)" />
        /// </summary>
        public XMLNotWellFormedStreamException(long socketID) : base(socketID, string.Empty, StreamExceptionTypeEnum.XMLNotWellFormed)
        {
        }

        /// <summary>
        ///   See <see cref = "StreamException.StreamException(String)" />
        /// </summary>
        public XMLNotWellFormedStreamException(string description) : base(description)
        {
            ErrorType = StreamExceptionTypeEnum.XMLNotWellFormed;
        }

        /// <summary>
        ///   See <see cref = "StreamException.StreamException(Int64, String)" />
        /// </summary>
        public XMLNotWellFormedStreamException(long socketID, string description) : 
			base(socketID, description, StreamExceptionTypeEnum.XMLNotWellFormed)
		{}

        /// <summary>
        ///   See <see cref = "StreamException.StreamException(SerializationInfo, StreamingContext)" />
        /// </summary>
        protected XMLNotWellFormedStreamException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {}

        /// <summary>
        ///   See <see cref = "StreamException.StreamException(String, Exception)" />
        /// </summary>
        public XMLNotWellFormedStreamException(string description, Exception innerException) :
            base(description, innerException)
        {
            // The base overload that takes an inner exception has no error type parameter, so the
            // type is set here.
            ErrorType = StreamExceptionTypeEnum.XMLNotWellFormed;
        }

        /// <summary>
        ///   See <see cref = "StreamException.StreamException(Int64, String, Exception)" />
        /// </summary>
        public XMLNotWellFormedStreamException(long socketID, string description, Exception innerException) :
            base(socketID, description, StreamExceptionTypeEnum.XMLNotWellFormed, innerException)
        {}

        /// <summary>
        ///   See <see cref = "StreamException.StreamException(Int64, String, XmlElement)" />
        /// </summary>
        public XMLNotWellFormedStreamException(long socketID, string description, XmlElement customExceptionInfo) :
            base(socketID, description, StreamExceptionTypeEnum.XMLNotWellFormed, customExceptionInfo)
        {}

        /// <summary>
        ///   See <see cref = "StreamException.StreamException(Int64, String, Exception, XmlElement)" />
        /// </summary>
        public XMLNotWellFormedStreamException(long socketID, string description, Exception innerException, XmlElement customExceptionInfo) :
            base(socketID, description, StreamExceptionTypeEnum.XMLNotWellFormed, innerException, customExceptionInfo)
        {}
    }
}
