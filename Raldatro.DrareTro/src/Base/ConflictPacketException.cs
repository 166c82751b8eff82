using System;
using System.Runtime.Serialization;
using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
    /// <summary>
    /// The conflict packet error. Unless the caller passes an action type, the action defaults to
    /// Cancel.
    /// </summary>
    [Serializable, Traceable( TraceLevel.Verbose )]
    public class ConflictPacketException : PacketException, ISerializable
    {
        public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.Conflict;
        public const PacketExceptionActionTypeEnum DEFAULT_ACTION = PacketExceptionActionTypeEnum.Cancel;

        /// <summary>
        /// Both the error type and the action are set after the base constructor, which takes
        /// neither.
        /// </summary>
        public ConflictPacketException()
            : base()
        {
            this.ErrorType = ConflictPacketException.ERROR_TYPE;
            this.ActionType = ConflictPacketException.DEFAULT_ACTION;
        }

        public ConflictPacketException(String description)
            : base(description, ConflictPacketException.ERROR_TYPE)
        {
            this.ActionType = ConflictPacketException.DEFAULT_ACTION;
        }

        /// <summary>
        /// Deserialization does not apply the Cancel default, so whatever the base reads from info
        /// is kept.
        /// </summary>
        protected ConflictPacketException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ConflictPacketException(String description, Packet originalPacket)
            : base(description, ConflictPacketException.ERROR_TYPE, originalPacket)
        {
            this.ActionType = ConflictPacketException.DEFAULT_ACTION;
        }

        /// <summary>
        /// The caller's action type is used as given, with no Cancel default.
        /// </summary>
        public ConflictPacketException(String description, Packet originalPacket, PacketExceptionActionTypeEnum actionType)
            : base(description, ConflictPacketException.ERROR_TYPE, originalPacket, actionType)
        {
        }

        public ConflictPacketException(String description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType)
            : base(description, ConflictPacketException.ERROR_TYPE, originalPacket, customExceptionInfo, actionType)
        {
        }

        }
}
