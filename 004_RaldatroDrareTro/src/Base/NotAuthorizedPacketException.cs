using System;
using System.Runtime.Serialization;
using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
    [Serializable, Traceable( TraceLevel.Verbose )]
    public class NotAuthorizedPacketException : PacketException, ISerializable
    {
        public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.NotAuthorized;
        public const PacketExceptionActionTypeEnum DEFAULT_ACTION = PacketExceptionActionTypeEnum.Authenticate;

        public NotAuthorizedPacketException()
            : base()
        {
            this.ErrorType = NotAuthorizedPacketException.ERROR_TYPE;
            this.ActionType = NotAuthorizedPacketException.DEFAULT_ACTION;
        }

        public NotAuthorizedPacketException(String description)
            : base(description, NotAuthorizedPacketException.ERROR_TYPE)
        {
            this.ActionType = NotAuthorizedPacketException.DEFAULT_ACTION;
        }

        public NotAuthorizedPacketException(Packet p, String message )
            : base( p, message )
        {

        }

        protected NotAuthorizedPacketException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public NotAuthorizedPacketException(String description, Packet originalPacket)
            : base(description, NotAuthorizedPacketException.ERROR_TYPE, originalPacket)
        {
            this.ActionType = NotAuthorizedPacketException.DEFAULT_ACTION;
        }

        public NotAuthorizedPacketException(String description, Exception innerException)
            : base(description, innerException)
        {
            this.ErrorType = NotAuthorizedPacketException.ERROR_TYPE;
            this.ActionType = NotAuthorizedPacketException.DEFAULT_ACTION;
        }

        public NotAuthorizedPacketException(String description, Packet originalPacket, PacketExceptionActionTypeEnum actionType)
            : base(description, NotAuthorizedPacketException.ERROR_TYPE, originalPacket, actionType)
        {
        }

        public NotAuthorizedPacketException(String description, Packet originalPacket, Exception innerException)
            : base(description, NotAuthorizedPacketException.ERROR_TYPE, originalPacket, innerException)
        {
            this.ActionType = NotAuthorizedPacketException.DEFAULT_ACTION;
        }

        public NotAuthorizedPacketException(String description, Packet originalPacket, XmlElement customExceptionInfo)
            : base(description, NotAuthorizedPacketException.ERROR_TYPE, originalPacket, customExceptionInfo)
        {
            this.ActionType = NotAuthorizedPacketException.DEFAULT_ACTION;
        }

        public NotAuthorizedPacketException(String description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType)
            : base(description, NotAuthorizedPacketException.ERROR_TYPE, originalPacket, innerException, actionType)
        {
        }

        public NotAuthorizedPacketException(String description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo)
            : base(description, NotAuthorizedPacketException.ERROR_TYPE, originalPacket, innerException, customExceptionInfo)
        {
            this.ActionType = NotAuthorizedPacketException.DEFAULT_ACTION;
        }

        public NotAuthorizedPacketException(String description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType)
            : base(description, NotAuthorizedPacketException.ERROR_TYPE, originalPacket, customExceptionInfo, actionType)
        {
        }

        public NotAuthorizedPacketException(String description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, XmlElement customExceptionInfo)
            : base(description, NotAuthorizedPacketException.ERROR_TYPE, originalPacket, innerException, actionType, customExceptionInfo)
        {
        }
    }
}
