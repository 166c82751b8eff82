using System;
using System.Runtime.Serialization;
using System.Xml;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Indicates that a request was received from the remote server that was unexpected during the current stream negotiation state of the XMPPConnection
	/// </summary>
	[Traceable( TraceLevel.Verbose )]
	[Serializable]
	public class UnexpectedRequestPacketException : PacketException, ISerializable
	{
		/// <summary>
		/// The default action to take for this exception
		/// </summary>
		public const PacketExceptionActionTypeEnum DEFAULT_ACTION = PacketExceptionActionTypeEnum.Wait;

		/// <summary>
		/// The type of error that this exception represents
		/// </summary>
		public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.UnexpectedRequest;

		/// <summary>
		/// Creates a new UnexpectedRequestPacketException object
		/// </summary>
		public UnexpectedRequestPacketException() : base()
		{
			// The base constructor here does not take a type, so both the error type and the Wait
			// action are set here.
			this.ErrorType = PacketExceptionTypeEnum.UnexpectedRequest;
			this.ActionType = PacketExceptionActionTypeEnum.Wait;
		}

		/// <summary>
		/// Creates a new UnexpectedRequestPacketException object
		/// </summary>
		/// <param name="description">Description of the exception</param>
		public UnexpectedRequestPacketException(string description) : base (description, PacketExceptionTypeEnum.UnexpectedRequest)
		{
			// The action is set after the base call because this base constructor does not take
			// one.
			this.ActionType = PacketExceptionActionTypeEnum.Wait;
		}

        /// <summary>
		/// C'tor
		/// </summary>
		/// <param name="p"></param>
		/// <param name="message"></param>
		public UnexpectedRequestPacketException ( Packet p, string message ) : base ( p, message )
		{
			this.ErrorType = PacketExceptionTypeEnum.UnexpectedRequest;
			this.ActionType = PacketExceptionActionTypeEnum.Wait;
		}

		/// <summary>
		/// Creates a new UnexpectedRequestPacketException object
		/// </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Serialization context</param>
		protected UnexpectedRequestPacketException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Creates a new UnexpectedRequestPacketException object
		/// </summary>
		/// <param name="description">Description of the exception</param>
		/// <param name="originalPacket">Packet from which the error resulted</param>
		public UnexpectedRequestPacketException(string description, Packet originalPacket) : base (description, PacketExceptionTypeEnum.UnexpectedRequest, originalPacket)
		{
			// Wait is the default action for every overload that is not given one.
			this.ActionType = PacketExceptionActionTypeEnum.Wait;
		}

		/// <summary>
		/// Creates a new UnexpectedRequestPacketException object
		/// </summary>
		/// <param name="description">Description of the exception</param>
		/// <param name="innerException">Inner exception</param>
		public UnexpectedRequestPacketException(string description, Exception innerException) : base (description, innerException)
		{
			// base(description, innerException) sets no type, so UnexpectedRequest is set here
			// along with Wait.
			this.ErrorType = PacketExceptionTypeEnum.UnexpectedRequest;
			this.ActionType = PacketExceptionActionTypeEnum.Wait;
		}

		/// <summary>
		/// Creates a new UnexpectedRequestPacketException object
		/// </summary>
		/// <param name="description">The description of the exception</param>
		/// <param name="originalPacket">The packet from wich the error resulted</param>
		/// <param name="actionType">The action that should be taken upon encountering this exception in the current stream negotation state</param>
		public UnexpectedRequestPacketException(string description, Packet originalPacket, PacketExceptionActionTypeEnum actionType) : base (description, Base.PacketExceptionTypeEnum.UnexpectedRequest, originalPacket, actionType)
		{
		}

		/// <summary>
		/// Creates a new UnexpectedRequestPacketException object
		/// </summary>
		/// <param name="description">The description of the exception</param>
		/// <param name="originalPacket">The packet from wich the error resulted</param>
		/// <param name="innerException">The inner exception that was the cause of this error</param>
		public UnexpectedRequestPacketException(string description, Packet originalPacket, Exception innerException) : base (description, Base.PacketExceptionTypeEnum.UnexpectedRequest, originalPacket, innerException)
		{
			this.ActionType = PacketExceptionActionTypeEnum.Wait;
		}

		/// <summary>
		/// Creates a new UnexpectedRequestPacketException object
		/// </summary>
		/// <param name="description">Description of the exception</param>
		/// <param name="originalPacket">Packet from which the error resulted</param>
		/// <param name="customExceptionInfo">Custom exception info (cannot be null)</param>
		public UnexpectedRequestPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo) : base(description, Base.PacketExceptionTypeEnum.UnexpectedRequest, originalPacket, customExceptionInfo)
		{
			this.ActionType = PacketExceptionActionTypeEnum.Wait;
		}

		/// <summary>
		/// Creates a new UnexpectedRequestPacketException object
		/// </summary>
		/// <param name="description">The description of the exception</param>
		/// <param name="originalPacket">The packet from wich the error resulted</param>
		/// <param name="innerException">The inner exception that was the cause of this error</param>
		/// <param name="actionType">The action that should be taken upon encountering this exception in the current stream negotation state</param>
		public UnexpectedRequestPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType) : base (description, Base.PacketExceptionTypeEnum.UnexpectedRequest, originalPacket, innerException, actionType)
		{
		}

		/// <summary>
		/// Creates a new UnexpectedRequestPacketException object
		/// </summary>
		/// <param name="description">Description of the exception</param>
		/// <param name="originalPacket">Packet from which the error resulted</param>
		/// <param name="innerException">Inner exception</param>
		/// <param name="customExceptionInfo">Custom exception info</param>
		public UnexpectedRequestPacketException(string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo) : base(description, Base.PacketExceptionTypeEnum.UnexpectedRequest, originalPacket, innerException, customExceptionInfo)
		{
			this.ActionType = PacketExceptionActionTypeEnum.Wait;
		}

		/// <summary>
		/// Creates a new UnexpectedRequestPacketException object
		/// </summary>
		/// <param name="description">The description of the exception</param>
		/// <param name="originalPacket">The packet from wich the error resulted</param>
		/// <param name="customExceptionInfo">Custom exception info (cannot be null)</param>
		/// <param name="actionType">The action that should be taken upon encountering this exception in the current stream negotation state</param>
		public UnexpectedRequestPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType) : base(description, Base.PacketExceptionTypeEnum.UnexpectedRequest, originalPacket, customExceptionInfo, actionType)
		{
		}

		/// <summary>
		/// Creates a new UnexpectedRequestPacketException object
		/// </summary>
		/// <param name="description">The description of the exception</param>
		/// <param name="originalPacket">The packet from wich the error resulted</param>
		/// <param name="innerException">The inner exception that was the cause of this error</param>
		/// <param name="actionType">The action that should be taken upon encountering this exception in the current stream negotation state</param>
		/// <param name="customExceptionInfo">Custom exception info (cannot be null)</param>
		public UnexpectedRequestPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, XmlElement customExceptionInfo) : base (description, Base.PacketExceptionTypeEnum.UnexpectedRequest, originalPacket, innerException, actionType, customExceptionInfo)
		{
		}
	}
}
