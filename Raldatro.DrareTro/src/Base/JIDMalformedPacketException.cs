using System;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Base
{
	#region Exception
	/// <summary>
	/// This exception is thrown when a malformed jabber ID (JID) was encountered
	/// </summary>
	[ Serializable, Traceable( TraceLevel.Verbose ) ]
	public class JIDMalformedPacketException : PacketException
	{
        #region Constants

        /// <summary>
        /// The default action of this exception
        /// </summary>
        public const PacketExceptionActionTypeEnum DEFAULT_ACTION = PacketExceptionActionTypeEnum.Modify;

        /// <summary>
        /// The default error type for this exception
        /// </summary>
        public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.JIDMalformed;
        #endregion
        #region Constructors
        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        public JIDMalformedPacketException()
		{
			// The parameterless base constructor does not set these, so both error type and action
			// are set here to match the class constants.
			base.ErrorType = PacketExceptionTypeEnum.JIDMalformed;
			base.ActionType = PacketExceptionActionTypeEnum.Modify;
		}

        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        /// <param name="description">The description</param>
        public JIDMalformedPacketException(string description) : base(description, PacketExceptionTypeEnum.JIDMalformed)
		{
			// Every constructor that does not take an action type forces Modify; those that take
			// one pass it to the base.
			base.ActionType = PacketExceptionActionTypeEnum.Modify;
		}

        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        /// <param name="p">The original packet</param>
        /// <param name="message">The reason the exception was thrown</param>
        public JIDMalformedPacketException(Packet p, string message) : base(p, message)
		{
			base.ErrorType = PacketExceptionTypeEnum.JIDMalformed;
			base.ActionType = PacketExceptionActionTypeEnum.Modify;
		}

        /// <summary>
        /// Used only for serializable purposes
        /// </summary>
        /// <param name="info">The serialization info</param>
        /// <param name="context">The serialization context</param>
        protected JIDMalformedPacketException(SerializationInfo info, StreamingContext context) : base(info, context)
		{

		}

        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        /// <param name="description">The description</param>
        /// <param name="originalPacket">The original packet</param>
        public JIDMalformedPacketException(string description, Packet originalPacket)
			: base(description, PacketExceptionTypeEnum.JIDMalformed, originalPacket)
		{
			base.ActionType = PacketExceptionActionTypeEnum.Modify;
		}

        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        /// <param name="description">The description</param>
        /// <param name="innerException">The exception that caused this exception to be thrown</param>
        public JIDMalformedPacketException(string description, Exception innerException)
			: base(description, innerException)
		{
            // The base constructor with inner exception takes no error type, so both fields are
            // set after it runs.
            base.ErrorType      = PacketExceptionTypeEnum.JIDMalformed;
            base.ActionType     = PacketExceptionActionTypeEnum.Modify;
		}

        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        /// <param name="description">The description</param>
        /// <param name="originalPacket">The original packet</param>
        /// <param name="actionType">The type of action</param>
        public JIDMalformedPacketException(string description, Packet originalPacket, PacketExceptionActionTypeEnum actionType) 
			: base(description, PacketExceptionTypeEnum.JIDMalformed, originalPacket, actionType)
		{
		}

        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        /// <param name="description">The description</param>
        /// <param name="originalPacket">The original packet</param>
        /// <param name="innerException">The exception that caused this exception to be thrown</param>
        public JIDMalformedPacketException(string description, Packet originalPacket, Exception innerException) 
			: base(description, PacketExceptionTypeEnum.JIDMalformed, originalPacket, innerException)
		{
            base.ActionType = PacketExceptionActionTypeEnum.Modify;
		}

        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        /// <param name="description">The description</param>
        /// <param name="originalPacket">The original packet</param>
        /// <param name="customExceptionInfo">Any additional information</param>
        public JIDMalformedPacketException(string description, Packet originalPacket, System.Xml.XmlElement customExceptionInfo)
			: base(description, PacketExceptionTypeEnum.JIDMalformed, originalPacket, customExceptionInfo)
		{
			base.ActionType = PacketExceptionActionTypeEnum.Modify;
		}

        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        /// <param name="description">The description</param>
        /// <param name="originalPacket">The original packet</param>
        /// <param name="innerException">The exception that caused this exception to be thrown</param>
        /// <param name="actionType">The type of action</param>
        public JIDMalformedPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType)
			: base(description, PacketExceptionTypeEnum.JIDMalformed, originalPacket, innerException, actionType)
		{	
		}

        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        /// <param name="description">The description</param>
        /// <param name="originalPacket">The original packet</param>
        /// <param name="innerException">The exception that caused this exception to be thrown</param>
        /// <param name="customExceptionInfo">Any additional information</param>
        public JIDMalformedPacketException(string description, Packet originalPacket, Exception innerException, System.Xml.XmlElement customExceptionInfo)
			: base(description, PacketExceptionTypeEnum.JIDMalformed, originalPacket, innerException, customExceptionInfo)
		{
			base.ActionType = PacketExceptionActionTypeEnum.Modify;
		}

        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        /// <param name="description">The description</param>
        /// <param name="originalPacket">The original packet</param>
        /// <param name="customExceptionInfo">Any additional information</param>
        /// <param name="actionType">The type of action</param>
        public JIDMalformedPacketException(string description, Packet originalPacket, System.Xml.XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType) 
			: base(description, PacketExceptionTypeEnum.JIDMalformed, originalPacket, customExceptionInfo, actionType)
		{
		}

        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        /// <param name="description">The description</param>
        /// <param name="originalPacket">The original packet</param>
        /// <param name="innerException">The exception that caused this exception to be thrown</param>
        /// <param name="actionType">The type of action</param>
        /// <param name="customExceptionInfo">Any additional information</param>
		public JIDMalformedPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, System.Xml.XmlElement customExceptionInfo) 
			: base(description, PacketExceptionTypeEnum.JIDMalformed, originalPacket, innerException, actionType, customExceptionInfo)
		{
		}
		#endregion
	}
	#endregion

}
