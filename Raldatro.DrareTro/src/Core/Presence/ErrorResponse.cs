using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Presence
{
	/// <summary>
	/// A typed presence class that represents an Error response to a given request.
	/// </summary>
	/// <include file='Documentation.xml' path='/Raldatro/Classes/ErrorResponse/class/*' />
	public sealed class ErrorResponse:TypedPresenceBase, IErrorPacket
	{
		/// <summary>
		/// ErrorCode and ErrorText have no fields of their own; they read and write through this
		/// exception, so replacing it also replaces both values.
		/// </summary>
		private PacketException _underlyingException;
		/// <summary>
		/// Initializes a new instance of the ErrorResponse class.
		/// </summary>
		public ErrorResponse() : base("error")
		{
			// Every constructor ends up with a non-null exception here, because the ErrorCode and
			// ErrorText setters dereference it without checking.
			_underlyingException = new UndefinedConditionPacketException();

		}

		/// <summary>
		/// Initializes a new instance of the ErrorResponse class.  This will set the underlying exception to the value provided.
		/// </summary>
		/// <param name="ex">The underlying exception</param>
		public ErrorResponse(PacketException ex):this()
		{
			// This replaces the default exception outright, so the code and text shown are the
			// ones carried by ex.
			UnderlyingException = ex;
		}
		/// <include file='Documentation.xml' path='/Raldatro/Constructors[@Name="DrareTroPacket.SameAsPacket"]/*' />
		/// <param name="id">The ID of the packet that this reponse is being sent for, if there is one.  If multiple packets are being generated based on one, use the same ID.</param>
		/// <param name="socketID">The ID of the stream on which the packet that this reponse is generated for, if there is one.  If multiple packets are being generated based on one, use the same socket ID.</param>
		public ErrorResponse(string id, long socketID):base("error", id, socketID)
		{
			// This overload does not chain to the parameterless constructor, so it has to create
			// the default exception itself.
			_underlyingException = new UndefinedConditionPacketException();
		}

		/// <summary>
		/// Initializes a new instance of the ErrorResponse class.  This will set the error code and text properties to the values provided.
		/// </summary>
		/// <include file='Documentation.xml' path='/Raldatro/Constructors[@Name="ErrorResponse.Error"]/*' />
		public ErrorResponse(string errorCode, string errorText):this()
		{
			ErrorCode = errorCode;
			ErrorText = errorText;
		}

		
		/// <summary>
		/// Initializes a new instance of the ErrorResponse class.  This will set the error code and text properties to the values provided.
		/// </summary>
		/// <param name="id">The ID of the packet that this reponse is being sent for, if there is one.  If multiple packets are being generated based on one, use the same ID.</param>
		/// <param name="socketID">The ID of the stream on which the packet that this reponse is generated for, if there is one.  If multiple packets are being generated based on one, use the same socket ID.</param>
		/// <param name="ex">The underlying packet exception</param>
		public ErrorResponse(string id, long socketID, PacketException ex):this(id, socketID)
		{
			// The exception is assigned first and its values are then written back into it.
			// Passing null would fail at the next line.
			UnderlyingException  = ex;
			ErrorCode = ex.ErrorCode;
			ErrorText = ex.Message;
		}

		/// <include file='Documentation.xml' path='/Raldatro/Constructors[@Name="DrareTroPacket.SameAsPacket"]/*' />
		/// <include file='Documentation.xml' path='/Raldatro/Constructors[@Name="ErrorResponse.Error"]/*' />
		/// <param name="id">The ID of the packet that this reponse is being sent for, if there is one.  If multiple packets are being generated based on one, use the same ID.</param>
		/// <param name="socketID">The ID of the stream on which the packet that this reponse is generated for, if there is one.  If multiple packets are being generated based on one, use the same socket ID.</param>
		public ErrorResponse(string errorCode, string errorText, string id, long socketID):this(id, socketID)
		{
			// These setters write into the default exception created by this(id, socketID), not
			// into any caller-supplied one.
			ErrorCode = errorCode;
			ErrorText = errorText;
		}
		
		
		/// <summary>
		/// An error response is not created for an error packet.
		/// </summary>
		/// <param name="ex">The underlying exception that occured while trying to process the packet</param>
		/// <returns>Always null</returns>
		public override Packet CreateErrorResponsePacket(XMPPException ex)
		{
			// An error packet never produces a further error reply, which keeps two peers from
			// answering each other's errors without end.
			return null;
		}		

		#region Properties
		/// <summary>
		/// Error Code
		/// </summary>
		public string ErrorCode
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _underlyingException.ErrorCode;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_underlyingException.ErrorCode = value;
			}
		}

		/// <summary>
		/// Error Text
		/// </summary>
		public string ErrorText
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _underlyingException.Message;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_underlyingException.SetMessage(value);
			}
		}

		/// <summary>
		/// True if this packet indicates an error (has an error element)
		/// </summary>
		public override bool IsErrorPacket
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The underlying packet exception.  This normally has the same <b>ErrorCode</b> and <b>ErrorText</b> values, but contains more information.
		/// </summary>
		public PacketException UnderlyingException
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _underlyingException;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set{_underlyingException = value;}
		}
		#endregion

		/// <summary>
		/// Create an Instance of this object.
		/// </summary>
		/// <returns></returns>
		public override Packet CreateInstance()
		{
			// Only the empty shell is created here; SetProperties later replaces the exception
			// with one read from the XML.
			return new ErrorResponse();
		}

		/// <summary>
		/// Returns the XML representation of the packets data
		/// </summary>
		/// <param name="properties">The XML root element to add to</param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);
			XmlElement root = properties["presence"];
			// The exception writes its own error child elements first. The check below then makes
			// sure an error element exists even if it added none.
			_underlyingException.GetProperties(root);
			//add the error elements
			if(root["error"]==null)
			{
				root.AppendChild(root.OwnerDocument.CreateElement("error"));
			}
			// When the exception wrote a text element, it is tagged with this packet's culture so
			// that the language matches the message.
			XmlElement errorText = root["error"]["text"];
			if(errorText != null)
			{
				errorText.SetAttributeNode(CreateLangAttribute(root.OwnerDocument, Culture.Name));
			}
		}

		public override bool ResponseMatchesXML(XmlDocument responseXML)
		{
			// The reply to an error packet is matched with the same rule as the packet itself.
			return MatchesXML(responseXML);
		}

		/// <summary>
		/// Loads the presence packet with information from the XML
		/// </summary>
		/// <param name="properties">The root element to read from</param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);
			XmlNode root = properties["presence"];
			// Loading discards any exception that was set before, so the code and text come only
			// from the incoming XML.
			_underlyingException = PacketException.GetPacketErrorExceptionFromErrorPacket(root);
			if(root["error"] != null)
			{
				// The culture is taken from the text element only when both error and text are
				// present; otherwise the base value is kept.
				XmlElement errorText = root["error"]["text"];
				if(errorText != null)
				{
					SetCultureFromElement(errorText);
				}
			}
		}
	}
}
