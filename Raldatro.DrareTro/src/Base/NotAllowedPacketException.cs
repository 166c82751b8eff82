/*
 * A packet exception that every public constructor marks with the NotAllowed error type. Some
 * overloads call a base constructor that accepts an error type, and they pass NotAllowed straight
 * through. The others reach a base overload without one and assign ErrorType in the body, so the
 * result is the same either way. The optional packet, inner exception, action type and custom XML
 * info go to PacketException unchanged.
 */
using System;
using System.Xml;
using System.Runtime.Serialization;
using Raldatro.DrareTro;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Summary description for NotAllowedPacketException.
	/// </summary>
	[Serializable()]
	[Raldatro.Trace.TraceableAttribute(Raldatro.Trace.TraceLevel.Error)]
	public class NotAllowedPacketException : PacketException, ISerializable
	{
		/// <summary>
		/// The parameterless base call carries no error type, so it is set here.
		/// </summary>
		public NotAllowedPacketException() : base()
		{
			this.ErrorType = PacketExceptionTypeEnum.NotAllowed;
		}

		public NotAllowedPacketException(string description) : base(description, PacketExceptionTypeEnum.NotAllowed)
		{
		}

		/// <summary>
		/// This overload passes no error type to the base, so ErrorType is set after the base
		/// call.
		/// </summary>
		public NotAllowedPacketException(Packet p, string message) : base(p, message)
		{
			this.ErrorType = PacketExceptionTypeEnum.NotAllowed;
		}

		/// <summary>
		/// This is the deserialization constructor. It assigns nothing itself, so ErrorType depends
		/// only on what the base constructor does with info.
		/// </summary>
		protected NotAllowedPacketException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public NotAllowedPacketException(string description, Packet originalPacket) : base(description, PacketExceptionTypeEnum.NotAllowed, originalPacket)
		{
		}

		/// <summary>
		/// The base overload that takes an inner exception has no type parameter, so ErrorType is
		/// assigned after the call.
		/// </summary>
		public NotAllowedPacketException(string description, Exception innerException) : base(description, innerException)
		{
			this.ErrorType = PacketExceptionTypeEnum.NotAllowed;
		}

		public NotAllowedPacketException(string description, Packet originalPacket, PacketExceptionActionTypeEnum actionType) : base(description, PacketExceptionTypeEnum.NotAllowed, originalPacket, actionType)
		{
		}

		public NotAllowedPacketException(string description, Packet originalPacket, Exception innerException) : base(description, PacketExceptionTypeEnum.NotAllowed, originalPacket, innerException)
		{
		}

		public NotAllowedPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo) : base(description, PacketExceptionTypeEnum.NotAllowed, originalPacket, customExceptionInfo)
		{
		}

		public NotAllowedPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType) : base(description, PacketExceptionTypeEnum.NotAllowed, originalPacket, innerException, actionType)
		{
		}
		public NotAllowedPacketException(string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo) : base(description, PacketExceptionTypeEnum.NotAllowed, originalPacket, innerException, customExceptionInfo)
		{
		}

		public NotAllowedPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType) : base(description, PacketExceptionTypeEnum.NotAllowed, originalPacket, customExceptionInfo, actionType)
		{
		}
		public NotAllowedPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, XmlElement customExceptionInfo) : base(description, PacketExceptionTypeEnum.NotAllowed, originalPacket, innerException, actionType, customExceptionInfo)
		{
		}
		/// <summary>
		/// This constant exposes the error type the public constructors set, so callers can use it
		/// in comparisons or switch cases without an instance.
		/// </summary>
		public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.NotAllowed;
	}
}
