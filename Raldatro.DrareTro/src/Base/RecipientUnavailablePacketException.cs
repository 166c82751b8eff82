/*
 * A packet exception that every public constructor marks with the RecipientUnavailable error type.
 * Unless the caller supplies an action type, the constructors also set the Wait action held in
 * DEFAULT_ACTION. If the chosen base constructor takes no error type, ErrorType is assigned after
 * the base call. If it takes no action type, ActionType is set to DEFAULT_ACTION afterwards.
 * Overloads that receive an explicit action type forward it and never overwrite it.
 */
using System;
using System.Xml;
using System.Runtime.Serialization;
using Raldatro.DrareTro;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Summary description for RecipientUnavailablePacketException.
	/// </summary>
	[Serializable()]
	[Raldatro.Trace.TraceableAttribute(Raldatro.Trace.TraceLevel.Error)]
	public class RecipientUnavailablePacketException : PacketException, ISerializable
	{
		/// <summary>
		/// Both values are set here because the parameterless base call supplies neither.
		/// </summary>
		public RecipientUnavailablePacketException() : base()
		{
			this.ErrorType = PacketExceptionTypeEnum.RecipientUnavailable;
			this.ActionType = DEFAULT_ACTION;
		}

		public RecipientUnavailablePacketException(string description) : base(description, PacketExceptionTypeEnum.RecipientUnavailable)
		{
			this.ActionType = DEFAULT_ACTION;
		}

		/// <summary>
		/// This overload assigns both ErrorType and ActionType after the base call.
		/// </summary>
		public RecipientUnavailablePacketException(Packet p, string message) : base(p, message)
		{
			this.ErrorType = PacketExceptionTypeEnum.RecipientUnavailable;
			this.ActionType = DEFAULT_ACTION;
		}

		/// <summary>
		/// This is the deserialization constructor. Unlike the others it assigns neither ErrorType
		/// nor ActionType, so both depend only on how the base constructor handles info.
		/// </summary>
		protected RecipientUnavailablePacketException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public RecipientUnavailablePacketException(string description, Packet originalPacket) : base(description, PacketExceptionTypeEnum.RecipientUnavailable, originalPacket)
		{
			this.ActionType = DEFAULT_ACTION;
		}

		public RecipientUnavailablePacketException(string description, Exception innerException) : base(description, innerException)
		{
			this.ErrorType = PacketExceptionTypeEnum.RecipientUnavailable;
			this.ActionType = DEFAULT_ACTION;
		}

		/// <summary>
		/// The caller's action type is passed to the base and is not replaced by DEFAULT_ACTION.
		/// </summary>
		public RecipientUnavailablePacketException(string description, Packet originalPacket, PacketExceptionActionTypeEnum actionType) : base(description, PacketExceptionTypeEnum.RecipientUnavailable, originalPacket, actionType)
		{
		}

		public RecipientUnavailablePacketException(string description, Packet originalPacket, Exception innerException) : base(description, PacketExceptionTypeEnum.RecipientUnavailable, originalPacket, innerException)
		{
			this.ActionType = DEFAULT_ACTION;
		}

		public RecipientUnavailablePacketException(string description, Packet originalPacket, XmlElement customExceptionInfo) : base(description, PacketExceptionTypeEnum.RecipientUnavailable, originalPacket, customExceptionInfo)
		{
			this.ActionType = DEFAULT_ACTION;
		}

		public RecipientUnavailablePacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType) : base(description, PacketExceptionTypeEnum.RecipientUnavailable, originalPacket, innerException, actionType)
		{
		}
		/// <summary>
		/// This overload has no action parameter, so the default action is applied after the base
		/// call.
		/// </summary>
		public RecipientUnavailablePacketException(string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo) : base(description, PacketExceptionTypeEnum.RecipientUnavailable, originalPacket, innerException, customExceptionInfo)
		{
			this.ActionType = DEFAULT_ACTION;
		}

		public RecipientUnavailablePacketException(string description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType) : base(description, PacketExceptionTypeEnum.RecipientUnavailable, originalPacket, customExceptionInfo, actionType)
		{
		}
		public RecipientUnavailablePacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, XmlElement customExceptionInfo) : base(description, PacketExceptionTypeEnum.RecipientUnavailable, originalPacket, innerException, actionType, customExceptionInfo)
		{
		}
		public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.RecipientUnavailable;
		/// <summary>
		/// This is the action applied whenever none is passed in. Changing it changes the result of
		/// every constructor that takes no action type.
		/// </summary>
		public const PacketExceptionActionTypeEnum DEFAULT_ACTION = PacketExceptionActionTypeEnum.Wait;
	}
}
