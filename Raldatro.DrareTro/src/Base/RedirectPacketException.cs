using System;
using System.Runtime.Serialization;
using System.Xml;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Indicates a packet needs to be redirected to another recipient
	/// </summary>
	[Serializable]
	[Traceable(TraceLevel.Error)]
	public class RedirectPacketException : PacketException, ISerializable
	{
		public const PacketExceptionActionTypeEnum DEFAULT_ACTION = PacketExceptionActionTypeEnum.Modify;
		public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.Redirect;

		/// <summary>Constructor</summary>
		public RedirectPacketException()
			: base()
		{
			ErrorType = PacketExceptionTypeEnum.Redirect;
            ActionType = PacketExceptionActionTypeEnum.Modify;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="description">A user friendly description of why the exception occured.</param>
		public RedirectPacketException(string description)
			: base(description, PacketExceptionTypeEnum.Redirect)
		{
            ActionType = PacketExceptionActionTypeEnum.Modify;
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p">Original packet</param>
        /// <param name="message">Error description</param>
        public RedirectPacketException(Packet p, string message)
            : base(p, message)
        {
            ErrorType = PacketExceptionTypeEnum.Redirect;
        }

        /// <summary>
        /// Creates an instance of the RedirectPacketException with serialized exception info
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected RedirectPacketException(SerializationInfo info, StreamingContext context)
            : base(info, context)
		{
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="description">A user friendly description of why the exception occured.</param>
        /// <param name="originalPacket">The packet to be deserialized that caused the exception.</param>
		public RedirectPacketException(string description, Packet originalPacket)
			: base(description, PacketExceptionTypeEnum.Redirect, originalPacket)
		{
            ActionType = PacketExceptionActionTypeEnum.Modify;
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="description">A user friendly description of why the exception occured.</param>
        /// <param name="innerException">An exception class thrown in a lower level of code.</param>
		public RedirectPacketException(string description, Exception innerException)
			: base(description, innerException)
		{
			ErrorType = PacketExceptionTypeEnum.Redirect;
            ActionType = PacketExceptionActionTypeEnum.Modify;
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="description">A user friendly description of why the exception occured.</param>
        /// <param name="originalPacket">The packet to be deserialized that caused the exception.</param>
        /// <param name="actionType">The action to be taken when presented with this exception.</param>
		public RedirectPacketException(string description, Packet originalPacket, PacketExceptionActionTypeEnum actionType)
			: base(description, PacketExceptionTypeEnum.Redirect, originalPacket, actionType)
		{
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="description">A user friendly description of why the exception occured.</param>
        /// <param name="originalPacket">The packet to be deserialized that caused the exception.</param>
        /// <param name="innerException">An exception class thrown in a lower level of code.</param>
		public RedirectPacketException(string description, Packet originalPacket, Exception innerException)
			: base(description, PacketExceptionTypeEnum.Redirect, originalPacket, innerException)
		{
            ActionType = PacketExceptionActionTypeEnum.Modify;
		}


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="description">A user friendly description of why the exception occured.</param>
        /// <param name="originalPacket">The packet to be deserialized that caused the exception.</param>
        /// <param name="customExceptionInfo">The errorCode that relates to this packetException</param>
        public RedirectPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo)
            : base(description, PacketExceptionTypeEnum.Redirect, originalPacket, customExceptionInfo)
        {
            ActionType = PacketExceptionActionTypeEnum.Modify;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="description">A user friendly description of why the exception occured.</param>
        /// <param name="originalPacket">The packet to be deserialized that caused the exception.</param>
        /// <param name="innerException">An exception class thrown in a lower level of code.</param>
        /// <param name="actionType">The action to be taken when presented with this exception.</param>
        public RedirectPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType)
            : base(description, PacketExceptionTypeEnum.Redirect, originalPacket, innerException, actionType)
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="description">Error description</param>
        /// <param name="originalPacket">The packet that caused the exception</param>
        /// <param name="innerException">The inner est exception that was trapped and thrown as this exception</param>
        /// <param name="customExceptionInfo">custom exception information such as an error code</param>
        public RedirectPacketException(string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo)
            : base(description, PacketExceptionTypeEnum.Redirect, originalPacket, innerException, customExceptionInfo)
        {
            ActionType = PacketExceptionActionTypeEnum.Modify;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="description">Error description</param>
        /// <param name="originalPacket">The original packet that failed</param>
        /// <param name="customExceptionInfo">custom error info</param>
        /// <param name="actionType">error type</param>
        public RedirectPacketException(string description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType)
            : base(description, PacketExceptionTypeEnum.Redirect, originalPacket, customExceptionInfo, actionType)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="description">Error description</param>
        /// <param name="originalPacket">The original packet that failed</param>
        /// <param name="innerException">Trapped and rethrown exception</param>
        /// <param name="actionType">Error type</param>
        /// <param name="customExceptionInfo">Custom error info</param>
        public RedirectPacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, XmlElement customExceptionInfo)
            : base(description, PacketExceptionTypeEnum.Redirect, originalPacket, innerException, actionType, customExceptionInfo)
        {
        }

        public string RedirectTarget
        {
            get { return ErrorTypeCData; }
            set { ErrorTypeCData = value; }
        }
	}
}
