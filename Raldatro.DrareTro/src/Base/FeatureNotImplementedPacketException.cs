using System;
using System.Runtime.Serialization;
using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
    /// <summary>
    /// Packet exception whose error type is always FeatureNotImplemented. The action is Cancel
    /// unless a constructor is given an explicit action type.
    /// </summary>
    [Serializable, Traceable( TraceLevel.Verbose )]
    public class FeatureNotImplementedPacketException : PacketException, ISerializable
    {
        public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.FeatureNotImplemented;
        public const PacketExceptionActionTypeEnum DEFAULT_ACTION = PacketExceptionActionTypeEnum.Cancel;

        /// <summary>
        /// The parameterless base constructor sets neither field, so both are assigned here.
        /// </summary>
        public FeatureNotImplementedPacketException()
            : base()
        {
            this.ErrorType = FeatureNotImplementedPacketException.ERROR_TYPE;
            this.ActionType = FeatureNotImplementedPacketException.DEFAULT_ACTION;
        }

        public FeatureNotImplementedPacketException(String description)
            : base(description, FeatureNotImplementedPacketException.ERROR_TYPE)
        {
            this.ActionType = FeatureNotImplementedPacketException.DEFAULT_ACTION;
        }

        /// <summary>
        /// Deserialization path: ErrorType and ActionType are left to base(info, context), and the
        /// constants are not applied again.
        /// </summary>
        protected FeatureNotImplementedPacketException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public FeatureNotImplementedPacketException(String description, Packet originalPacket)
            : base(description, FeatureNotImplementedPacketException.ERROR_TYPE, originalPacket)
        {
            this.ActionType = FeatureNotImplementedPacketException.DEFAULT_ACTION;
        }

        /// <summary>
        /// The caller's action type replaces DEFAULT_ACTION.
        /// </summary>
        public FeatureNotImplementedPacketException(String description, Packet originalPacket, PacketExceptionActionTypeEnum actionType)
            : base(description, FeatureNotImplementedPacketException.ERROR_TYPE, originalPacket, actionType)
        {
        }

        public FeatureNotImplementedPacketException(String description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType)
            : base(description, FeatureNotImplementedPacketException.ERROR_TYPE, originalPacket, customExceptionInfo, actionType)
        {
        }

        }
}
