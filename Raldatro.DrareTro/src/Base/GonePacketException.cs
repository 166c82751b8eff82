using System;
using System.Xml;
namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Destination cannot be reached
	/// </summary>
	/// <remarks>
	/// <p>Specified in XEP0079</p>
	/// <p>&lt;event xmlns='http://jabber.org/protocol/pubsub#event'&gt;
	///        &lt;items node='http://jabber.org/protocol/tune'&gt;
	///          &lt;item id='ae890ac52d0df67ed7cfdf51b644e901'&gt;
	///  &lt;tune xmlns='http://jabber.org/protocol/tune'&gt;
	///    &lt;artist&gt;Yes&lt;/artist&gt;
	///    &lt;length&gt;686&lt;/length&gt;
	///    &lt;title&gt;Heart Of The Sunrise&lt;/title&gt;
	///    &lt;track&gt;3&lt;/track&gt;
	///    &lt;uri&gt;http://www.yesworld.com/lyrics/Fragile.html#9&lt;/uri&gt;
	///  &lt;/tune&gt;
	///          &lt;/item&gt;
	///        &lt;/items&gt;
	///      &lt;/event&gt;
	///      &lt;addresses xmlns='http://jabber.org/protocol/address'&gt;
	///        &lt;address type='replyto' jid='hamlet@denmark.lit/blogbot'/&gt;
	///      &lt;/addresses&gt;
	///    &lt;/message&gt;</p>
	/// <p>  &lt;message from='south.example.net'
	///          to='hamlet@denmark.lit/elsinore'
	///          type='error'&gt;
	///    &lt;gone xmlns='http://jabber.org/protocol/address'
	///          uri='xmpp:denmark.lit'/&gt;
	///    &lt;error code='302' type='modify'&gt;
	///      &lt;gone xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'&gt;
	///        xmpp:denmark.lit
	///      &lt;/gone&gt;
	///    &lt;/error&gt;
	///    &lt;body&gt;The equivalent of a HTTP 310 error.&lt;/body&gt;
	///    &lt;html xmlns='http://jabber.org/protocol/xhtml-im'&gt;
	///      &lt;body xmlns='http://www.w3.org/1999/xhtml'&gt;
	///        &lt;p&gt;The equivalent of a HTTP 310 error.&lt;/p&gt;
	///      &lt;/body&gt;
	///    &lt;/html&gt;
	///  &lt;/message&gt;</p>
	/// </remarks>
	[Serializable, Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.Entry)]
	public class GonePacketException : PacketException 
	{
		#region Constants
		/// <summary>
		/// The default action type
		/// </summary>
		public const PacketExceptionActionTypeEnum DEFAULT_ACTION = PacketExceptionActionTypeEnum.Modify;

		/// <summary>
		/// Allowed Error Types
		/// </summary>
		public const PacketExceptionTypeEnum ERROR_TYPE = PacketExceptionTypeEnum.Gone;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes an instance of the <c>GonePacketException</c> class with default values
		/// </summary>
		public GonePacketException() 
		{
			// The default constructor sets both values by hand so it matches DEFAULT_ACTION and
			// ERROR_TYPE.
			this.ErrorType = PacketExceptionTypeEnum.Gone;
			// Modify is the default action whenever the caller passes none; overloads that take an
			// actionType leave it as given.
			ActionType = PacketExceptionActionTypeEnum.Modify;
		}

		/// <summary>
		/// Initializes an instance of the <c>GonePacketException</c> class with the exception description
		/// </summary>
		/// <param name="description">The exception description</param>
		public GonePacketException(string description) : base(description, PacketExceptionTypeEnum.Gone) 
		{
			// The base constructor sets the error type but not the action, so the default action
			// is applied here.
			ActionType = PacketExceptionActionTypeEnum.Modify;
		}

		/// <summary>
		/// Initializes an instance of the <c>GonePacketException</c> class with a packet and message
		/// </summary>
		/// <param name="p">The packet to return to the sender</param>
		/// <param name="message">The message to print</param>
		public GonePacketException(Packet p, string message) : base(p, message) 
		{
			this.ErrorType = PacketExceptionTypeEnum.Gone;
		}

		/// <summary>
		/// Initializes an instance of the <c>GonePacketException</c> class with the serialized exception data
		/// </summary>
		/// <param name="info">The serialized exception data</param>  
		/// <param name="context">The context information</param>
		protected GonePacketException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) 
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>GonePacketException</c> class with the description and originating packet
		/// </summary>
		/// <param name="description">The exception description</param>
		/// <param name="originalPacket">The packet that caused the exception</param>
		public GonePacketException(string description, Packet originalPacket) : base(description, PacketExceptionTypeEnum.Gone, originalPacket) 
		{
			// The default action is applied because this overload does not take an action type.
			ActionType = PacketExceptionActionTypeEnum.Modify;
		}

		/// <summary>
		/// Initializes an instance of the <c>GonePacketException</c> class with the description and inner exception
		/// </summary>
		/// <param name="description">The exception description</param>
		/// <param name="innerException">The exception that caused this exception</param>
		public GonePacketException(string description, Exception innerException) : base(description, innerException) 
		{
			// The base constructor taking a description and inner exception takes no error type,
			// so both values are set here.
			this.ErrorType = PacketExceptionTypeEnum.Gone;
			ActionType = PacketExceptionActionTypeEnum.Modify;
		}

		/// <summary>
		/// Initializes an instance of the <c>GonePacketException</c> class with the description, originating packet and the action type
		/// </summary>
		/// <param name="description">The exception description</param>
		/// <param name="originalPacket">The packet that caused the exception</param>
		/// <param name="actionType">The action type</param>
		public GonePacketException(string description, Packet originalPacket, PacketExceptionActionTypeEnum actionType) : base(description, PacketExceptionTypeEnum.Gone, originalPacket, actionType) 
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>GonePacketException</c> class with the description, originating packet and inner exception
		/// </summary>
		/// <param name="description">The exception description</param>
		/// <param name="originalPacket">The packet that caused the exception</param>
		/// <param name="innerException">The exception that caused this exception</param>
		public GonePacketException(string description, Packet originalPacket, Exception innerException) : base(description, PacketExceptionTypeEnum.Gone, originalPacket, innerException) 
		{
			// The default action is applied because this overload does not take an action type.
			ActionType = PacketExceptionActionTypeEnum.Modify;
		}

		/// <summary>
		/// Initializes an instance of the <c>GonePacketException</c> class with the description, originating packet and xml object
		/// </summary>
		/// <param name="description">The exception description</param>
		/// <param name="originalPacket">The packet that caused the exception</param>
		/// <param name="customExceptionInfo">The xml object describing the exception</param>
		public GonePacketException(string description, Packet originalPacket, XmlElement customExceptionInfo) : base(description, PacketExceptionTypeEnum.Gone, originalPacket, customExceptionInfo) 
		{
			// The default action is applied because this overload does not take an action type.
			ActionType = PacketExceptionActionTypeEnum.Modify;
		}

		/// <summary>
		/// Initializes an instance of the <c>GonePacketException</c> class with the description, originating packet, the action type and inner exception
		/// </summary>
		/// <param name="description">The exception description</param>
		/// <param name="originalPacket">The packet that caused the exception</param>
		/// <param name="innerException">The exception that caused this exception</param>
		/// <param name="actionType">The action type</param>
		public GonePacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType) : base(description, PacketExceptionTypeEnum.Gone, originalPacket, innerException, actionType) 
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>GonePacketException</c> class with the description, originating packet, xml object and inner exception
		/// </summary>
		/// <param name="description">The exception description</param>
		/// <param name="originalPacket">The packet that caused the exception</param>
		/// <param name="innerException">The exception that caused this exception</param>
		/// <param name="customExceptionInfo">The xml object describing the exception</param>
		public GonePacketException(string description, Packet originalPacket, Exception innerException, XmlElement customExceptionInfo) : base(description, PacketExceptionTypeEnum.Gone, originalPacket, innerException, customExceptionInfo) 
		{
			// The default action is applied because this overload does not take an action type.
			ActionType = PacketExceptionActionTypeEnum.Modify;
		}

		/// <summary>
		/// Initializes an instance of the <c>GonePacketException</c> class with the description, originating packet, xml object and action type
		/// </summary>
		/// <param name="description">The exception description</param>
		/// <param name="originalPacket">The packet that caused the exception</param>
		/// <param name="customExceptionInfo">The xml object describing the exception</param>
		/// <param name="actionType">The action type</param>
		public GonePacketException(string description, Packet originalPacket, XmlElement customExceptionInfo, PacketExceptionActionTypeEnum actionType) : base(description, PacketExceptionTypeEnum.Gone, originalPacket, customExceptionInfo, actionType) 
		{
		}

		/// <summary>
		/// Initializes an instance of the <c>GonePacketException</c> class with the description, originating packet, the action type, xml object and inner exception
		/// </summary>
		/// <param name="description">The exception description</param>
		/// <param name="originalPacket">The packet that caused the exception</param>
		/// <param name="innerException">The exception that caused this exception</param>
		/// <param name="actionType">The action type</param>
		/// <param name="customExceptionInfo">The xml object describing the exception</param>
		public GonePacketException(string description, Packet originalPacket, Exception innerException, PacketExceptionActionTypeEnum actionType, XmlElement customExceptionInfo) : base(description, PacketExceptionTypeEnum.Gone, originalPacket, innerException, actionType, customExceptionInfo) 
		{
		}
		#endregion
	}
}
