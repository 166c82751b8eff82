namespace Raldatro.DrareTro.Base
{
	using System;
	using System.Runtime.Serialization;
	using System.Xml;
	using Raldatro.Trace;
	
	/// <summary>
	///		Exception to be thrown when the receiver cannot process the packet.
	/// </summary>
	[Serializable()]
	[Traceable (TraceLevel.Debug)]
	public class BadRequestPacketException : PacketException, ISerializable
	{
		/// <summary>
		///		The default action to be taken when this error has occurred.
		/// </summary>
		public const PacketExceptionActionTypeEnum DEFAULT_ACTION = PacketExceptionActionTypeEnum.Modify;

		/// <summary>
		///		THe packet exception type this exception represents.
		/// </summary>
		public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.BadRequest;
		#region Constructors

		/// <summary>
		///		Constructs an exception from an Exception 
		///		describing the error condition.
		/// </summary>
		public BadRequestPacketException() : base()
		{
			// The parameterless base constructor takes no error type, so both the type and the
			// Modify action are set here.
			ErrorType = PacketExceptionTypeEnum.BadRequest;
			ActionType = PacketExceptionActionTypeEnum.Modify;
		}

		/// <summary>
		///		Constructs an exception with a description 
		///		describing the error condition.
		/// </summary>
		/// <param name="description">
		///		Describes the type and cause of the error.
		///	</param>
		public BadRequestPacketException(string description) : 
			base(description, PacketExceptionTypeEnum.BadRequest)
		{
			// This base overload takes the error type but not the action, so the default Modify is
			// applied afterwards.
			ActionType = PacketExceptionActionTypeEnum.Modify;
		}

		/// <summary>
		///		Constructs an exception with the an error condition message for
		///		the passed in packet.
		/// </summary>
		/// <remarks>
		///		This method will cause the exception to be constructed with the 
		///		Original Packet element in the details section (in addition to the
		///		default action).  This method should be prefered over attempting to 
		///		provide the entire XML contents of the element.
		///	</remarks>
		/// <param name="p">The packet that caused the error.</param>
		/// <param name="message">Human understandable error message describing the cause.</param>
		public BadRequestPacketException(Packet p, string message) : base(p, message) { ErrorType = PacketExceptionTypeEnum.BadRequest; }

		/// <summary>
		///		Deserialization Constructor.
		/// </summary>
		protected BadRequestPacketException(SerializationInfo info, StreamingContext context) : base(info, context) {}

		/// <summary>
		///		Constructs an exception with a message describing the
		///		error condition and indicates the cause packet that made
		///		the exception occur.
		/// </summary>
		/// <param name="description">
		///		Describes the type and cause of the error.
		/// </param>
		public BadRequestPacketException(string description, Packet originalPacket) : 
			base(description, PacketExceptionTypeEnum.BadRequest, 
			originalPacket )
		{
			// Same as above: the type goes to the base and the action defaults to Modify.
			ActionType = PacketExceptionActionTypeEnum.Modify;
		}

		/// <summary>
		///		Constructs an exception with a message describing the
		///		error condition and has a base exception.
		/// </summary>
		/// <param name="description">
		///		Describes the type and cause of the error.
		/// </param>
		/// <param name="innerException">The exception that is the inner exception.</param>
		public BadRequestPacketException(string description, 
														  System.Exception innerException) : 
			base(description, innerException)
		{
			ErrorType = PacketExceptionTypeEnum.BadRequest;
			ActionType = PacketExceptionActionTypeEnum.Modify;
		}

		/// <summary>
		///		Constructs an exception with a packet (that was received in
		///		error) with a message describing the error condition.
		/// </summary>
		/// <param name="description">
		///		Describes the type and cause of the error.
		///	</param>
		/// <param name="originalPacket">
		/// The packet that was received in error.
		///	</param>
		/// <param name="actionType">Either to modifiy or cancel.</param>
		public BadRequestPacketException(string description, 
			Packet originalPacket, PacketExceptionActionTypeEnum actionType)
			: base(description, PacketExceptionTypeEnum.BadRequest, originalPacket, actionType) {}

		/// <summary>
		///		Constructs an exception with a packet (that was received in
		///		error) with a message describing the error condition and
		///		a custom exception element.
		/// </summary>
		/// <param name="description">
		///		Describes the type and cause of the error.
		///	</param>
		/// <param name="originalPacket">
		/// The packet that was received in error.
		///	</param>
		/// <param name="innerException">
		///		The inner exception providing more details
		///		about the cause of the error.
		/// </param>
		public BadRequestPacketException(string description, 
			Packet originalPacket, System.Exception innerException) : 
			base(description, PacketExceptionTypeEnum.BadRequest, 
				originalPacket, innerException )
		{ 
			// The base receives the inner exception but no action, so Modify is set here.
			ActionType = PacketExceptionActionTypeEnum.Modify;
		}

		/// <summary>
		///		Constructs an exception with a packet (that was received in
		///		error) with a message describing the error condition and
		///		a custom exception element.
		/// </summary>
		/// <param name="description">
		///		The error description.
		///	</param>
		/// <param name="originalPacket">
		///		The original packet that caused the error.
		///	</param>
		/// <param name="customExceptionInfo">
		///		Extended information that describes
		/// the packet.
		///	</param>
		public BadRequestPacketException(string description, 
			Packet originalPacket, XmlElement customExceptionInfo) : 
			base(description, PacketExceptionTypeEnum.BadRequest, originalPacket, 
				customExceptionInfo)
		{
			// The base receives custom info but no action, so Modify is set here.
			ActionType = PacketExceptionActionTypeEnum.Modify;
		}

		/// <summary>
		///		Constructs an exception with a packet (that was received in
		///		error) with a message describing the error condition, an
		///		inner exception describing an error in code and 
		///		a custom exception element.
		/// </summary>
		/// <param name="description">
		///		The error description.
		///	</param>
		/// <param name="originalPacket">
		///		The original packet that caused the error.
		///	</param>
		/// <param name="innerException">
		///		The inner exception providing more details
		///		about the cause of the error.
		/// </param>
		/// <param name="actionType">Either to modifiy or cancel.</param>
		public BadRequestPacketException(string description, 
			Packet originalPacket, System.Exception innerException,
			PacketExceptionActionTypeEnum actionType)
			: base(description, PacketExceptionTypeEnum.BadRequest,
			originalPacket, innerException, actionType) {}

		/// <summary>
		///		Constructs an exception with a packet (that was received in
		///		error) with a message describing the error condition, an
		///		inner exception describing an error in code and 
		///		a custom exception element.
		/// </summary>
		/// <param name="description">
		///		The error description.
		///	</param>
		/// <param name="originalPacket">
		///		The original packet that caused the error.
		///	</param>
		/// <param name="innerException">
		///		The inner exception providing more details
		///		about the cause of the error.
		/// </param>
		/// <param name="customExceptionInfo">
		///		Extended information that describes
		/// the packet.
		///	</param>
		public BadRequestPacketException(string description, 
			Packet originalPacket, System.Exception innerException,
					 XmlElement customExceptionInfo) : 
			base(description, PacketExceptionTypeEnum.BadRequest, originalPacket,
				innerException, customExceptionInfo)
		{ 
			// The base receives the inner exception and custom info but no action, so Modify is
			// set here.
			ActionType = PacketExceptionActionTypeEnum.Modify;
		}

		/// <summary>
		///		Constructs an exception with a packet (that was received in
		///		error) with a message describing the error condition and
		///		a custom exception element.
		/// </summary>
		/// <param name="description">
		///		The error description.
		///	</param>
		/// <param name="originalPacket">
		///		The original packet that caused the error.
		///	</param>
		/// <param name="customExceptionInfo">
		///		Extended information that describes
		/// the packet.
		///	</param>
		/// <param name="actionType">Either to modifiy or cancel.</param>
		public BadRequestPacketException(string description, 
			Packet originalPacket, 
			XmlElement customExceptionInfo,
			PacketExceptionActionTypeEnum actionType) : 
			base(description, PacketExceptionTypeEnum.BadRequest, originalPacket,
			customExceptionInfo, actionType)
		{
			
		}

		/// <summary>
		///		Constructs an exception with a packet (that was received in
		///		error) with a message describing the error condition, an
		///		inner exception describing an error in code and 
		///		a custom exception element.
		/// </summary>
		/// <param name="description">
		///		The error description.
		///	</param>
		/// <param name="originalPacket">
		///		The original packet that caused the error.
		///	</param>
		/// <param name="innerException">
		///		The inner exception providing more details
		///		about the cause of the error.
		/// </param>
		/// <param name="actionType">Either to modifiy or cancel.</param>
		/// <param name="customExceptionInfo">
		///		Extended information that describes
		/// the packet.
		///	</param>
		public BadRequestPacketException(string description, 
			Packet originalPacket, 
			System.Exception innerException,
			PacketExceptionActionTypeEnum actionType,
			XmlElement customExceptionInfo) : 
			base(description, PacketExceptionTypeEnum.BadRequest,
			originalPacket,
			innerException, actionType,
			customExceptionInfo) {}


		#endregion
	}
}
