using System;
using System.Xml;
using System.Runtime.Serialization;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// RemoteServerNotFoundPacketException is a class that represents an error where a remote connection
	/// could not be established.
	/// </summary>
	[Serializable]
	[Traceable(TraceLevel.Resource)]
	public class RemoteServerNotFoundPacketException : PacketException
	{
		/// <summary>
		/// The packet error condition this class represents, usable where a constant is needed,
		/// such as a case label.
		/// </summary>
		public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.RemoteServerNotFound;

		/// <summary>
		/// Constructor
		/// </summary>
		public RemoteServerNotFoundPacketException() 
		{ 
			// The parameterless base constructor does not take a type, so the condition is
			// assigned here, otherwise ErrorType keeps its default.
			this.ErrorType = PacketExceptionTypeEnum.RemoteServerNotFound;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="description">Description of error</param>
		public RemoteServerNotFoundPacketException(string description) 
			: base(description, PacketExceptionTypeEnum.RemoteServerNotFound)
		{ 
		}

		/// <summary>
		/// Initializes an instance of a RemoteServerNotFoundException
		/// </summary>
		/// <param name="p">The packet which caused or was affected by the exception.</param>
		/// <param name="message">A description of the exception.</param>
		public RemoteServerNotFoundPacketException(Packet p, string message) : base(p, message)
		{
			this.ErrorType = PacketExceptionTypeEnum.RemoteServerNotFound;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		protected RemoteServerNotFoundPacketException(SerializationInfo info, StreamingContext context) 
			: base(info, context)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="description">Description of error</param>
		public RemoteServerNotFoundPacketException(string description, Packet originalPacket) 
			: base(description, PacketExceptionTypeEnum.RemoteServerNotFound, originalPacket)
		{ 
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="description">Description of error</param>
		/// <param name="innerException">Inner exception</param>
		public RemoteServerNotFoundPacketException(string description, Exception innerException) 
			: base(description, innerException)
		{
			// The base constructor with an inner exception takes no type argument, so the
			// condition must be set after it runs.
			this.ErrorType = PacketExceptionTypeEnum.RemoteServerNotFound;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="description">Description of error</param>
		/// <param name="actionType">ActionType</param>
		public RemoteServerNotFoundPacketException(string description, Packet originalPacket, PacketExceptionActionTypeEnum actionType) 
			: base(description, PacketExceptionTypeEnum.RemoteServerNotFound, originalPacket, actionType)
		{ 
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="description">Description of error</param>
		/// <param name="innerException">Inner exception</param>
		public RemoteServerNotFoundPacketException(string description, Packet originalPacket, Exception innerException) 
			: base(description, PacketExceptionTypeEnum.RemoteServerNotFound, originalPacket, innerException)
		{ 
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="description">Description of error</param>
		/// <param name="customExceptionInfo">Custom exception info</param>
		public RemoteServerNotFoundPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo) 
			: base(description, PacketExceptionTypeEnum.RemoteServerNotFound, originalPacket, customExceptionInfo)
		{ 
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="description">Description of error</param>
		/// <param name="innerException">Inner exception</param>
		/// <param name="actionType">ActionType</param>
		public RemoteServerNotFoundPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType) 
			: base(description, PacketExceptionTypeEnum.RemoteServerNotFound, originalPacket, innerException, actionType)
		{ 
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="description">Description of error</param>
		/// <param name="innerException">Inner exception</param>
		/// <param name="customExceptionInfo">Custom exception info</param>
		public RemoteServerNotFoundPacketException(string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo) 
			: base(description, PacketExceptionTypeEnum.RemoteServerNotFound, originalPacket, innerException, customExceptionInfo)
		{ 
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="description">Description of error</param>
		/// <param name="customExceptionInfo">Custom exception info</param>
		/// <param name="actionType">ActionType</param>
		public RemoteServerNotFoundPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType) 
			: base(description, PacketExceptionTypeEnum.RemoteServerNotFound, originalPacket, customExceptionInfo, actionType)
		{ 
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="description">Description of error</param>
		/// <param name="innerException">Inner exception</param>
		/// <param name="actionType">ActionType</param>
		/// <param name="customExceptionInfo">Custom exception info</param>
		public RemoteServerNotFoundPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, XmlElement customExceptionInfo) 
			: base(description, PacketExceptionTypeEnum.RemoteServerNotFound, originalPacket, innerException, actionType, customExceptionInfo)
		{ 
		}
	}
}
