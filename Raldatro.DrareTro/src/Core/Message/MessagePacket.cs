using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using Raldatro.Attributes;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

#pragma warning disable 1591

namespace Raldatro.DrareTro.Core.Message {
	#region MessagePacket Class
	/// <summary>
	/// Used for all XMPP message stanza transmissions.
	/// </summary>
	[XmppReference("draft-ietf-xmpp-core-12.html_stanzas-message",
		"Overview of the message packet")]
	[XmppReference("draft-ietf-xmpp-im-11.html_messaging",
		"Details of XMPP messaging")]
	[Traceable(TraceLevel.Info)]
	public class MessagePacket : AbstractMessagePacket,
		ITranslatablePacket {
		#region Private Members

		/// <summary>
		/// Keyed by lower-cased xml:lang; the empty string key holds the default-language text that
		/// Body reads and writes.
		/// </summary>
		private Dictionary<string, string> _bodiesByCulture;
		private ChatStateNotificationsEnum _composingEvent;
		/// <summary>
		/// Shared by all instances and bumped with Interlocked, so packets built on different
		/// threads still get distinct ids, starting at "1".
		/// </summary>
		private static int _packetIdIndex;
		private ChatReceiptEnum _receipt;
		private Dictionary<string, string> _richTextByCulture;
		private Dictionary<string, string> _subjectsByCulture;
		private string _thread;
		#endregion

        /// <summary>
        /// The CC flag fields are declared next to the opposite property; each property still reads
        /// and writes its own matching field.
        /// </summary>
        private bool isCCNotification = false;
        public bool IsCCMessage
        {
            get { return isCCMessage; }
            set { isCCMessage = value; }
        }

        private bool isCCMessage = false;
        public bool IsCCNotification
        {
            get { return isCCNotification; }
            set { isCCNotification = value; }
        }

        private List<AddressInfo> addressInfoList = new List<AddressInfo>();
        public List<AddressInfo> AddressInfoList
        {
            get { return addressInfoList; }
            set { addressInfoList = value; }
        }

        private JabberID recipientId = new JabberID();
        public JabberID RecipientId
        {
            get { return recipientId; }
            set { recipientId = value; }
        }

        private string accountCCList = string.Empty;
        public string AccountCCList
        {
            get { return accountCCList; }
            set { accountCCList = value; }
        }

        private string language = string.Empty;
        public string Language
        {
            get { return language; }
            set { language = value; }
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="MessagePacket"/> class.
		/// </summary>
		public MessagePacket() {
			// Body, Subject and RichTextBody index the dictionaries with the empty key and throw
			// KeyNotFoundException until that key is set, either here by a constructor or by
			// parsing.
			_thread = string.Empty;
			_subjectsByCulture = new Dictionary<string, string>();
			_bodiesByCulture = new Dictionary<string, string>();
			_richTextByCulture = new Dictionary<string, string>();
			// Only the parameterless chain assigns an id; the msgType constructor leaves ID to the
			// base class.
			ID = GetNextPacketId();
		}

		public MessagePacket(JabberID to) : this() {
			To = to;
		}

		/// <summary>
		/// Used by typed subclasses such as NormalMessagePacket. Unlike the parameterless
		/// constructor it does not call GetNextPacketId.
		/// </summary>
		public MessagePacket(string msgType) : base(msgType) {
			_thread = string.Empty;
			_subjectsByCulture = new Dictionary<string, string>();
			_bodiesByCulture = new Dictionary<string, string>();
			_richTextByCulture = new Dictionary<string, string>();
		}

		public MessagePacket(JabberID to, JabberID From) : this() {
			To = to;
			this.From = From;
		}
		public MessagePacket(JabberID to, string subject)
			: this(to) {
			Subject = subject;
		}

		public MessagePacket(JabberID to, JabberID From, string body)
			: this(to, From) {
			Body = body;
		}

		public MessagePacket(JabberID to, string subject, string body)
			: this(to, subject) {
			Body = body;
		}

		/// <summary>
		/// Chains through (to, From, body) and sets Subject last, so the subject and body both end
		/// up under the empty language key.
		/// </summary>
		public MessagePacket(JabberID to, JabberID From, string subject, string body)
			: this(to, From, body) {
			Subject = subject;
		}

		/// <summary>
		/// Creates a new instance of this type based off this instance.
		/// Used for polymorphism from an abstract or virtual class.
		/// The method is overridden in every every subclass in order to support inheritance.
		/// This is a limitation of C# that already exists in C++.
		/// </summary>
		/// <returns>
		/// Returns a new instance type of the called derived class.
		/// </returns>
		public override Packet CreateInstance() {
			return new MessagePacket();
		}

		/// <summary>
		/// Gets the next packet id.
		/// </summary>
		private static string GetNextPacketId() {
			return Interlocked.Increment(ref _packetIdIndex).ToString();
		}

		/// <summary>
		/// Gets all the properties of this instance.
		/// </summary>
		/// <param name="properties">The properties XMLNode.</param>
		public override void GetProperties(XmlNode properties) {
			base.GetProperties(properties);
			// get the message that contains the properties
			XmlElement messageElement = MessageElement(properties);

			// get attributes and child nodes
			XMLNodeUtilities.SetElementText(messageElement, "thread", _thread);

			// These extra attributes are written onto the message element so SetProperties can
			// read them back. isCCMessage is not written here; on read it comes only from the
			// addresses element.
			messageElement.SetAttribute("accountCCList", accountCCList.ToString());
			messageElement.SetAttribute("recipientId", RecipientId.ToString());
			messageElement.SetAttribute("isCCNotification", IsCCNotification.ToString());
            messageElement.SetAttribute("language", Language);
		
            // The addresses element is only written when there are entries. The single space
            // passed as text makes SetElementText create the element so it can be fetched by name
            // straight after.
            if (addressInfoList.Count > 0)
            {
                XMLNodeUtilities.SetElementText(messageElement, "addresses", " ");
                XmlElement addressElement = messageElement["addresses"];
                XMLNodeUtilities.SetAttribute(addressElement, "xmlns", "http://jabber.org/protocol/address");                
                foreach (AddressInfo info in addressInfoList)
                {
                    XmlElement addressItem = addressElement.OwnerDocument.CreateElement("address", "http://jabber.org/protocol/address");
                    // The enum name is lower-cased, so for example BCC is written as "bcc".
                    // SetProperties upper-cases it again to parse it back.
                    addressItem.SetAttribute("type", info.Type.ToString().ToLower());
                    addressItem.SetAttribute("jid", info.Jid.ToString());
                    addressElement.AppendChild(addressItem);
                }                
            }
            GetPropertiesForLangEnabledElement("body", messageElement, _bodiesByCulture);
			GetPropertiesForLangEnabledElement("subject", messageElement, _subjectsByCulture);
			GetPropertiesForLangEnabledElement("rtf", "http://raldatro.net/protocol/richtextmessage", messageElement, _richTextByCulture);
			// chat notifications

			switch (_composingEvent) {
				case ChatStateNotificationsEnum.Active:
					XMLNodeUtilities.GetCreateElement(messageElement, "active", "http://jabber.org/protocol/chatstates", true);
					break;
				case ChatStateNotificationsEnum.Composing:
					XMLNodeUtilities.GetCreateElement(messageElement, "composing", "http://jabber.org/protocol/chatstates", true);
					break;
				case ChatStateNotificationsEnum.Paused:
					XMLNodeUtilities.GetCreateElement(messageElement, "paused", "http://jabber.org/protocol/chatstates", true);
					break;
				case ChatStateNotificationsEnum.Inactive:
					XMLNodeUtilities.GetCreateElement(messageElement, "inactive", "http://jabber.org/protocol/chatstates", true);
					break;
				case ChatStateNotificationsEnum.Gone:
					XMLNodeUtilities.GetCreateElement(messageElement, "gone", "http://jabber.org/protocol/chatstates", true);
					break;
				default:
					XmlNode node = XMLNodeUtilities.GetElement(messageElement, "active", "http://jabber.org/protocol/chatstates");

					if (node != null) {
						messageElement.RemoveChild(node);
					}
					node = XMLNodeUtilities.GetElement(messageElement, "composing", "http://jabber.org/protocol/chatstates");

					if (node != null) {
						messageElement.RemoveChild(node);
					}
					node = XMLNodeUtilities.GetElement(messageElement, "gone", "http://jabber.org/protocol/chatstates");

					if (node != null) {
						messageElement.RemoveChild(node);
					}
					node = XMLNodeUtilities.GetElement(messageElement, "inactive", "http://jabber.org/protocol/chatstates");

					if (node != null) {
						messageElement.RemoveChild(node);
					}
					node = XMLNodeUtilities.GetElement(messageElement, "paused", "http://jabber.org/protocol/chatstates");

					if (node != null) {
						messageElement.RemoveChild(node);
					}
					break;
			}



			// message receipt requests
			switch (_receipt) {
				case ChatReceiptEnum.Request:
					XMLNodeUtilities.GetCreateElement(messageElement, "request", "http://www.xmpp.org/extensions/xep-0184.html#ns", true);
					break;
				case ChatReceiptEnum.Received:
					XMLNodeUtilities.GetCreateElement(messageElement, "received", "http://www.xmpp.org/extensions/xep-0184.html#ns", true);
					break;
				default:
					XmlNode node = XMLNodeUtilities.GetElement(messageElement, "request", "http://www.xmpp.org/extensions/xep-0184.html#ns");

					if (node != null) {
						messageElement.RemoveChild(node);
					}
					node = XMLNodeUtilities.GetElement(messageElement, "received", "http://www.xmpp.org/extensions/xep-0184.html#ns");

					if (node != null) {
						messageElement.RemoveChild(node);
					}
					break;
			}
		}

		/// <summary>
		/// Collects the dictionaries for language-enabled elements
		/// that need to be translated.
		/// </summary>
		public Dictionary<string, string>[] LanguageElementsToTranslate() {
			// Rich text is not included, so only subjects and bodies are offered for translation.
			return new Dictionary<string, string>[] { _subjectsByCulture, _bodiesByCulture };
		}

		/// <summary>
		/// Returns true if parameter matches type of packet
		/// </summary>
		public override bool MatchesXML(XmlDocument XML) {
			XmlElement element = XML.DocumentElement;

			if (!element.Name.Equals("message")) {
				return false;
			}
			// match types other than special ones (xmpp specifies this more correctly but 
			// then we run into problems matching responses)
			string type = element.GetAttribute("type");

			// Groupchat, error and headline messages are left for more specific packet types.
			// Every other type, including a missing one, matches here.
			return !(type.Equals("groupchat") || type.Equals("error")
				  || type.Equals("headline"));
		}

		/// <summary>
		/// Returns true if responseXML is a response appropriate to this packet
		/// </summary>
		public override bool ResponseMatchesXML(XmlDocument responseXML) {
			XmlElement element = responseXML.DocumentElement;

			if (!element.Name.Equals("message")) {
				return false;
			}
			if (element.GetAttribute("type").Equals("error")) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sets the properties of the instance to the properties found in the
		/// packet that the given properties node belongs to.
		/// </summary>
		/// <remarks>
		/// Standard XMPP Stanza attributes like to and from are handled
		/// by the base class.
		/// </remarks>
		public override void SetProperties(XmlNode properties) {
			// All per-message state is cleared first, so a reused instance keeps nothing from the
			// previous parse. The CC fields and the address list are not reset.
			base.SetProperties(properties);
			//reset values
			_subjectsByCulture.Clear();
			_bodiesByCulture.Clear();
			_richTextByCulture.Clear();
			_thread = string.Empty;
			_composingEvent = ChatStateNotificationsEnum.None;
			_receipt = ChatReceiptEnum.None;

			// get the message that contains the properties
			XmlElement messageElement = MessageElement(properties);
			bool threadElementPresent = false;

			recipientId = new JabberID(messageElement.GetAttribute("recipientId"));
			language = messageElement.GetAttribute("language");
			accountCCList = messageElement.GetAttribute("accountCCList");
			
			// A missing or empty attribute means false. Any other value goes to Convert.ToBoolean,
			// which throws on text other than "True" or "False".
			isCCNotification = (messageElement.GetAttribute("isCCNotification") != null && messageElement.GetAttribute("isCCNotification").Length > 0) ? 
                Convert.ToBoolean(messageElement.GetAttribute("isCCNotification")) : false;
			// A missing 'to' only marks the packet as non-compliant; parsing still continues.
			if (To.IsEmpty) {
				IsCompliant = false;
				ComplianceFailureMessage = "Messages must have a valid 'to' address.";
			}
			// get child nodes
			foreach (XmlElement node in messageElement.ChildNodes) {
				switch (node.Name) {
					case "rtf":
						if (node.NamespaceURI == "http://raldatro.net/protocol/richtextmessage") {
							string culture = node.GetAttribute(XMLLANG).ToLower(System.Globalization.CultureInfo.InvariantCulture);
							// The xmlns declaration counts as an attribute, which is why rtf
							// allows one more attribute than subject and body.
							int att = node.Attributes.Count;
							// do we have the correct number and type of attributes
							if (att == 1 || (att == 2 && (!culture.Equals(string.Empty)))) {
								if (_richTextByCulture.ContainsKey(culture)) {
									IsCompliant = false;
									ComplianceFailureMessage = "Multiple 'rtf body' elements are only valid with distinct 'xml:lang' values.";
									// On a duplicate language the first value is kept and the
									// later element is dropped.
									break;
								}
								string message = XMLNodeUtilities.GetNodeText(node);
								_richTextByCulture[culture] = message;
								break;
							}
							// A value with disallowed attributes is still stored, under the
							// default key, and it overwrites any earlier default value.
							_richTextByCulture[string.Empty] = XMLNodeUtilities.GetNodeText(node);
							IsCompliant = false;
							ComplianceFailureMessage = "Only the 'xml:lang' and 'xmlns' attributes are allowed on the 'rtf' element";
						}
						break;
					case "subject":
						string sculture = node.GetAttribute(XMLLANG).ToLower(System.Globalization.CultureInfo.InvariantCulture);
						int satt = node.Attributes.Count;
						// do we have the correct number and type of attributes
						if (satt == 0 || (satt == 1 && (!sculture.Equals(string.Empty)))) {
							if (_subjectsByCulture.ContainsKey(sculture)) {
								IsCompliant = false;
								ComplianceFailureMessage = "Multiple 'subject' elements are only valid with distinct 'xml:lang' values.";
								break;
							}
							_subjectsByCulture[sculture] = XMLNodeUtilities.GetNodeText(node);
							break;
						}
						_subjectsByCulture[string.Empty] = XMLNodeUtilities.GetNodeText(node);
						IsCompliant = false;
						ComplianceFailureMessage = "Only the 'xml:lang' attribute is allowed on the 'subject' element";
						break;
					case "body":
						string bculture = node.GetAttribute(XMLLANG).ToLower(System.Globalization.CultureInfo.InvariantCulture);
						int batt = node.Attributes.Count;
						// do we have the correct number and type of attributes
						if (batt == 0 || (batt == 1 && (!bculture.Equals(string.Empty)))) {
							if (_bodiesByCulture.ContainsKey(bculture)) {
								IsCompliant = false;
								ComplianceFailureMessage = "Multiple 'body' elements are only valid with distinct 'xml:lang' values.";
								break;
							}
							_bodiesByCulture[bculture] = XMLNodeUtilities.GetNodeText(node);
							break;
						}
						_bodiesByCulture[string.Empty] = XMLNodeUtilities.GetNodeText(node);
						IsCompliant = false;
						ComplianceFailureMessage = "Only the 'xml:lang' attribute is allowed on the 'body' element";
						break;
					case "thread":
						// A repeated thread is flagged, but its text still replaces the earlier
						// one.
						if (threadElementPresent) {
							IsCompliant = false;
							ComplianceFailureMessage = "Only a single 'thread' element is allowed";
						} else {
							threadElementPresent = true;
						}
						if (node.Attributes.Count > 0) {
							IsCompliant = false;
							ComplianceFailureMessage = "The 'thread' element may not have any attributes";
						}
						_thread = XMLNodeUtilities.GetNodeText(node);
						break;

					// chat notifications
					case "active":
						if (node.NamespaceURI.Equals("http://jabber.org/protocol/chatstates")) {
							_composingEvent = ChatStateNotificationsEnum.Active;
						}
						break;
					case "composing":
						if (node.NamespaceURI.Equals("http://jabber.org/protocol/chatstates")) {
							_composingEvent = ChatStateNotificationsEnum.Composing;
						}
						break;
					case "paused":
						if (node.NamespaceURI.Equals("http://jabber.org/protocol/chatstates")) {
							_composingEvent = ChatStateNotificationsEnum.Paused;
						}
						break;
					case "inactive":
						if (node.NamespaceURI.Equals("http://jabber.org/protocol/chatstates")) {
							_composingEvent = ChatStateNotificationsEnum.Inactive;
						}
						break;
					case "gone":
						if (node.NamespaceURI.Equals("http://jabber.org/protocol/chatstates")) {
							_composingEvent = ChatStateNotificationsEnum.Gone;
						}
						break;
					case "request":
						if (node.NamespaceURI.Equals("http://www.xmpp.org/extensions/xep-0184.html#ns")) {
							_receipt = ChatReceiptEnum.Request;
						}
						break;
					case "received":
						if (node.NamespaceURI.Equals("http://www.xmpp.org/extensions/xep-0184.html#ns")) {
							_receipt = ChatReceiptEnum.Received;
						}
						break;
                    case "addresses":
                        try
                        {
                            // Only the first attribute of the first address child is read. Any
                            // failure, such as having no children or no attributes, is swallowed
                            // by the catch below.
                            string cctype = node.ChildNodes[0].Attributes[0].Value;
                            if (Enum.IsDefined(typeof(AddressType), cctype.ToUpper()))
                            {
                                AddressType type = (AddressType)Enum.Parse(typeof(AddressType), cctype.ToUpper(), true);

                                // bool properties cannot be filled in from XML, so set it here
                                isCCMessage = type == AddressType.BCC ? false : true;
                            }
                        }
                        catch (Exception)
                        {
                            // Could not parse the addresses element - 
                            // Most likely wasn't formatted properly.
                        }
                        break;
                }
			}
		}

		#region Properties

		/// <summary>
		/// Gets the bodies.
		/// </summary>
		/// <value>The bodies.</value>
		public Dictionary<string, string> BodiesByCulture {
			get { return _bodiesByCulture; }
		}
	
		/// <summary>
		/// gets or sets the body for the default language
		/// </summary>
		public string Body {
			[System.Diagnostics.DebuggerStepThrough]
			get { return _bodiesByCulture[string.Empty]; }
			[System.Diagnostics.DebuggerStepThrough]
			set { _bodiesByCulture[string.Empty] = value; }
		}

		/// <summary>
		/// the receipt status of this message
		/// </summary>
		public ChatReceiptEnum ChatReceipt {
			get { return _receipt; }
			set { _receipt = value; }
		}

		/// <summary>
		/// the current status of the author of this message
		/// </summary>
		public ChatStateNotificationsEnum ChatStateNotification {
			get { return _composingEvent; }
			set { _composingEvent = value; }
		}

		/// <summary>
		/// gets or sets the rich text for the default language
		/// </summary>
		public string RichTextBody {
			[System.Diagnostics.DebuggerStepThrough]
			get { return _richTextByCulture[string.Empty]; }
			[System.Diagnostics.DebuggerStepThrough]
			set { _richTextByCulture[string.Empty] = value; }
		}

		/// <summary>
		/// gets the dictionary of rich text messages hashed on language
		/// </summary>
		public Dictionary<string, string> RichTextByCulture {
			get { return _richTextByCulture; }
		}

		/// <summary>
		/// gets or sets the subject in the default language
		/// </summary>
		public string Subject {
			[System.Diagnostics.DebuggerStepThrough]
			get { return _subjectsByCulture[string.Empty]; }
			[System.Diagnostics.DebuggerStepThrough]
			set { _subjectsByCulture[string.Empty] = value; }
		}

		/// <summary>
		/// gets the subjects
		/// </summary>
		public Dictionary<string, string> SubjectsByCulture {
			get { return _subjectsByCulture; }
		}

		/// <summary>
		/// gets or sets the thread of this conversation
		/// </summary>
		public string Thread {
			[System.Diagnostics.DebuggerStepThrough]
			get { return _thread; }
			[System.Diagnostics.DebuggerStepThrough]
			set { _thread = value; }
		}


		/// <summary>
		/// Returns an XmlDocument that represents a skeleton of this message stanza
		/// </summary>
		public override XmlDocument XMLSkeleton {
			get { return (XMLSkeletons.Message); }
		}

		#endregion
	} 
	#endregion

	#region NormalMessagePacket Class
	/// <summary>
	/// A normal message stanza.
	/// </summary>
	public class NormalMessagePacket : MessagePacket {
		#region MsgType enum

		/// <summary>
		/// An absent type attribute is treated as normal as well, as MatchesXML shows.
		/// </summary>
		private const string MESSAGE_TYPE = "normal";

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="NormalMessagePacket"/> class.
		/// </summary>
		public NormalMessagePacket() : base(MESSAGE_TYPE) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NormalMessagePacket"/> class.
		/// </summary>
		/// <param name="toJID">To JID.</param>
		public NormalMessagePacket(JabberID toJID)
			: this() {
			To = toJID;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NormalMessagePacket"/> class.
		/// </summary>
		/// <param name="toJID">To JID.</param>
		/// <param name="fromJID">From JID.</param>
		public NormalMessagePacket(JabberID toJID, JabberID fromJID)
			: this(toJID) {
			From = fromJID;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NormalMessagePacket"/> class.
		/// </summary>
		/// <param name="toJID">To JID.</param>
		/// <param name="msgBody">The MSG body.</param>
		public NormalMessagePacket(JabberID toJID, string msgBody)
			: this(toJID) {
			Body = msgBody;
		}
		#endregion

		/// <summary>
		/// Creates a new instance of this type based off this instance.
		/// Used for polymorphism from an abstract or virtual class. 
		/// The method is overridden in every every subclass in order to support inheritance.
		/// This is a limitation of C# that already exists in C++.
		/// </summary>
		/// <returns>
		/// Returns a new instance type of the called derived class.
		/// </returns>
		public override Packet CreateInstance() {
			return new NormalMessagePacket();
		}

		/// <summary>
		/// Returns true if parameter matches type of packet
		/// </summary>
		/// <param name="XML">The XML.</param>
		public override bool MatchesXML(XmlDocument XML) {
			XmlElement element = XML.DocumentElement;

			if (element.Name.Equals("message")) {
				switch (element.GetAttribute("type")) {
					case MESSAGE_TYPE:
					// A message with no type attribute also matches as normal.
					case "":
						return true;
				}
			}
			return false;
		}
	} 
	#endregion
}
#pragma warning restore 1591
