using System;
using System.Runtime.Serialization;
using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
    /// <summary>
    /// Packet exception whose error type is always NotAuthorized. The action is Authenticate unless
    /// a constructor is given one.
    /// </summary>
    [Serializable, Traceable( TraceLevel.Verbose )]
    public class NotAuthorizedPacketException : PacketException, ISerializable
    {
        public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.NotAuthorized;
        public const PacketExceptionActionTypeEnum DEFAULT_ACTION = PacketExceptionActionTypeEnum.Authenticate;

        /// <summary>
        /// The parameterless base constructor sets neither field, so both are assigned here.
        /// </summary>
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

        /// <summary>
        /// Deserialization path: ErrorType and ActionType are left to base(info, context), and the
        /// constants are not applied again.
        /// </summary>
        protected NotAuthorizedPacketException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public NotAuthorizedPacketException(String description, Packet originalPacket)
            : base(description, NotAuthorizedPacketException.ERROR_TYPE, originalPacket)
        {
            this.ActionType = NotAuthorizedPacketException.DEFAULT_ACTION;
        }

        /// <summary>
        /// The caller's action type replaces DEFAULT_ACTION.
        /// </summary>
        public NotAuthorizedPacketException(String description, Packet originalPacket, PacketExceptionActionTypeEnum actionType)
            : base(description, NotAuthorizedPacketException.ERROR_TYPE, originalPacket, actionType)
        {
        }

        public NotAuthorizedPacketException(String description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType)
            : base(description, NotAuthorizedPacketException.ERROR_TYPE, originalPacket, customExceptionInfo, actionType)
        {
        }

        }
}
