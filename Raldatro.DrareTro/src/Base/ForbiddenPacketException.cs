/*
 * Defines the exception raised for a forbidden packet. Every constructor forwards to a
 * PacketException constructor. Where that base call accepts an error type, ERROR_TYPE is passed;
 * otherwise ErrorType is assigned in the body. Most constructors then default ActionType to
 * Authenticate. Overloads that take an explicit action type pass it to the base and leave it as
 * given. The (Packet, String) overload and the serialization constructor set neither value, so
 * both come from the base.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
    [Serializable, Traceable( TraceLevel.Verbose )]
    public class ForbiddenPacketException : PacketException, ISerializable
    {
        public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.Forbidden;
        public const PacketExceptionActionTypeEnum DEFAULT_ACTION = PacketExceptionActionTypeEnum.Authenticate;

        /// <summary>
        /// The parameterless base call takes no error type, so both the error type and the default
        /// action are assigned here after it returns.
        /// </summary>
        public ForbiddenPacketException()
            : base()
        {
            this.ErrorType = ForbiddenPacketException.ERROR_TYPE;
            this.ActionType = ForbiddenPacketException.DEFAULT_ACTION;
        }

        public ForbiddenPacketException(String description)
            : base(description, ForbiddenPacketException.ERROR_TYPE)
        {
            this.ActionType = ForbiddenPacketException.DEFAULT_ACTION;
        }

        /// <summary>
        /// Neither ErrorType nor ActionType is assigned here, so this overload carries whatever the
        /// base (Packet, String) constructor leaves, not necessarily Forbidden or Authenticate.
        /// </summary>
        public ForbiddenPacketException(Packet p, String message )
            : base( p, message )
        {

        }


        /// <summary>
        /// This is the deserialization constructor. All state is restored by the base from the
        /// serialized data, and no defaults are applied on top.
        /// </summary>
        protected ForbiddenPacketException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ForbiddenPacketException(String description, Packet originalPacket)
            : base(description, ForbiddenPacketException.ERROR_TYPE, originalPacket)
        {
            this.ActionType = ForbiddenPacketException.DEFAULT_ACTION;
        }

        /// <summary>
        /// The base (string, Exception) overload takes no error type, so ErrorType is set in the
        /// body, just as in the parameterless constructor.
        /// </summary>
        public ForbiddenPacketException(String description, Exception innerException)
            : base(description, innerException)
        {
            this.ErrorType = ForbiddenPacketException.ERROR_TYPE;
            this.ActionType = ForbiddenPacketException.DEFAULT_ACTION;
        }

        /// <summary>
        /// The caller's actionType is passed through unchanged, and DEFAULT_ACTION is not applied
        /// in this overload.
        /// </summary>
        public ForbiddenPacketException(String description, Packet originalPacket, PacketExceptionActionTypeEnum actionType)
            : base(description, ForbiddenPacketException.ERROR_TYPE, originalPacket, actionType)
        {
        }

        public ForbiddenPacketException(String description, Packet originalPacket, Exception innerException)
            : base(description, ForbiddenPacketException.ERROR_TYPE, originalPacket, innerException)
        {
            this.ActionType = ForbiddenPacketException.DEFAULT_ACTION;
        }

        public ForbiddenPacketException(String description, Packet originalPacket, XmlElement customExceptionInfo)
            : base(description, ForbiddenPacketException.ERROR_TYPE, originalPacket, customExceptionInfo)
        {
            this.ActionType = ForbiddenPacketException.DEFAULT_ACTION;
        }

        public ForbiddenPacketException(String description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType)
            : base(description, ForbiddenPacketException.ERROR_TYPE, originalPacket, innerException, actionType)
        {
        }

        public ForbiddenPacketException(String description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo)
            : base(description, ForbiddenPacketException.ERROR_TYPE, originalPacket, innerException, customExceptionInfo)
        {
            this.ActionType = ForbiddenPacketException.DEFAULT_ACTION;
        }

        public ForbiddenPacketException(String description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType)
            : base(description, ForbiddenPacketException.ERROR_TYPE, originalPacket, customExceptionInfo, actionType)
        {
        }

        public ForbiddenPacketException(String description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, XmlElement customExceptionInfo)
            : base(description, ForbiddenPacketException.ERROR_TYPE, originalPacket, innerException, actionType, customExceptionInfo)
        {
        }
    }
}
