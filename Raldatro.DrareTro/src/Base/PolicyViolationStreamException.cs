/*
 * Stream exception for the PolicyViolation error type. Constructors that take a socket ID pass the
 * type to the base constructor, while the others call a base constructor without it and set
 * ErrorType afterward; the deserialization constructor leaves the type to whatever the base
 * restores from the serialized data.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;

namespace Raldatro.DrareTro.Base
{
    [Serializable()]
    [Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.Warning)]
    public class PolicyViolationStreamException : StreamException, ISerializable
    {
        #region Consturctors

        public PolicyViolationStreamException()
            : base()
        {
            ErrorType = StreamExceptionTypeEnum.PolicyViolation;
        }

        /// <summary>
        /// An empty description is passed, so only the socket ID and the error type are set.
        /// </summary>
        public PolicyViolationStreamException(long socketID)
            : base(socketID, "", StreamExceptionTypeEnum.PolicyViolation)
        { }

        public PolicyViolationStreamException(string description)
            : base(description)
        {
            ErrorType = StreamExceptionTypeEnum.PolicyViolation;
        }

        public PolicyViolationStreamException(long socketID, string description)
            : base(socketID, description, StreamExceptionTypeEnum.PolicyViolation)
        { }

        protected PolicyViolationStreamException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        public PolicyViolationStreamException(string description, Exception innerException)
            : base(description, innerException)
        {
            ErrorType = StreamExceptionTypeEnum.PolicyViolation;
        }

        public PolicyViolationStreamException(long socketID, string description, Exception innerException)
            : base(socketID, description, StreamExceptionTypeEnum.PolicyViolation, innerException)
        { }


        public PolicyViolationStreamException(long socketID, string description, XmlElement customExceptionInfo)
            : base(socketID, description, StreamExceptionTypeEnum.PolicyViolation, customExceptionInfo)
        { }

        public PolicyViolationStreamException(long socketID, string description, Exception innerException, XmlElement customExceptionInfo)
            : base(socketID, description, StreamExceptionTypeEnum.PolicyViolation, innerException, customExceptionInfo)
        { }

        #endregion

        #region Instance Members
        
        /// <summary>
        /// Lets callers compare an ErrorType against this kind without creating an instance.
        /// </summary>
        public const StreamExceptionTypeEnum ERROR_TYPE = StreamExceptionTypeEnum.PolicyViolation;
        #endregion //Instance Members
    }
}
