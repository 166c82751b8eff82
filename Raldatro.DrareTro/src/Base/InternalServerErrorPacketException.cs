/*
 * Exception that marks a packet failure as an internal server error. Every constructor except the
 * serialization one ends with ErrorType set to InternalServerError, either by passing it to a
 * PacketException constructor or by assigning it afterwards. Most overloads also set ActionType to
 * Wait. Overloads that take an actionType pass the caller's value through instead, and the
 * (Packet, string) overload leaves the action to the base class.
 */
using System;
using System.Runtime.Serialization;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base {
	//// <summary>
	/////	Sent to notify a client that the server has some form of bad internal problem on it's server system.
	//// </summary>
	[Traceable(TraceLevel.Verbose)]
	[Serializable]
	public class InternalServerErrorPacketException : PacketException, System.Runtime.Serialization.ISerializable {
		/// <summary>
		/// The same action most constructors assign when the caller gives no actionType.
		/// </summary>
		public const PacketExceptionActionTypeEnum DEFAULT_ACTION = PacketExceptionActionTypeEnum.Wait;
		/// <summary>
		/// The same error type that every non-serialization constructor ends up with.
		/// </summary>
		public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.InternalServerError;

		/// <summary>
		/// No base constructor is named here, so both fields are assigned directly.
		/// </summary>
		public InternalServerErrorPacketException() {
			this.ErrorType = PacketExceptionTypeEnum.InternalServerError;
			this.ActionType = PacketExceptionActionTypeEnum.Wait;
		}
		public InternalServerErrorPacketException(string description)
			: base(description, PacketExceptionTypeEnum.InternalServerError) {
			// The base receives the error type but no action, so Wait is applied after it runs.
			this.ActionType = PacketExceptionActionTypeEnum.Wait;
		}
		/// <summary>
		/// This overload sets the error type; the action is whatever the base constructor leaves.
		/// </summary>
		public InternalServerErrorPacketException(Packet p, string message)
			: base(p, message) { ErrorType = PacketExceptionTypeEnum.InternalServerError; }
		/// <summary>
		/// Assigns neither ErrorType nor ActionType, so both come only from what the base
		/// constructor restores from info.
		/// </summary>
		protected InternalServerErrorPacketException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
		public InternalServerErrorPacketException(string description, Packet originalPacket) :
			base(description, PacketExceptionTypeEnum.InternalServerError, originalPacket) {
			this.ActionType = PacketExceptionActionTypeEnum.Wait;
		}
		/// <summary>
		/// This base overload takes no error type, so both fields are set after it returns.
		/// </summary>
		public InternalServerErrorPacketException(string description, Exception innerException) :
			base(description, innerException) {
			this.ErrorType = PacketExceptionTypeEnum.InternalServerError;
			this.ActionType = PacketExceptionActionTypeEnum.Wait;
		}
		/// <summary>
		/// The caller's actionType goes straight to the base, so Wait is not forced here. Passing a
		/// value is how a caller picks an action other than Wait at construction.
		/// </summary>
		public InternalServerErrorPacketException(string description, Packet originalPacket, PacketExceptionActionTypeEnum actionType) :
			base(description, PacketExceptionTypeEnum.InternalServerError, originalPacket, actionType) { }
		/// <summary>
		/// The base gets the error type, packet and inner exception but no action, so Wait is
		/// assigned afterwards.
		/// </summary>
		public InternalServerErrorPacketException(string description, Packet originalPacket, Exception innerException) :
			base(description, PacketExceptionTypeEnum.InternalServerError, originalPacket, innerException) {
			this.ActionType = PacketExceptionActionTypeEnum.Wait;
		}
		public InternalServerErrorPacketException(string description, Packet originalPacket, System.Xml.XmlElement customExceptionInfo) :
			base(description, PacketExceptionTypeEnum.InternalServerError, originalPacket, customExceptionInfo) {
			this.ActionType = PacketExceptionActionTypeEnum.Wait;
		}
		public InternalServerErrorPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType) :
			base(description, PacketExceptionTypeEnum.InternalServerError, originalPacket, innerException, actionType) { }
		public InternalServerErrorPacketException(string description, Packet originalPacket, Exception innerException, System.Xml.XmlElement customExceptionInfo) :
			base(description, PacketExceptionTypeEnum.InternalServerError, originalPacket, innerException, customExceptionInfo) {
			this.ActionType = PacketExceptionActionTypeEnum.Wait;
		}
		public InternalServerErrorPacketException(string description, Packet originalPacket, System.Xml.XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType) :
			base(description, PacketExceptionTypeEnum.InternalServerError, originalPacket, customExceptionInfo, actionType) { }
		/// <summary>
		/// The most complete overload, with every argument forwarded unchanged and nothing assigned
		/// after the base call.
		/// </summary>
		public InternalServerErrorPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, System.Xml.XmlElement customExceptionInfo) :
			base(description, PacketExceptionTypeEnum.InternalServerError, originalPacket, innerException, actionType, customExceptionInfo) { }
	}
}
