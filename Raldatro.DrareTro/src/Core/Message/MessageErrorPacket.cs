using System;
using System.Xml;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Message
{
	/// <summary>
	/// Summary of ErrorPacket.
	/// Represents an error on XMPP level, the errors comply with the 
	/// errors described in Draft-19
	/// </summary>	
	[Attributes.XmppReferenceAttribute("draft-ietf-xmpp-core-12.html_stanzas-error","XMPP Error Packet details")]
	public class MessageErrorPacket : MessagePacket , IErrorPacket
	{
		/// <summary>
		/// The <see cref="PacketException"/> corresponding to the
		/// error being passed in this packet.
		/// </summary>
		private PacketException	_underlyingException = new UndefinedConditionPacketException();
		#region Constructor(s)
		/// <summary>
		/// Default constructor.
		/// </summary>
		public MessageErrorPacket()	
		{
			// Marks the stanza as an error so MatchesXML on the receiving side recognises it; the
			// base class default is not relied on.
			Type			= "error";
			_underlyingException = new UndefinedConditionPacketException();
		}

		/// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="ex">Exception describing the error</param>
		public MessageErrorPacket( PacketException ex )
		{
			Type			= "error";
			// Assigned through the property with no null check, so a null here makes ErrorCode,
			// ErrorText and GetProperties throw later.
			UnderlyingException = ex;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns an error response packet corresponding to the current error packet, 
		/// or <c>null</c> if the current packet has no error response associated with it.
		/// </summary>
		/// <param name="ex">
		/// The exception generating the error response packet.
		/// </param>
		/// <returns>
		/// An error response packet corresponding to the current error packet, 
		/// or <c>null</c> if the <see cref="Packet"/> doesn't generate a response.
		/// </returns>
		/// <remarks>
		/// Only <see cref="IQPacket"/>s are required to have an error response, 
		/// but any <see cref="Packet"/> can have one, if necessary.
		/// </remarks>
		public override Packet CreateErrorResponsePacket(XMPPException ex)
		{
			// An error message never produces an error reply, which keeps two endpoints from
			// answering each other's errors indefinitely.
			return null;
		}

		/// <summary>
		/// Returns an instance of the <see cref="MessageErrorPacket"/> object.
		/// </summary>
		/// <returns>
		/// An instance of the current <see cref="Packet"/> object.
		/// </returns>
		public override Packet CreateInstance()
		{
			return new MessageErrorPacket();
		}
		
		/// <summary>
		/// Gets the properties of the packet into the XML node set
		/// </summary>
		/// <param name="properties"></param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);
			XmlNode NodeMessage		= properties["message"];
			// The exception writes the error child into the message node, so it must run before
			// the text element is looked up below.
			_underlyingException.GetProperties( NodeMessage );
			// Throws if the exception wrote no error element; a missing text child only skips the
			// language attribute.
			XmlElement textNode = NodeMessage["error"]["text"];
			if(textNode != null)
			{
				// The xml:lang on the error text carries this packet's Culture, the mirror of
				// SetCultureFromElement in SetProperties.
				textNode.SetAttributeNode(this.CreateLangAttribute(NodeMessage.OwnerDocument,this.Culture.Name));
			}
		}

		/// <summary>
		/// The XMLPacket received must match this object packet structure.
		/// </summary>
		/// <param name="XML">The XMLPacket recieved</param>
		/// <returns>Boolean. True if can be handled by this object</returns>
		public override bool MatchesXML(XmlDocument XML)
		{			   
			XmlElement doc = XML.DocumentElement;
			// Only the root name and type attribute are checked, so any message of type error
			// matches whatever its content.
			return ( doc.Name.Equals("message")
				&& doc.GetAttribute("type").Equals("error")
				);
		}

		/// <summary>
		/// Returns true if the response packet for a send operation
		/// of the current packet matches the packed indicated by <paramref name="responseXML"/>.
		/// </summary>
		/// <param name="responseXML">
		/// The response <see cref="Packet"/> (in XML form) indicated in the server.
		/// </param>
		/// <returns>
		/// True if the packet indicated in <paramref name="responseXML"/> occurs to be the
		/// response of the <c>Send</c> operation of the current packet.
		/// </returns>		
		public override bool ResponseMatchesXML(XmlDocument responseXML)
		{
			return MatchesXML( responseXML );
		}

		/// <summary>
		/// Sets the properties of the Packet
		/// </summary>
		/// <param name="properties">XML node set</param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);
			XmlNode NodeMessage		= properties["message"];

			// Replaces the default UndefinedCondition exception with one rebuilt from the received
			// error element.
			_underlyingException	= PacketException.GetPacketErrorExceptionFromErrorPacket(NodeMessage);

			// As in GetProperties, a message without an error child throws here rather than
			// returning.
			XmlElement textNode = NodeMessage["error"]["text"];
			if(textNode != null)
			{
				this.SetCultureFromElement(textNode);
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// ErrorCode of the error the packages wishes to relay 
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
		/// ErrorText of the error the packages wished to relay 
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
		/// If Packet is actually ErrorPacket.
		/// </summary>
		public override bool IsErrorPacket
		{
			get 
			{
				return true;
			}
		}

		/// <summary>
		/// Underlying <see cref="PacketException"/> for the <see cref="Packet"/>.
		/// </summary>
		/// <remarks>
		/// For <see cref="ErrorPacket"/>, this contains the exception indicated within the packet.
		/// Fpr non-error <see cref="Packet"/>s, the exception indicates the exception that caused
		/// the packet to be sent. 
		/// </remarks>
		public PacketException UnderlyingException
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _underlyingException;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				_underlyingException = value;
			}
		}

        /// <summary>
        /// XML Skeleton of default error 
        /// </summary>
		public override XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument xml			= new XmlDocument();

				XmlElement rootNode	= xml.CreateElement("message");	
				rootNode.SetAttribute("type","error");
				// Empty id, code and type are placeholders that the base and exception
				// serialisation fill in.
				rootNode.SetAttribute("id",string.Empty);	

				XmlElement errorNode = xml.CreateElement("error");
				errorNode.SetAttribute("code", string.Empty);
				errorNode.SetAttribute("type", string.Empty);
				
				rootNode.AppendChild(errorNode);

				xml.AppendChild(rootNode);
					
				return xml;
			}
		}
		#endregion
	}
}
