using System;
using System.Xml;
using System.Diagnostics;
using System.Runtime.Serialization;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Summary description for SubscriptionRequiredPacketException.
	/// </summary>
	[Serializable]
	[Traceable(Raldatro.Trace.TraceLevel.Error)]
	public class SubscriptionRequiredPacketException : PacketException, ISerializable
	{
		public const PacketExceptionActionTypeEnum DEFAULT_ACTION 
			= PacketExceptionActionTypeEnum.Authenticate;
		public const PacketExceptionTypeEnum ERROR_TYPE 
			= PacketExceptionTypeEnum.SubscriptionRequired;
		
		public SubscriptionRequiredPacketException() : base()
		{
			this.ErrorType = PacketExceptionTypeEnum.SubscriptionRequired;
			this.ActionType = PacketExceptionActionTypeEnum.Authenticate;
		}
		public SubscriptionRequiredPacketException(string description)
			: base(description, PacketExceptionTypeEnum.SubscriptionRequired)
		{
			this.ActionType = PacketExceptionActionTypeEnum.Authenticate;
		}
		public SubscriptionRequiredPacketException(Packet p, string message) : base(p, message)
		{
			this.ErrorType = PacketExceptionTypeEnum.SubscriptionRequired;
		}

		protected SubscriptionRequiredPacketException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Used to create a packet exception using the specified Error Type.
		/// </summary>
		/// <param name="description">Description of the error being thrown.</param>
		/// <param name="originalPacket">The packet causing the error to be thrown.</param>
		public SubscriptionRequiredPacketException(string description, Packet originalPacket)
			: base(description, PacketExceptionTypeEnum.SubscriptionRequired, originalPacket)
		{
			this.ActionType = PacketExceptionActionTypeEnum.Authenticate;
		}

		/// <summary>
		/// Used to create a packet exception using the specified Error Type.
		/// </summary>
		/// <param name="description">Description of the error being thrown.</param>
		/// <param name="innerException">The exception thrown that caused this exception.</param>
		public SubscriptionRequiredPacketException(string description, Exception innerException)
			: base(description, innerException)
		{
			this.ActionType = PacketExceptionActionTypeEnum.Authenticate;
			this.ErrorType = PacketExceptionTypeEnum.SubscriptionRequired;
		}

		/// <summary>
		/// Used to create a packet exception using the specified Error Type.
		/// </summary>
		/// <param name="description">Description of the error being thrown.</param>
		/// <param name="originalPacket">The packet causing the error to be thrown.</param>
		public SubscriptionRequiredPacketException(string description, Packet originalPacket, PacketExceptionActionTypeEnum actionType)
			: base(description, PacketExceptionTypeEnum.SubscriptionRequired, originalPacket, actionType)
		{
		}
		/// <summary>
		/// Used to create a packet exception using the specified Error Type.
		/// </summary>
		/// <param name="description">Description of the error being thrown.</param>
		/// <param name="originalPacket">The packet causing the error to be thrown.</param>
		/// <param name="innerException">The exception thrown that caused this exception.</param>
		public SubscriptionRequiredPacketException(string description, Packet originalPacket, Exception innerException)
			: base(description, PacketExceptionTypeEnum.SubscriptionRequired, originalPacket, innerException)
		{
			this.ActionType = PacketExceptionActionTypeEnum.Authenticate;
		}

		/// <summary>
		/// Used to create a packet exception using the specified Error Type.
		/// </summary>
		/// <param name="description">Description of the error being thrown.</param>
		/// <param name="originalPacket">The packet causing the error to be thrown.</param>
		/// <param name="customExceptionInfo">Custom XMPP Error document fragment.</param>
		public SubscriptionRequiredPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo)
			: base(description, PacketExceptionTypeEnum.SubscriptionRequired, originalPacket, customExceptionInfo)
		{
			this.ActionType = PacketExceptionActionTypeEnum.Authenticate;
		}

		/// <summary>
		/// Used to create a packet exception using the specified Error Type.
		/// </summary>
		/// <param name="description">Description of the error being thrown.</param>
		/// <param name="originalPacket">The packet causing the error to be thrown.</param>
        /// <param name="innerException">The exception thrown that caused this exception.</param>
		/// <param name="actionType">The suggested action the client should perform when receiving a response with this error.</param>
		public SubscriptionRequiredPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType)
			: base(description, PacketExceptionTypeEnum.SubscriptionRequired, originalPacket, innerException, actionType)
		{
		}

		/// <summary>
		/// Used to create a packet exception using the specified Error Type.
		/// </summary>
		/// <param name="description">Description of the error being thrown.</param>
		/// <param name="originalPacket">The packet causing the error to be thrown.</param>
		/// <param name="innerException">The exception thrown that caused this exception.</param>
		/// <param name="customExceptionInfo">Custom XMPP Error document fragment.</param>
		public SubscriptionRequiredPacketException(string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo)
			: base(description, PacketExceptionTypeEnum.SubscriptionRequired, originalPacket, innerException, customExceptionInfo)
		{
			this.ActionType = PacketExceptionActionTypeEnum.Authenticate;
		}

		/// <summary>
		/// Used to create a packet exception using the specified Error Type.
		/// </summary>
		/// <param name="description">Description of the error being thrown.</param>
		/// <param name="originalPacket">The packet causing the error to be thrown.</param>
		/// <param name="customExceptionInfo">Custom XMPP Error document fragment.</param>
		/// <param name="actionType">The suggested action the client should perform when receiving a response with this error.</param>
		public SubscriptionRequiredPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType)
			: base(description, PacketExceptionTypeEnum.SubscriptionRequired, originalPacket, customExceptionInfo, actionType)
		{
		}

		/// <summary>
		/// Used to create a packet exception using the specified Error Type.
		/// </summary>
		/// <param name="description">Description of the error being thrown.</param>
		/// <param name="originalPacket">The packet causing the error to be thrown.</param>
		/// <param name="innerException">The exception thrown that caused this exception.</param>
		/// <param name="actionType">The suggested action the client should perform when receiving a response with this error.</param>
		/// <param name="customExceptionInfo">Custom XMPP Error document fragment.</param>
		public SubscriptionRequiredPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, XmlElement customExceptionInfo)
			: base(description, PacketExceptionTypeEnum.SubscriptionRequired, originalPacket, innerException, actionType, customExceptionInfo)
		{
		}
	}
}
