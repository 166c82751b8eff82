using System;
using System.Runtime.Serialization;
using System.Security;
using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
    /// <summary>
    /// An exception which is raised when a remote entitity is unable to locate a
    /// service that should be associated with a service which a <see cref="Packet"/>
    /// instance being handled is accessing. An example of which is trying to access
    /// a MUC Room from within the context of a <see cref="DrareTroSession"/>. If the room is unavailable
    /// this exception is thrown.
    /// </summary>
    [Serializable()]
    [Traceable(TraceLevel.High)]
    public class ItemNotFoundPacketException : PacketException, ISerializable
    {
        public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.ItemNotFound;

        /// <summary>
        /// See <see cref="PacketException.PacketException()"/>
        /// </summary>
        public ItemNotFoundPacketException()
            : base()
        {
            ErrorType = PacketExceptionTypeEnum.ItemNotFound;
        }

        /// <summary>
        /// See <see cref="PacketException.PacketException(string)"/>
        /// </summary>
        public ItemNotFoundPacketException(string description)
            : base(description, PacketExceptionTypeEnum.ItemNotFound)
        { }

        public ItemNotFoundPacketException(Packet p, string message)
            : base(p, message)
        {
            ErrorType = PacketExceptionTypeEnum.ItemNotFound;
        }

        /// <summary>
        /// See <see cref="PacketException.PacketException(System.Runtime.Serialization.SerializationInfo, System.Runtime.Serialization.StreamingContext)"/>
        /// </summary>
        protected ItemNotFoundPacketException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// See <see cref="PacketException.PacketException(string, PacketExceptionTypeEnum, Packet)"/>
        /// </summary>
        public ItemNotFoundPacketException(string description, Packet originalPacket)
            : base(description, PacketExceptionTypeEnum.ItemNotFound, originalPacket)
        { }

        /// <summary>
        /// See <see cref="PacketException.PacketException(string, Exception)"/>
        /// </summary>
        public ItemNotFoundPacketException(string description, Exception innerException)
            : base(description, innerException)
        {
            ErrorType = PacketExceptionTypeEnum.ItemNotFound;
        }

        /// <summary>
        /// See <see cref="PacketException.PacketException(string, PacketExceptionTypeEnum, Packet, PacketExceptionActionTypeEnum)"/>
        /// </summary>
        public ItemNotFoundPacketException(string description, Packet originalPacket, PacketExceptionActionTypeEnum actionType)
            : base(description, PacketExceptionTypeEnum.ItemNotFound, originalPacket, actionType)
        { }

        /// <summary>
        /// See <see cref="PacketException.PacketException(string, PacketExceptionTypeEnum, Packet, Exception)"/>
        /// </summary>
        public ItemNotFoundPacketException(string description, Packet originalPacket, Exception innerException)
            : base(description, PacketExceptionTypeEnum.ItemNotFound, originalPacket, innerException)
        { }

        /// <summary>
        /// See <see cref="PacketException.PacketException(string, PacketExceptionTypeEnum, Packet, XmlElement)"/>
        /// </summary>
        public ItemNotFoundPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo)
            : base(description, PacketExceptionTypeEnum.ItemNotFound, originalPacket, customExceptionInfo)
        { }

        /// <summary>
        /// See <see cref="PacketException.PacketException(string, PacketExceptionTypeEnum, Packet, Exception, PacketExceptionActionTypeEnum)"/>
        /// </summary>
        public ItemNotFoundPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType)
            : base(description, PacketExceptionTypeEnum.ItemNotFound, originalPacket, innerException, actionType)
        { }

        /// <summary>
        /// See <see cref="PacketException.PacketException(string, PacketExceptionTypeEnum, Packet, Exception, XmlElement)"/>
        /// </summary>
        public ItemNotFoundPacketException(string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo)
            : base(description, PacketExceptionTypeEnum.ItemNotFound, originalPacket, innerException, customExceptionInfo)
        { }

        /// <summary>
        /// See <see cref="PacketException.PacketException(string, PacketExceptionTypeEnum, Packet, XmlElement, PacketExceptionActionTypeEnum)"/>
        /// </summary>
        public ItemNotFoundPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType)
            : base(description, PacketExceptionTypeEnum.ItemNotFound, originalPacket, customExceptionInfo, actionType)
        { }

        /// <summary>
        /// See <see cref="PacketException.PacketException(string, PacketExceptionTypeEnum, Packet, Exception, PacketExceptionActionTypeEnum, XmlElement)"/>
        /// </summary>
        public ItemNotFoundPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, XmlElement customExceptionInfo)
            : base(description, PacketExceptionTypeEnum.ItemNotFound, originalPacket, innerException, actionType, customExceptionInfo)
        { }
    }
}
