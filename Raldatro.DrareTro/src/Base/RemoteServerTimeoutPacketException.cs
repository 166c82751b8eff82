namespace Raldatro.DrareTro.Base
{
	using System;
	using System.Xml;
	using System.Runtime.Serialization;

	using Raldatro.Trace;

	/// <summary>
	/// RemoteServerTimeoutException is fired when the connection to the selected Hostname times out.
	/// </summary>
	[Serializable]
	[Traceable(TraceLevel.Medium)]
	public class RemoteServerTimeoutPacketException : PacketException, ISerializable
	{
		/// <summary>
		/// Default Action
		/// </summary>
		public const PacketExceptionActionTypeEnum DEFAULT_ACTION = PacketExceptionActionTypeEnum.Wait;
		/// <summary>
		/// Type of Error
		/// </summary>
		public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.RemoteServerTimeout;

		/// <overload>Constructors for the RemoteServerTimeoutPacketException class</overload>
		public RemoteServerTimeoutPacketException()
		{
			// The parameterless base constructor sets no error type, so it is assigned here to
			// keep ERROR_TYPE and the instance in step.
			ErrorType = PacketExceptionTypeEnum.RemoteServerTimeout;
			// Wait and try to re-connect
			ActionType = PacketExceptionActionTypeEnum.Wait;
		}

		/// <summary>
		/// Overloads that take an action type leave it as given; the others force Wait so callers
		/// retry after a timeout.
		/// </summary>
		public RemoteServerTimeoutPacketException(string description) :
			base(description, PacketExceptionTypeEnum.RemoteServerTimeout)
		{
			// Wait and try to re-connect
			ActionType = PacketExceptionActionTypeEnum.Wait;
		}

		/// <summary>
		/// This overload passes no error type or action to the base; the error type is set here and
		/// the action stays at whatever the base constructor sets.
		/// </summary>
		public RemoteServerTimeoutPacketException(Packet p, string message) : base(p, message)
		{
			this.ErrorType = PacketExceptionTypeEnum.RemoteServerTimeout;
		}

		protected RemoteServerTimeoutPacketException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}

		public RemoteServerTimeoutPacketException(string description, Packet originalPacket) :
			base(description, PacketExceptionTypeEnum.RemoteServerTimeout, originalPacket)
		{
			// Wait and try to re-connect
			ActionType = PacketExceptionActionTypeEnum.Wait;
		}

		/// <summary>
		/// The base overload used here takes no error type, so it is set afterwards along with the
		/// Wait action.
		/// </summary>
		public RemoteServerTimeoutPacketException(string description, Exception innerException) : base(description, innerException)
		{
			ErrorType = PacketExceptionTypeEnum.RemoteServerTimeout;
			// Wait and try to re-connect
			ActionType = PacketExceptionActionTypeEnum.Wait;
		}

		/// <summary>
		/// The caller's action type is kept as passed; Wait is not forced here.
		/// </summary>
		public RemoteServerTimeoutPacketException(string description, Packet originalPacket, PacketExceptionActionTypeEnum actionType) :
			base(description, PacketExceptionTypeEnum.RemoteServerTimeout, originalPacket, actionType)
		{}

		public RemoteServerTimeoutPacketException(string description, Packet originalPacket, Exception innerException) :
			base(description, PacketExceptionTypeEnum.RemoteServerTimeout, originalPacket, innerException)
		{
			// Wait and try to re-connect
			ActionType = PacketExceptionActionTypeEnum.Wait;
		}

		public RemoteServerTimeoutPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo) :
			base(description, PacketExceptionTypeEnum.RemoteServerTimeout, originalPacket, customExceptionInfo)
		{
			// Wait and try to re-connect
			ActionType = PacketExceptionActionTypeEnum.Wait;
		}

		public RemoteServerTimeoutPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType) :
			base(description, PacketExceptionTypeEnum.RemoteServerTimeout, originalPacket, innerException, actionType)
		{}

		public RemoteServerTimeoutPacketException(string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo) :
			base(description, PacketExceptionTypeEnum.RemoteServerTimeout, originalPacket, innerException, customExceptionInfo)
		{
			// Wait and try to re-connect
			ActionType = PacketExceptionActionTypeEnum.Wait;
		}

		public RemoteServerTimeoutPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType) :
			base(description, PacketExceptionTypeEnum.RemoteServerTimeout, originalPacket, customExceptionInfo, actionType)
		{}

		public RemoteServerTimeoutPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, XmlElement customExceptionInfo) :
			base(description, PacketExceptionTypeEnum.RemoteServerTimeout, originalPacket, innerException, actionType, customExceptionInfo)
		{}
	}
}
