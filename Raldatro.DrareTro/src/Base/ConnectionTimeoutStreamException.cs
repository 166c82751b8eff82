/*
 * Exception that marks a stream connection timeout. Every constructor leaves ErrorType at
 * ConnectionTimeout. Overloads that take a socket ID pass
 * StreamExceptionTypeEnum.ConnectionTimeout to the base constructor along with the description,
 * inner exception or custom XML detail. Overloads whose base constructor takes no type assign
 * ErrorType in the body instead. The serialization constructor leaves restoring all state to
 * StreamException, and ERROR_TYPE exposes the same enum value as a compile-time constant.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{

    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    [Traceable(TraceLevel.Full)]
    public class ConnectionTimeoutStreamException : StreamException, ISerializable
    {

        /// <summary>
    /// 
    /// </summary>
        public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.ConnectionTimeout;

        /// <summary>
        /// 
        /// </summary>
        public ConnectionTimeoutStreamException()
            : base()
        {
            // The parameterless base constructor receives no error type, so the type is assigned
            // after it has run. Without this line this constructor would not set
            // ConnectionTimeout.
            ErrorType = StreamExceptionTypeEnum.ConnectionTimeout;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="socketID"></param>
        public ConnectionTimeoutStreamException(long socketID)
            : base(socketID, String.Empty, StreamExceptionTypeEnum.ConnectionTimeout)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="description"></param>
        public ConnectionTimeoutStreamException(string description)
            : base(description)
        {
            // base(description) takes no type argument, so ErrorType is fixed here in the body.
            // The overload that also takes a socketID passes the type through its base call
            // instead.
            ErrorType = StreamExceptionTypeEnum.ConnectionTimeout;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="socketID"></param>
        /// <param name="description"></param>
        public ConnectionTimeoutStreamException(long socketID, string description)
            : base(socketID, description, StreamExceptionTypeEnum.ConnectionTimeout)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ConnectionTimeoutStreamException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="description"></param>
        /// <param name="innerException"></param>
        public ConnectionTimeoutStreamException(string description, Exception innerException)
            : base(description, innerException)
        {
            // The description and inner-exception pair goes to a base overload with no type
            // parameter, so ErrorType is set here. The overload that also takes a socketID passes
            // the type through the base call and needs no body.
            ErrorType = StreamExceptionTypeEnum.ConnectionTimeout;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="socketID"></param>
        /// <param name="description"></param>
        /// <param name="innerException"></param>
        public ConnectionTimeoutStreamException(long socketID, string description, Exception innerException)
            : base(socketID, description, StreamExceptionTypeEnum.ConnectionTimeout, innerException)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="socketID"></param>
        /// <param name="description"></param>
        /// <param name="customExceptionInfo"></param>
        public ConnectionTimeoutStreamException(long socketID, string description, XmlElement customExceptionInfo)
            : base(socketID, description, StreamExceptionTypeEnum.ConnectionTimeout, customExceptionInfo)
        {
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="socketID"></param>
        /// <param name="description"></param>
        /// <param name="innerException"></param>
        /// <param name="customExceptionInfo"></param>
        public ConnectionTimeoutStreamException(long socketID, string description, Exception innerException, XmlElement customExceptionInfo)
            : base(socketID, description, StreamExceptionTypeEnum.ConnectionTimeout, innerException, customExceptionInfo)
        {
        }
    }
}
