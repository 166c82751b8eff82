using System;
using System.Runtime.Serialization;
using System.Security;
using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
    /// <summary>
    ///   An exception which is raised when a <see cref = "Packet" /> is received from the remote entity indicating 
    ///   some sort of payment for a resource has to take place before the connecting client can access
    ///   the <see cref = "Packet" />'s service
    /// </summary>
    [Serializable()]
    [Traceable(TraceLevel.High)]
    public class PaymentRequiredPacketException : PacketException, ISerializable
    {
        /// <summary>
        /// Every constructor that names neither an action type nor passes a Packet and message sets
        /// the action to Authenticate, matching this constant, so callers can rely on it unless
        /// they pass their own action type.
        /// </summary>
        public const PacketExceptionActionTypeEnum DEFAULT_ACTION = PacketExceptionActionTypeEnum.Authenticate;
        /// <summary>
        /// Mirrors the error type the type-fixing constructors pass to or set on the base, so
        /// handlers can compare against it without building an instance.
        /// </summary>
        public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.PaymentRequired;

        /// <summary>
        ///   See <see cref = "PacketException.PacketException()" />
        /// </summary>
        public PaymentRequiredPacketException() : base()
        {
            // The parameterless base constructor takes no error type, so both the type and the
            // default action are assigned here afterwards.
            ErrorType = PacketExceptionTypeEnum.PaymentRequired;
            ActionType = PacketExceptionActionTypeEnum.Authenticate;
        }

        /// <summary>
        /// Unlike most overloads here, this one carries no documentation reference; it passes the
        /// error type to the base and then sets the default action.
        /// </summary>
        public PaymentRequiredPacketException(string description)
            : base(description, PacketExceptionTypeEnum.PaymentRequired)
        {
            ActionType = PacketExceptionActionTypeEnum.Authenticate;
        }

        /// <summary>
        /// This overload sets the error type; the action comes from whatever the base derives from
        /// the packet.
        /// </summary>
        public PaymentRequiredPacketException(Packet p, string message)
            : base(p, message)
        {
            ErrorType = PacketExceptionTypeEnum.PaymentRequired;
        }

        /// <summary>
        ///   See <see cref = "PacketException.PacketException(SerializationInfo,StreamingContext)" />
        /// </summary>
        protected PaymentRequiredPacketException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        ///   See <see cref = "PacketException.PacketException(String, PacketExceptionTypeEnum, Packet)" />
        /// </summary>
        public PaymentRequiredPacketException(string description, Packet originalPacket)
            : base(description, PacketExceptionTypeEnum.PaymentRequired, originalPacket)
        {
            ActionType = PacketExceptionActionTypeEnum.Authenticate;
        }

        /// <summary>
        ///   See <see cref = "PacketException.PacketException(String, Exception)" />
        /// </summary>
        public PaymentRequiredPacketException(string description, Exception innerException) : base(description, innerException)
        {
            // The base overload taking an inner exception accepts no error type, so it is set
            // after construction along with the default action.
            ErrorType = PacketExceptionTypeEnum.PaymentRequired;
            ActionType = PacketExceptionActionTypeEnum.Authenticate;
        }

        /// <summary>
        ///   See <see cref = "PacketException.PacketException(String, PacketExceptionTypeEnum, Packet, PacketExceptionActionTypeEnum)" />
        /// </summary>
        public PaymentRequiredPacketException(string description, Packet originalPacket, PacketExceptionActionTypeEnum actionType)
            : base(description, PacketExceptionTypeEnum.PaymentRequired, originalPacket, actionType)
        {
        }

        /// <summary>
        ///   See <see cref = "PacketException.PacketException(String, PacketExceptionTypeEnum, Packet, Exception)" />
        /// </summary>
        public PaymentRequiredPacketException(string description, Packet originalPacket, Exception innerException)
            : base(description, PacketExceptionTypeEnum.PaymentRequired, originalPacket, innerException)
        {
            // Overloads without an explicit action type fall back to Authenticate; the ones that
            // take an action type leave it as the caller gave it.
            ActionType = PacketExceptionActionTypeEnum.Authenticate;
        }

        /// <summary>
        ///   See <see cref = "PacketException.PacketException(String, PacketExceptionTypeEnum, Packet, XmlElement)" />
        /// </summary>
        public PaymentRequiredPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo)
            : base(description, PacketExceptionTypeEnum.PaymentRequired, originalPacket, customExceptionInfo)
        {
            ActionType = PacketExceptionActionTypeEnum.Authenticate;
        }

        /// <summary>
        ///   See <see cref = "PacketException.PacketException(String, PacketExceptionTypeEnum, Packet, Exception, PacketExceptionActionTypeEnum)" />
        /// </summary>
        public PaymentRequiredPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType)
            : base(description, PacketExceptionTypeEnum.PaymentRequired, originalPacket, innerException, actionType)
        {
        }

        /// <summary>
        ///   See <see cref = "PacketException.PacketException(String, PacketExceptionTypeEnum, Packet, Exception, XmlElement)" />
        /// </summary>
        public PaymentRequiredPacketException(string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo)
            : base(description, PacketExceptionTypeEnum.PaymentRequired, originalPacket, innerException, customExceptionInfo)
        {
            ActionType = PacketExceptionActionTypeEnum.Authenticate;
        }

        /// <summary>
        ///   See <see cref = "PacketException.PacketException(String, PacketExceptionTypeEnum, Packet, XmlElement, PacketExceptionActionTypeEnum)" />
        /// </summary>
        public PaymentRequiredPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType)
            : base(description, PacketExceptionTypeEnum.PaymentRequired, originalPacket, customExceptionInfo, actionType)
        {
        }

        /// <summary>
        ///   See <see cref = "PacketException.PacketException(String, PacketExceptionTypeEnum, Packet, Exception, PacketExceptionActionTypeEnum, XmlElement)" />
        /// </summary>
        public PaymentRequiredPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, XmlElement customExceptionInfo)
            : base(description, PacketExceptionTypeEnum.PaymentRequired, originalPacket, innerException, actionType, customExceptionInfo)
        {
        }
    }
}
