using System;
using System.Runtime.Serialization;
using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
    /// <summary>
    /// Packet exception whose error type is always ResourceConstraint. The action is Wait unless a
    /// constructor is given one.
    /// </summary>
    [Serializable, Traceable( TraceLevel.Verbose )]
    public class ResourceConstraintPacketException : PacketException, ISerializable
    {
        public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.ResourceConstraint;
        public const PacketExceptionActionTypeEnum DEFAULT_ACTION = PacketExceptionActionTypeEnum.Wait;

        /// <summary>
        /// The parameterless base constructor sets neither field, so both are assigned here.
        /// </summary>
        public ResourceConstraintPacketException()
            : base()
        {
            this.ErrorType = ResourceConstraintPacketException.ERROR_TYPE;
            this.ActionType = ResourceConstraintPacketException.DEFAULT_ACTION;
        }

        public ResourceConstraintPacketException(String description)
            : base(description, ResourceConstraintPacketException.ERROR_TYPE)
        {
            this.ActionType = ResourceConstraintPacketException.DEFAULT_ACTION;
        }

        /// <summary>
        /// Deserialization path: ErrorType and ActionType are left to base(info, context), and the
        /// constants are not applied again.
        /// </summary>
        protected ResourceConstraintPacketException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ResourceConstraintPacketException(String description, Packet originalPacket)
            : base(description, ResourceConstraintPacketException.ERROR_TYPE, originalPacket)
        {
            this.ActionType = ResourceConstraintPacketException.DEFAULT_ACTION;
        }

        /// <summary>
        /// The caller's action type replaces DEFAULT_ACTION.
        /// </summary>
        public ResourceConstraintPacketException(String description, Packet originalPacket, PacketExceptionActionTypeEnum actionType)
            : base(description, ResourceConstraintPacketException.ERROR_TYPE, originalPacket, actionType)
        {
        }

        public ResourceConstraintPacketException(String description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType)
            : base(description, ResourceConstraintPacketException.ERROR_TYPE, originalPacket, customExceptionInfo, actionType)
        {
        }

        }
}
