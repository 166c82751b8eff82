using System;
using System.Diagnostics;
using System.Xml;
using System.Text;
using Raldatro.DrareTro.Base;
using Raldatro.Attributes;
using System.Collections.Generic;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.Message {
	/// <summary>
	///		Provides XMPP compliant functionality to send and receive messages.
	/// </summary>
	/// <seealso cref="http://www.xmpp.org/internet-drafts/draft-ietf-xmpp-core-12.html#stanzas-message"/>
	/// <seealso cref="http://www.xmpp.org/internet-drafts/draft-ietf-xmpp-im-11.html#messaging"/>
	[XmppReference( "draft-ietf-xmpp-core-12.html_stanzas-message", "Overview of the message packet" )]
	[XmppReference( "draft-ietf-xmpp-im-11.html_messaging", "Details of XMPP messaging" )]
	public abstract class AbstractMessagePacket : Packet
	{
		/// <summary>
		///		Constructs an abstract message packet.
		/// </summary>
		public AbstractMessagePacket()
		{
			//initialize some variables
			_id = String.Empty;
			// Fields start as empty strings rather than null so GetProperties and
			// HasEntityCapabilities can read them before any setter runs.
			_type = String.Empty;
			_country = string.Empty;
			_pagelink = string.Empty;
			_capabilitiesNode = string.Empty;
			_capabilitiesVersion = string.Empty;
			_displayHint = string.Empty;
			_capabilitiesExtensions = new List<string>();
		}
		
		/// <summary>
		///		Constructs a new message packet to a specific recipient.
		/// </summary>
		/// <param name="toJID">The JID to send this packet to.</param>
		public AbstractMessagePacket(JabberID toJID) : this()
		{
			To = toJID;
		}
		
		/// <summary>
		///		Constructs a new message packet of a specific packet type.
		/// </summary>
		/// <param name="msgType">The 'type' of this message.</param>
		public AbstractMessagePacket(string msgType) : this()
		{
			// Setting _type here does not set _hasType; only the Type setter or SetProperties
			// does.
			_type = msgType;
		}
		
		/// <summary>
		///		Constructs a new message packet of a specific packet type to
		///		be sent to a specific JID.
		/// </summary>
		/// <param name="toJID">The JID to send this packet to.</param>
		/// <param name="msgType">The 'type' of this message.</param>
		public AbstractMessagePacket(JabberID toJID, string msgType) : this (toJID)
		{
			_type = msgType;
		}

		/// <summary>
		///		See documentation in base class!
		/// </summary>
		public override Packet CreateErrorResponsePacket (XMPPException ex)
		{
			// Message packets produce no error response; callers must handle a null result.
			return null;
		}

		
		/// <summary>
		/// Marshals packet properties from the class to the XML.
		/// </summary>
		/// <param name="properties">XML container that will be populated with the related
		/// information from the class instance.</param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);

			//Add a reference to the message root element.
			XmlElement el = MessageElement(properties);

			//set attributes
			XMLNodeUtilities.SetAttribute( el, "id", _id );
			XMLNodeUtilities.SetAttribute( el, "type", _type );
			XMLNodeUtilities.SetAttribute( el, "country", _country);
			XMLNodeUtilities.SetAttribute( el, "pagelink", _pagelink );

			// The display hint is written only inside the capabilities branch, so a hint without a
			// node and version is dropped on output.
			if (HasEntityCapabilities)
			{
				//add the display/hint element if the display hint was specified
				if (_displayHint != null && _displayHint.Length != 0)
				{
					XmlElement display = XMLNodeUtilities.GetCreateElement(el, "display", "http://raldatro.net/protocol/richtextmessage",
							true);
					display.SetAttribute("windowhint", _displayHint);
				}

				//write capabilities
				if (_capabilitiesNode != null && _capabilitiesNode != null &&
					_capabilitiesVersion.Length != 0 && _capabilitiesNode.Length != 0)
				{
					XmlElement c = XMLNodeUtilities.GetCreateElement(el, "c", "http://jabber.org/protocol/caps", true);
					c.SetAttribute("node", _capabilitiesNode);
					c.SetAttribute("ver", _capabilitiesVersion);

					//get the extensions
					StringBuilder sb = new StringBuilder();
					foreach (string extension in _capabilitiesExtensions)
					{
						sb.Append(extension);
						sb.Append(" ");
					}

					// Trim removes the trailing space from the loop, so extensions "a" and "b"
					// give "a b"; an empty list leaves out the ext attribute.
					string exts = sb.ToString().Trim();
					if (exts.Length != 0)
						c.SetAttribute("ext", exts);
				}
			}
		}
		
		/// <summary>
		///		Given an <see cref="XmlNode"/> this method will return the message XML
		///		element.  The element will be returned as <see cref="XmlElement"/> of the passed
		///		in document.
		/// </summary>
		/// <remarks>
		///		If the <paramref name="properties"/> contains an XML element that is the 
		///		message element, then this will simply cast it to an <c>XmlElement</c>.
		///		If the <paramref name="properties"/> is a root element, then the message
		///		element will be selected.  If no message element is found then <c>null</c>
		///		is returned.
		/// </remarks>
		/// <param name="properties"></param>
		/// <returns>The message <see cref="XmlElement"/>, or <c>null</c> if none is
		/// found.</returns>
		public XmlElement MessageElement(XmlNode properties)
		{
			//If the property is an element representing the message (loaded from a 
			//message template), then that's what should be returned.
			if (properties.Name.Equals("message"))
			{
				if (properties.NodeType == XmlNodeType.Element)
					return (XmlElement)properties;
				else
					return null;
			}
			else
				return properties["message"];
		}
		
		/// <summary>
		///		Sets the properties found in the specified XML container.
		/// </summary>
		/// <param name="properties">XML data to parse into this class instance.</param>
		/// <exception cref="PacketComplianceException"></exception>
		public override void SetProperties(XmlNode properties)
		{
			//Make sure the base properties are set too, especially the 'from'
			//and 'to' JIDs.
			base.SetProperties (properties);

			//Get the message parent element.
			XmlElement message = MessageElement(properties);
			
			//Read out all the fields
			_id = message.GetAttribute("id");
			// The empty namespace means these are plain child elements, while the outgoing side
			// writes country and pagelink as attributes.
			XmlElement country = XMLNodeUtilities.GetElement(message, "country", String.Empty);
			XmlElement pagelink = XMLNodeUtilities.GetElement(message, "pagelink", String.Empty);
			
			if (country != null)
				_country = country.InnerText;
			else
				_country = "";

			if (pagelink != null)
				_pagelink = pagelink.InnerText;
			else
				_pagelink = "";

			//attempt to grab message display/hint element (if there is one)
			XmlElement display = XMLNodeUtilities.GetElement(message, "display", "http://raldatro.net/protocol/richtextmessage");

			//Check if the display element was there.
			if (display != null) {
				// The hint is reset only when a display element is present; without one, any
				// earlier hint is kept.
				if (display.HasAttribute("windowhint"))
					_displayHint = display.GetAttribute("windowhint");
				else
					_displayHint = String.Empty;
			}

			//get the entity capabilities for this packet (if there is one)
			XmlElement c = XMLNodeUtilities.GetElement(message, "c", "http://jabber.org/protocol/caps");
			string exts;
			// Node and version are only overwritten when their attributes exist, so a c element
			// missing one of them keeps the old value.
			if (c != null) {
				//get the node
				if (c.HasAttribute("node"))
					_capabilitiesNode = c.GetAttribute("node");

				//get the version
				if (c.HasAttribute("ver"))
					_capabilitiesVersion = c.GetAttribute("ver");

				//get the extensions
				if (c.HasAttribute("ext")) {
					exts = c.GetAttribute("ext");
					// Extensions are appended, not replaced; reading the same instance twice grows
					// the list. Split on a single space yields empty entries for doubled spaces.
					foreach (string s in exts.Split(' '))
						_capabilitiesExtensions.Add(s);
				}
			} else {
				//reset values
				_capabilitiesNode = String.Empty;
				_capabilitiesVersion = String.Empty;
				_capabilitiesExtensions.Clear();
			}

			//check to see if a type attribute is defined
			if (message.HasAttribute("type"))
			{
				_hasType = true;
				_type = message.GetAttribute("type");
				
				//You're only allowed to use a compatible set of the optional types
				switch (_type)
				{
					case "chat":
					case "error":
					case "groupchat":
					case "headline":
					case "normal":
					case "multicast":
						break;
					default:
						// An unknown type makes the packet non-compliant and stops parsing here,
						// though every field above has already been set.
						IsCompliant = false;
						ComplianceFailureMessage = "The message 'type' attribute value is invalid.";
						return;
				}
			}
			else
				_hasType = false;
		}

		/// <summary>
		///		Country
		/// </summary>
		public string Country
		{
			get { return _country; }
			set { _country = value; }
		}

		/// <summary>
		///		DisplayHints
		/// </summary>
		public string DisplayHint
		{
			get {					return _displayHint;								}
			set {					_displayHint = value;								}
		}

		/// <summary>
		///		The extensions for this packet (if it has any)
		/// </summary>
		public List<string> EntityCapabilitiesExtensions
		{
			get {					return _capabilitiesExtensions;						}
			set {					_capabilitiesExtensions = value;					}
		}


		/// <summary>
		///		The node for this packet (if it has any)
		/// </summary>
		public string EntityCapabilitiesNode
		{
			get {					return _capabilitiesNode;							}
			set {					_capabilitiesNode = value;							}
		}


		/// <summary>
		///		The version for this packet (if it has any)
		/// </summary>
		public string EntityCapabilitiesVersion
		{
			get {					return _capabilitiesVersion;						}
			set {					_capabilitiesVersion = value;						}
		}

		/// <summary>
		///		Determines whether the message packet has entity capabilities
		///		defined.
		/// </summary>
		public bool HasEntityCapabilities
		{
			// True only when both node and version are non-empty; extensions alone do not count.
			get { return _capabilitiesNode != null && _capabilitiesVersion != null &&
						(_capabilitiesNode.Length > 0 && _capabilitiesVersion.Length > 0); }
		}

		/// <summary>
		///		Determines whether the message packet has a 'type' attribute
		///		defined.
		/// </summary>
		public bool HasTypeAttribute
		{
			get {					return _hasType;									}
		}

		/// <summary>
		///		Unique identifier.  See more at: http://www.xmpp.org/internet-drafts/draft-ietf-xmpp-core-12.html#stanzas-attributes-id
		///		for information about the uses of the ID.
		/// </summary>
		public string ID
		{
			[DebuggerStepThrough]
			get { return _id; }
			[DebuggerStepThrough]
			set { _id = value; }
		}

		/// <summary>
		///		Page link
		/// </summary>
		public string Pagelink
		{
			get { return _pagelink; }
			set { _pagelink = value; }
		}
		
		/// <summary>
		///		The type of this message.  See http://www.xmpp.org/internet-drafts/draft-ietf-xmpp-im-11.html#messaging
		///		for valid types and their meanings.
		/// </summary>
		public string Type
		{
			[DebuggerStepThrough]
			get { return _type; }
			[DebuggerStepThrough]
			set
			{
				// An empty string is stored but leaves _hasType unchanged, so it cannot clear a
				// type flag set earlier.
				if (value == null)
					throw new ArgumentNullException();

				//check to see if the string is empty
				if (!value.Equals(String.Empty)) 
					_hasType = true;
				_type = value;
			}
		}
		
		
		/// <summary>
		///		Determines the packet type.
		/// </summary>
		public override Packet.TypeOfPacketEnum TypeOfPacket
		{
			get { return Packet.TypeOfPacketEnum.Message; }
		}

		
		/// <summary>
		///		Returns the required start state for an xml skeleton of the packet.
		/// </summary>
		public override XmlDocument XMLSkeleton
		{
			get { return XMLSkeletons.Message; }
		}

		
		private string _id;
		private string _type;
		private string _country;
		private string _pagelink;
		private List<string> _capabilitiesExtensions;
		private string _capabilitiesNode;
		private string _capabilitiesVersion;
		private string _displayHint;
		private bool _hasType;
		
	
	}
}
