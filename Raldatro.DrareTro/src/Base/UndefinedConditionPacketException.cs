using System;
using System.Xml;
namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// The error condition is not one defined by this specification or any extension thereof
	/// </summary>
	[Serializable, Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.Entry)]
	public class UndefinedConditionPacketException : PacketException 
	{
		/// <summary>
		/// Allowed Error Types
		/// </summary>
		public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.UndefinedCondition;

		#region Constructors

		/// <summary>
		/// Initializes an instance of the <c>UndefinedConditionPacketException</c> class with default values
		/// </summary>
		public UndefinedConditionPacketException() 
		{
			// The parameterless base constructor sets no error type, so it is assigned here to
			// keep ERROR_TYPE and ErrorType matching.
			this.ErrorType = PacketExceptionTypeEnum.UndefinedCondition;
		}

		/// <summary>
		/// Initializes an instance of the <c>UndefinedConditionPacketException</c> class with the exception description
		/// </summary>
		/// <param name="description">The exception description</param>
		public UndefinedConditionPacketException(string description) : base(description, PacketExceptionTypeEnum.UndefinedCondition) 
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>UndefinedConditionPacketException</c> class with a packet and message
		/// </summary>
		/// <param name="p">The packet to return to the sender</param>
		/// <param name="message">The message to print</param>
		public UndefinedConditionPacketException(Packet p, string message) : base(p, message) 
		{
			this.ErrorType = PacketExceptionTypeEnum.UndefinedCondition;
		}

		/// <summary>
		/// Initializes an instance of the <c>UndefinedConditionPacketException</c> class with the serialized exception data
		/// </summary>
		/// <param name="info">The serialized exception data</param>  
		/// <param name="context">The context information</param>
		protected UndefinedConditionPacketException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) 
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>UndefinedConditionPacketException</c> class with the description and originating packet
		/// </summary>
		/// <param name="description">The exception description</param>
		/// <param name="originalPacket">The packet that caused the exception</param>
		public UndefinedConditionPacketException(string description, Packet originalPacket) : base(description, PacketExceptionTypeEnum.UndefinedCondition, originalPacket) 
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>UndefinedConditionPacketException</c> class with the description and inner exception
		/// </summary>
		/// <param name="description">The exception description</param>
		/// <param name="innerException">The exception that caused this exception</param>
		public UndefinedConditionPacketException(string description, Exception innerException) : base(description, innerException) 
		{
			// The base constructor taking a description and inner exception takes no error type,
			// so it is set afterwards.
			this.ErrorType = PacketExceptionTypeEnum.UndefinedCondition;
		}

		/// <summary>
		/// Initializes an instance of the <c>UndefinedConditionPacketException</c> class with the description, originating packet and the action type
		/// </summary>
		/// <param name="description">The exception description</param>
		/// <param name="originalPacket">The packet that caused the exception</param>
		/// <param name="actionType">The action type</param>
		public UndefinedConditionPacketException(string description, Packet originalPacket, PacketExceptionActionTypeEnum actionType) : base(description, PacketExceptionTypeEnum.UndefinedCondition, originalPacket, actionType) 
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>UndefinedConditionPacketException</c> class with the description, originating packet and inner exception
		/// </summary>
		/// <param name="description">The exception description</param>
		/// <param name="originalPacket">The packet that caused the exception</param>
		/// <param name="innerException">The exception that caused this exception</param>
		public UndefinedConditionPacketException(string description, Packet originalPacket, Exception innerException) : base(description, PacketExceptionTypeEnum.UndefinedCondition, originalPacket, innerException) 
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>UndefinedConditionPacketException</c> class with the description, originating packet and xml object
		/// </summary>
		/// <param name="description">The exception description</param>
		/// <param name="originalPacket">The packet that caused the exception</param>
		/// <param name="customExceptionInfo">The xml object describing the exception</param>
		public UndefinedConditionPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo) : base(description, PacketExceptionTypeEnum.UndefinedCondition, originalPacket, customExceptionInfo) 
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>UndefinedConditionPacketException</c> class with the description, originating packet, the action type and inner exception
		/// </summary>
		/// <param name="description">The exception description</param>
		/// <param name="originalPacket">The packet that caused the exception</param>
		/// <param name="innerException">The exception that caused this exception</param>
		/// <param name="actionType">The action type</param>
		public UndefinedConditionPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType) : base(description, PacketExceptionTypeEnum.UndefinedCondition, originalPacket, innerException, actionType) 
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>UndefinedConditionPacketException</c> class with the description, originating packet, xml object and inner exception
		/// </summary>
		/// <param name="description">The exception description</param>
		/// <param name="originalPacket">The packet that caused the exception</param>
		/// <param name="innerException">The exception that caused this exception</param>
		/// <param name="customExceptionInfo">The xml object describing the exception</param>
		public UndefinedConditionPacketException(string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo) : base(description, PacketExceptionTypeEnum.UndefinedCondition, originalPacket, innerException, customExceptionInfo) 
		{
		}
		#endregion
	}
}
