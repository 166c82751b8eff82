using System;
using System.Runtime.Serialization;
using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Represents a PacketException where the ERROR_TYPE is 
	/// set to PacketExceptionTypeEnum.ServiceUnavailable.
	/// </summary>
	[Serializable]
	[Traceable(TraceLevel.Error)]
	public class ServiceUnavailablePacketException : PacketException, System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// The type of PacketException represented by this class.
		/// </summary>
		public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.ServiceUnavailable;

		/// <summary>
		/// The base constructor here takes no type, so the error type is set afterwards.
		/// </summary>
		public ServiceUnavailablePacketException() : base()
		{
			ErrorType=PacketExceptionTypeEnum.ServiceUnavailable;
		}

		/// <summary>
		/// Passing the type to the base constructor means the body needs nothing further.
		/// </summary>
		public ServiceUnavailablePacketException(string description) : base(description, PacketExceptionTypeEnum.ServiceUnavailable)
		{
		}


		/// <summary>
		/// This overload passes no error type to the base, so it sets ErrorType itself.
		/// </summary>
		public ServiceUnavailablePacketException(Packet p, string message) : base(p,message)
		{
			this.ErrorType = PacketExceptionTypeEnum.ServiceUnavailable;
		}

		/// <summary>
		/// Deserialization constructor, needed because the class is serializable; it restores state
		/// through the base.
		/// </summary>
		protected ServiceUnavailablePacketException( SerializationInfo info, StreamingContext context ) : base(info, context)
		{
		}

		/// <summary>
		/// Create a ServiceUnavailablePacketException 
		/// with a description supplied by <i>description</i>.
		/// </summary>
		/// <param name="description">The description of the 
		/// exception.</param>
		/// <param name="originalPacket">A reference to the 
		/// original packet that caused the exception.</param>
		public ServiceUnavailablePacketException( string description, Packet originalPacket ) : base( description, PacketExceptionTypeEnum.ServiceUnavailable, originalPacket )
		{
		}

		/// <summary>
		/// Create a ServiceUnavailablePacketException 
		/// with a description supplied by <i>description</i>.
		/// </summary>
		/// <param name="description">The description of the 
		/// exception.</param>
		/// <param name="innerException">The inner exception 
		/// that co-occurred along with the PacketException.</param>
		public ServiceUnavailablePacketException( string description, Exception innerException ) : base( description, innerException )
		{
			// The base constructor that takes an inner exception takes no type, so the error type
			// is set afterwards, as in the parameterless constructor.
			ErrorType=PacketExceptionTypeEnum.ServiceUnavailable;
		}

		/// <summary>
		/// Create a ServiceUnavailablePacketException 
		/// with a description supplied by <i>description</i>.
		/// </summary>
		/// <param name="description">The description of the 
		/// exception.</param>
		/// <param name="originalPacket">A reference to the 
		/// original packet that caused the exception.</param>
		/// <param name="actionType">The type of behaviour to 
		/// adsorb before bubbling up the exception ( if it is 
		/// allowed to bubble ).</param>
		public ServiceUnavailablePacketException( string description, Packet originalPacket, PacketExceptionActionTypeEnum actionType) : base( description, PacketExceptionTypeEnum.ServiceUnavailable , originalPacket, actionType )
		{
		}

		/// <summary>
		/// Create a ServiceUnavailablePacketException 
		/// with a description supplied by <i>description</i>.
		/// </summary>
		/// <param name="description">The description of the 
		/// exception.</param>
		/// <param name="originalPacket">A reference to the 
		/// original packet that caused the exception.</param>
		/// <param name="innerException">A reference to the 
		/// exception that caused this PacketException to be 
		/// thrown.</param>
		public ServiceUnavailablePacketException( string description, Packet originalPacket, Exception innerException) : base( description, PacketExceptionTypeEnum.ServiceUnavailable , originalPacket, innerException)
		{
		}

		/// <summary>
		/// Create a ServiceUnavailablePacketException 
		/// with a description supplied by <i>description</i>.
		/// </summary>
		/// <param name="description">The description of the 
		/// exception.</param>
		/// <param name="originalPacket">A reference to the 
		/// original packet that caused the exception.</param>
		/// <param name="customExceptionInfo">custom exception 
		/// details from the foreign business object.</param>
		public ServiceUnavailablePacketException( string description, Packet originalPacket, XmlElement customExceptionInfo) : base( description, PacketExceptionTypeEnum.ServiceUnavailable , originalPacket, customExceptionInfo)
		{
		}

		/// <summary>
		/// Create a ServiceUnavailablePacketException 
		/// with a description supplied by <i>description</i>.
		/// </summary>
		/// <param name="description">The description of the 
		/// exception.</param>
		/// <param name="originalPacket">A reference to the 
		/// original packet that caused the exception.</param>
		/// <param name="innerException">A reference to the 
		/// exception that caused this PacketException to be 
		/// thrown.</param>
		/// <param name="actionType">The type of behaviour to 
		/// adsorb before bubbling up the exception ( if it is 
		/// allowed to bubble ).</param>
		public ServiceUnavailablePacketException( string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType) : base( description, PacketExceptionTypeEnum.ServiceUnavailable , originalPacket, innerException, actionType)
		{
		}

		/// <summary>
		/// Create a ServiceUnavailablePacketException 
		/// with a description supplied by <i>description</i>.
		/// </summary>
		/// <param name="description">The description of the 
		/// exception.</param>
		/// <param name="originalPacket">A reference to the 
		/// original packet that caused the exception.</param>
		/// <param name="innerException">A reference to the 
		/// exception that caused this PacketException to be 
		/// thrown.</param>
		/// <param name="customExceptionInfo">custom exception 
		/// details from the foreign business object.</param>
		public ServiceUnavailablePacketException( string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo) : base( description, PacketExceptionTypeEnum.ServiceUnavailable , originalPacket, innerException, customExceptionInfo)
		{
		}

		/// <summary>
		/// Create a ServiceUnavailablePacketException 
		/// with a description supplied by <i>description</i>.
		/// </summary>
		/// <param name="description">The description of the 
		/// exception.</param>
		/// <param name="originalPacket">A reference to the 
		/// original packet that caused the exception.</param>
		/// <param name="customExceptionInfo">custom exception 
		/// details from the foreign business object.</param>
		/// <param name="actionType">The type of behaviour to 
		/// adsorb before bubbling up the exception ( if it is 
		/// allowed to bubble ).</param>
		public ServiceUnavailablePacketException( string description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType) : base( description, PacketExceptionTypeEnum.ServiceUnavailable , originalPacket, customExceptionInfo, actionType)
		{
		}

		/// <summary>
		/// Create a ServiceUnavailablePacketException 
		/// with a description supplied by <i>description</i>.
		/// </summary>
		/// <param name="description">The description of the 
		/// exception.</param>
		/// <param name="originalPacket">A reference to the 
		/// original packet that caused the exception.</param>
		/// <param name="innerException">A reference to the 
		/// exception that caused this PacketException to be 
		/// thrown.</param>
		/// <param name="actionType">The type of behaviour to 
		/// adsorb before bubbling up the exception ( if it is 
		/// allowed to bubble ).</param>
		/// <param name="customExceptionInfo">custom exception 
		/// details from the foreign business object.</param>
		public ServiceUnavailablePacketException( string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, XmlElement customExceptionInfo) : base( description, PacketExceptionTypeEnum.ServiceUnavailable , originalPacket, innerException, actionType, customExceptionInfo)
		{
		}
	}
}
