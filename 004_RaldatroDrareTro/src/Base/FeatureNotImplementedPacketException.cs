using System;
using System.Runtime.Serialization;
using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
    [Serializable, Traceable( TraceLevel.Verbose )]
    public class FeatureNotImplementedPacketException : PacketException, ISerializable
    {
        public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.FeatureNotImplemented;
        public const PacketExceptionActionTypeEnum DEFAULT_ACTION = PacketExceptionActionTypeEnum.Cancel;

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

        public FeatureNotImplementedPacketException(Packet p, String message )
            : base( p, message )
        {

        }

        protected FeatureNotImplementedPacketException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public FeatureNotImplementedPacketException(String description, Packet originalPacket)
            : base(description, FeatureNotImplementedPacketException.ERROR_TYPE, originalPacket)
        {
            this.ActionType = FeatureNotImplementedPacketException.DEFAULT_ACTION;
        }

        public FeatureNotImplementedPacketException(String description, Exception innerException)
            : base(description, innerException)
        {
            this.ErrorType = FeatureNotImplementedPacketException.ERROR_TYPE;
            this.ActionType = FeatureNotImplementedPacketException.DEFAULT_ACTION;
        }

        public FeatureNotImplementedPacketException(String description, Packet originalPacket, PacketExceptionActionTypeEnum actionType)
            : base(description, FeatureNotImplementedPacketException.ERROR_TYPE, originalPacket, actionType)
        {
        }

        public FeatureNotImplementedPacketException(String description, Packet originalPacket, Exception innerException)
            : base(description, FeatureNotImplementedPacketException.ERROR_TYPE, originalPacket, innerException)
        {
            this.ActionType = FeatureNotImplementedPacketException.DEFAULT_ACTION;
        }

        public FeatureNotImplementedPacketException(String description, Packet originalPacket, XmlElement customExceptionInfo)
            : base(description, FeatureNotImplementedPacketException.ERROR_TYPE, originalPacket, customExceptionInfo)
        {
            this.ActionType = FeatureNotImplementedPacketException.DEFAULT_ACTION;
        }

        public FeatureNotImplementedPacketException(String description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType)
            : base(description, FeatureNotImplementedPacketException.ERROR_TYPE, originalPacket, innerException, actionType)
        {
        }

        public FeatureNotImplementedPacketException(String description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo)
            : base(description, FeatureNotImplementedPacketException.ERROR_TYPE, originalPacket, innerException, customExceptionInfo)
        {
            this.ActionType = FeatureNotImplementedPacketException.DEFAULT_ACTION;
        }

        public FeatureNotImplementedPacketException(String description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType)
            : base(description, FeatureNotImplementedPacketException.ERROR_TYPE, originalPacket, customExceptionInfo, actionType)
        {
        }

        public FeatureNotImplementedPacketException(String description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, XmlElement customExceptionInfo)
            : base(description, FeatureNotImplementedPacketException.ERROR_TYPE, originalPacket, innerException, actionType, customExceptionInfo)
        {
        }
    }
}
