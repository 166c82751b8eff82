using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using Raldatro.DrareTro.Core.SASL;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Core.Dialback;
using Raldatro.DrareTro.Core.TLS;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Core.Compression;
using Raldatro.Attributes;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Base class for XMPP packet.
	/// </summary>
	[Serializable, XmppReferenceAttribute("draft-ietf-xmpp-core-12.html_xmlstreams",
			"Packets are XML Stanzas")]
	public abstract class Packet :
		ICloneable, IPersistable, IXmlSerializable, ISerializable
	{
		#region SerializeableFields

		private const string _cultureSerialization = "culture";
		private const string _extensionsSerialization = "extensions";
		private const string _payloadSerialization = "payload";
		private const string _socketIDSerialization = "socketID";

		#endregion

		/// <summary>
		/// Packet types
		/// </summary>
		public enum TypeOfPacketEnum
		{
			/// <summary>
			/// Represents the dialback packet Type.
			/// </summary>
			DialBack,
			/// <summary>
			/// Represents the iq packet Type.
			/// </summary>
			IQ,
			/// <summary>
			/// Represents the message packet Type.
			/// </summary>
			Message,
			/// <summary>
			/// Represents the presence packet Type.
			/// </summary>
			Presence,
			/// <summary>
			/// Represents the SASL packet Type.
			/// </summary>
			SASL,
			/// <summary>
			/// Represents the stream packet Type.
			/// </summary>
			Stream,
			/// <summary>
			/// Represents the TLS packet Type.
			/// </summary>
			TLS,
			/// <summary>
			/// Represents the Compression stuff
			/// </summary>
			Compression
		}

		/// <summary>
		/// The name of the xml:lang attribute
		/// </summary>
		protected const string XMLLANG = "xml:lang";
		/// <summary>
		/// The namespace of the xml:lang attribute
		/// </summary>
		protected const string XMLLANGNS = "http://www.w3.org/XML/1998/namespace";
		public const string IQ_PACKET_NODE_NAME = "iq";
		public const string IQ_PACKET_QUERY_NODE_NAME = "query";
		public const string IQ_PACKET_TYPE_ATTRIBUTE = "type";
		public const string IQ_PACKET_TYPE_GET = "get";
		public const string MESSAGE_PACKET_NODE_NAME = "message";
		public const string MESSAGE_TYPE_ATTRIBUTE = "type";
		public const string NODE_ATTRIBUTE_NAME = "node";
		public const string AUTHENTICATION_NAMESPACE = "jabber:iq:auth";
		public const string DISCO_INFO_NS = "http://jabber.org/protocol/disco#info";
		public const string DISCO_ITEMS_NAMESPACE = "http://jabber.org/protocol/disco#items";
		public const string JABBER_IQ_REGISTER_NS = "jabber:iq:register";
		public const string JABBER_IQ_ROSTER_NS = "jabber:iq:roster";
		public const string JABBER_PUBSUB_NS = "http://jabber.org/protocol/pubsub";
		public const string SASL_NAMESPACE_URN = "urn:ietf:params:xml:ns:xmpp-sasl";

		private string _complianceFailureMessage;

		private CultureInfo _culture;

		private PacketExtensions _extensions;

		private JabberID _from;
		private bool _hasFromAttribute;
		private bool _hasToAttribute;
		private bool _hasXMLLang;
		private bool _hideCultureInfo;
		private bool _isCompliant;
		private Type _myType;
		private XmlDocument _payload;
		private ManualResetEvent _responseEvent;
		private object _responseLock;
		private Packet _responsePacket;
		private string _sendId;
		private long _socketID;
		private object _state;
		private JabberID _to;
		private Type _typeOfMe;
		#region Constructors
		/// <summary>
		/// Create an instance of a packet
		/// </summary>
		public Packet() {
			_extensions = new PacketExtensions();
			_socketID = -1;
			_to = new JabberID();
			_from = new JabberID();
			_isCompliant = true;
			_complianceFailureMessage = String.Empty;
			_culture = _defaultCulture;
			_responseLock = new Object();
			_myType = GetType();
		}
		/// <summary>
		/// Load the packet from an XML actor
		/// </summary>
		/// <param name="XMLData"></param>
		public Packet(string XMLData) {
			_extensions = new PacketExtensions();
			_socketID = -1;
			_to = new JabberID();
			_from = new JabberID();
			_isCompliant = true;
			_complianceFailureMessage = String.Empty;
			_culture = _defaultCulture;
			_responseLock = new Object();
			_myType = GetType();
			LoadXML(XMLData);
		}

		/// <summary>
		/// Used by the serialization constructor of the derived classes
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected Packet(SerializationInfo info, StreamingContext context) {

			_extensions = new PacketExtensions();
			_socketID = -1;
			_to = new JabberID();
			_from = new JabberID();
			_isCompliant = true;
			_complianceFailureMessage = String.Empty;
			_culture = _defaultCulture;
			_responseLock = new Object();
			_myType = GetType();
			this._socketID = info.GetInt64(_socketIDSerialization);
			this._culture = info.GetValue(_cultureSerialization, typeof (CultureInfo)) as CultureInfo;
			string payload = info.GetString(_payloadSerialization);

			// The skeleton is the fallback when the serialized payload is empty; a non-empty
			// payload replaces it by being loaded into the same document.
			XmlDocument doc = this.XMLSkeleton;

			if (!String.IsNullOrEmpty(payload)) {
				doc.LoadXml(payload);
			}

			// Only the assembly-qualified type names of the extensions are stored, so each
			// extension is rebuilt through its parameterless constructor and keeps none of its
			// former state beyond what it reads back from the XML.
			string[] ext = info.GetValue(_extensionsSerialization, typeof (String[])) as String[];

			// A null extensions array here throws, so GetObjectData must always write the entry,
			// even as an empty array.
			foreach (string s in ext) {
				PacketExtension pe = Activator.CreateInstance(Type.GetType(s)) as PacketExtension;

				// PacketExtensions.Contains decides what counts as a duplicate; an equal extension
				// already present is replaced rather than added twice.
				if (this._extensions.Contains(pe)) {
					this._extensions.Remove(pe);
				}

				this._extensions.Add(pe);
			}

			// The XML is loaded last so that the restored extensions take part in the Pre/Post
			// SetProperties pass.
			LoadXML(doc);
		}

		/// <summary>
		/// Internal use only
		/// </summary>
		/// <param name="XMLData"></param>
		/// <param name="boundSocketID"></param>
		public Packet(string XMLData, long boundSocketID) {
			_extensions = new PacketExtensions();
			_socketID = -1;
			_to = new JabberID();
			_from = new JabberID();
			_isCompliant = true;
			_complianceFailureMessage = String.Empty;
			_culture = _defaultCulture;
			_responseLock = new Object();
			_myType = GetType();
			_socketID = boundSocketID;
			LoadXML(XMLData);
		}
		#endregion

		#region Members of ICloneable

		/// <summary>
		/// Creates a deep copy of the packet, generating a new packet.
		/// </summary>
		/// <returns>The cloned packet as an object.</returns>
		public object Clone()
		{
			_totalClonedPackets.Increment();
			Packet cloned = CreateInstance();
			// The DOM is captured before the clone gets its extensions, and GetXMLAsDomDocument
			// runs this packet's Get pass first, so the copy reflects the current properties
			// rather than a stale payload.
			XmlDocument clonedActor = (XmlDocument) GetXMLAsDomDocument().CloneNode(true);

			cloned.SocketID = _socketID;

			// A culture equal to the default is left alone, since the new instance already starts
			// with the default culture.
			if (!_culture.Equals(_defaultCulture))
			{
				//Clone the culture, we don't want to end up with unexpected language tags
				cloned.Culture = (CultureInfo) _culture.Clone();
			}

			// Extensions are deep-cloned one by one so the two packets never share extension
			// objects.
			foreach (PacketExtension pe in _extensions)
			{
				if (cloned.Extensions.Contains(pe))
					cloned.Extensions.Remove(pe);
				cloned.Extensions.Add((PacketExtension) pe.Clone());
			}
			// Loading comes after the extensions are attached so they can read their state from
			// the cloned DOM.
			cloned.LoadXML(clonedActor);
			return cloned;
		}

		#endregion

		#region Packet specific members

		/// <summary>
		/// Adds an extension to the packet.
		/// </summary>
		/// <param name="extension">The packet extension to add.</param>
		public void AddExtension(PacketExtension extension) {
			_extensions.Add(extension);
		}

		/// <summary>
		/// This method facilitates the cloning of a packet.
		/// </summary>
		/// <returns>A packet</returns>
		public Packet CloneAsPacket() {
			return (Packet) Clone();
		}

		/// <summary>
		/// This method facilitates the cloning of a packet.
		/// </summary>
		/// <returns>A packet</returns>
		public virtual Packet CreateInstance() {
			//This is important as the activator will allow us to instantiate based on the most derived class
			return (Packet) Activator.CreateInstance(_myType);
		}

		/// <summary>
		/// Creates an xml:lang document attribute inside of the provided document.
		/// </summary>
		/// <param name="ownerDoc">The document that will hold the attribute.</param>
		/// <param name="value">The value of the xml:lang code.</param>
		/// <returns></returns>
		protected XmlAttribute CreateLangAttribute(XmlDocument ownerDoc, string value) {
			XmlAttribute attribute = ownerDoc.CreateAttribute(XMLLANG, XMLLANGNS);

			attribute.Value = value;
			return attribute;
		}

		/// <summary>
		/// Creates an error response packet based upon an exception.
		/// </summary>
		/// <param name="ex">The exception describing the error.</param>
		/// <returns>The error response packet.</returns>
		public abstract Packet CreateErrorResponsePacket(XMPPException ex);

		/// <summary>
		/// this routine is in the case of the core packet objects, since there are no serializers to serialize the
		/// packet out.  The received XML will be properly recognized as a certain type of packet
		/// and instatiated before the isolation layers.
		/// </summary>
		/// <param name="responseXML"></param>
		/// <param name="isolate"></param>
		/// <returns></returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		public virtual Packet CreateResponsePacket(XmlDocument responseXML, ref bool isolate) {
			return null;
		}

		/// <summary>
		/// Retrieves the first matching extension in the extension list. 
		/// </summary>
		/// <param name="t">The type of packet extension to retrieve.</param>
		/// <returns>The matched packet extension</returns>
		public PacketExtension GetExtension(Type t) {
			foreach (PacketExtension pe in _extensions) {
				if (pe.GetType() == t) {
					return pe;
				}
			}
			return null;
		}

		/// <summary>
		/// Retrieves all matching packet extensions from the extension list in the packet.
		/// </summary>
		/// <param name="t">The type of packet extension to retrieve.</param>
		/// <returns>A list of zero or more matched extensions.</returns>
		public ArrayList GetExtensions(Type t) {
			ArrayList al = new ArrayList();

			foreach (PacketExtension pe in _extensions) {
				if (pe.GetType() == t) {
					al.Add(pe);
				}
			}

			return al;
		}

		/// <summary>
		/// Serializes the common data between all packets to a serialization info instance.  This routine should only be called by the
		/// GetSerializationInfo routine in the derived classes.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue(_socketIDSerialization, this.SocketID);
			info.AddValue(_cultureSerialization, this.Culture);
			// GetXML runs the full Get pass, so the payload stored is the current state and not
			// only the originally loaded XML.
			info.AddValue(_payloadSerialization, this.GetXML());
			String[] ext = new String[this.Extensions.Count];

			for (int i = 0; i < this.Extensions.Count; i++) {
				ext[i] = this.Extensions[i].GetType().AssemblyQualifiedName;
			}

			info.AddValue(_extensionsSerialization, ext);
		}

		/// <summary>
		/// Gets the xml node that was used to load the packet
		/// </summary>
		/// <returns></returns>
		/// <remarks>this method shouldn't be public as the only way to interface with the payload
		/// for that packet is to use the methods provided by the packet object.  Since this method returns
		/// the document element, allowing the developer to manipulate the xml of the packet externally, it
		/// could break the packet object's usability.</remarks>
		protected XmlElement GetOriginalPayload() {
			// Building the DOM on demand keeps _payload non-null before DocumentElement is read.
			if (_payload == null) {
				GetXMLAsDomDocument();
			}
			return _payload.DocumentElement;
		}

		/// <summary>
		/// Each packet can have extensions.  This method walks each packet and calls the appropriate PostGetProperties method.  Once
		/// this method is called, it is not possible to reverse the properties (SetProperties) packet extensions.
		/// </summary>
		/// <param name="Properties">An XML Node containing the DOM.</param>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Xml.XmlElement.GetAttributeNode(System.String,System.String)")]
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		protected void GetPostExtensions(XmlNode Properties) {
			// The count is taken once, so an extension added during this loop is not called in
			// this pass.
			int c = _extensions.Count;

			for (int i = 0; i < c; i++) {
				_extensions[i].PostGetProperties(Properties);
			}
		}

		/// <summary>
		/// Each packet can have extensions.  This method walks each packet and calls the appropriate PreGetProperties method.
		/// </summary>
		/// <param name="Properties">An XML Node containing the DOM.</param>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Xml.XmlElement.GetAttributeNode(System.String,System.String)")]
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		protected void GetPreExtensions(XmlNode Properties) {
			int c = _extensions.Count;

			for (int i = 0; i < c; i++) {
				_extensions[i].PreGetProperties(Properties);
			}
		}

		/// <summary>
		/// Transfer properties of the packet itself into the DOM
		/// </summary>
		/// <param name="properties">The XML node w/DOM properties of the current packet</param>
		[SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
		public virtual void GetProperties(XmlNode properties) {
			XmlElement root = null;

			if (properties.NodeType == XmlNodeType.Document)
			{
				root = ((XmlDocument) properties).DocumentElement;
			} else if (properties.NodeType == XmlNodeType.Element)
			{
				root = (XmlElement) properties;
			}
			else
			{
				return;
			}

			// The to and from attributes are always written, using whatever string an empty
			// JabberID produces.
			XMLNodeUtilities.SetAttribute(root, "to", _to.ToString());
			XMLNodeUtilities.SetAttribute(root, "from", _from.ToString());

			// IQ packets set HideCultureInfo, so their root carries no xml:lang; every other
			// packet always gets one, lower-cased, for example "en-us".
			if (_hideCultureInfo) {
				if (root.HasAttribute(XMLLANG)) {
					//もし言語情報を隠したければ、その属性を削除しておこう
					root.RemoveAttribute(XMLLANG);
				}
			} else {
				root.SetAttributeNode(
					CreateLangAttribute(root.OwnerDocument, this._culture.Name.ToLower(CultureInfo.InvariantCulture)));
			}
		}

		/// <summary>
		/// Gets the XML Property for a language centric elements (eg Body element of a Message, or Status element of presence)
		/// </summary>
		/// <param name="elementName">The element name to get the language properties for</param>
		/// <param name="parentElement">The parentElement to the elements that we are setting</param>
		/// <param name="localHashtable">The multi-lingual hash of the element text where the KEY is the culture (as a string) and the VALUE is the element's text.</param>
		/// <remarks>Generally localHashtable will be a referenced field value of a data member of a packet class (eg Message Packet).  So, the implementation is to clear the
		/// local hashtable, call SetPropertiesForLangEnabledElement, and then the local hashtable will have the info populated wtih the attribute/value pairs of element name text node.</remarks>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Xml.XmlElement.GetAttribute(System.String)")]
		protected void GetPropertiesForLangEnabledElement(string elementName, XmlElement parentElement, Dictionary<String, String> localHashtable)
		{
			GetPropertiesForLangEnabledElement(elementName, null, parentElement, localHashtable);
		}

		/// <summary>
		/// Gets the XML Property for a language centric elements (eg Body element of a Message, or Status element of presence)
		/// </summary>
		/// <param name="elementName">The element name to get the language properties for</param>
		/// <param name="parentElement">The parentElement to the elements that we are setting</param>
		/// <param name="localHashtable">The multi-lingual hash of the element text where the KEY is the culture (as a string) and the VALUE is the element's text.</param>
		/// <param name="elementNamespace"> </param>
		/// <remarks>Generally localHashtable will be a referenced field value of a data member of a packet class (eg Message Packet).  So, the implementation is to clear the
		/// local hashtable, call SetPropertiesForLangEnabledElement, and then the local hashtable will have the info populated wtih the attribute/value pairs of element name text node.</remarks>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Xml.XmlElement.GetAttribute(System.String)")]
		[SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
		protected void GetPropertiesForLangEnabledElement(string elementName, string elementNamespace, XmlElement parentElement, Dictionary<String, String> localHashtable)
		{
			// Maps a lower-cased language key to the existing element that will be reused; the
			// empty key stands for the element in the packet's own culture.
			Dictionary<string, XmlElement> elementDict = new Dictionary<string, XmlElement>();
			List<XmlElement> elementsToRemove = new List<XmlElement>();

			// The cast in this foreach throws if the parent holds any non-element child such as
			// text or a comment.
			foreach (XmlElement elem in parentElement.ChildNodes)
			{
				bool shouldAdd = true;

				if (elementNamespace != null)
				{
					shouldAdd = (elem.NamespaceURI == elementNamespace);
				}

				if (elem.Name.Equals(elementName))
				{
					if (shouldAdd)
					{
						// An element without xml:lang yields the empty key, so it pairs with a
						// dictionary entry stored under the empty string.
						string indexKey = elem.GetAttribute(XMLLANG).ToLower(CultureInfo.InvariantCulture);

						if (localHashtable.ContainsKey(indexKey))
						{
							string hashedValue = localHashtable[indexKey] ?? String.Empty;

							// A language whose text is now empty has its element removed instead
							// of being written out blank.
							if (hashedValue.Equals(string.Empty))
							{
								elementsToRemove.Add(elem);
							}
							else
							{
								elementDict[indexKey] = elem;
							}
						}
						else if (indexKey.ToLower(CultureInfo.InvariantCulture).Equals(Culture.Name.ToLower(CultureInfo.InvariantCulture)))
						{
							elementDict[string.Empty] = elem;
						}
						else
						{
							elementsToRemove.Add(elem);
						}
					}
				}
			}

			// Removal happens after the walk because removing children while enumerating
			// ChildNodes would disturb the enumeration.
			if (elementsToRemove.Count > 0)
			{
				foreach (XmlNode node in elementsToRemove)
				{

					parentElement.RemoveChild(node);
				}
			}

			foreach (KeyValuePair<string, string> pair in localHashtable)
			{
				string key = pair.Key ?? String.Empty;
				string value = pair.Value ?? String.Empty;

				// Empty values write nothing, so clearing an entry's text and dropping it from the
				// dictionary have the same effect on output.
				if (!value.Equals(string.Empty))
				{
					XmlElement elem = null;
					string indexKey = key.ToLower(CultureInfo.InvariantCulture);


					if (elementDict.ContainsKey(indexKey))
					{
						elem = elementDict[indexKey];
					}
					else
					{
						if (elementNamespace == null)
						{
							elem = parentElement.OwnerDocument.CreateElement(elementName);
						}
						else
						{
							elem = parentElement.OwnerDocument.CreateElement(elementName, elementNamespace);
						}
						elem.SetAttributeNode(CreateLangAttribute(parentElement.OwnerDocument, key));
						parentElement.AppendChild(elem);
					}

					// The empty key means the packet culture, so its element is labelled with that
					// culture code rather than an empty xml:lang.
					if (key.Equals(string.Empty))
					{
						elem.SetAttributeNode(CreateLangAttribute(parentElement.OwnerDocument, Culture.Name.ToLower(CultureInfo.InvariantCulture)));
					}
					elem.InnerText = value;
				}
			}

			// Final clean-up: with several same-named elements any one lacking xml:lang is
			// removed, and a single element in the packet culture drops its redundant xml:lang.
			List<XmlElement> nonLangElements = new List<XmlElement>();

			foreach (XmlElement elem in parentElement.ChildNodes)
			{
				if (elem.Name.Equals(elementName))
				{
					nonLangElements.Add(elem);
				}
			}

			// For example a body tagged "fr" plus an untagged body leaves only the "fr" one.
			if (nonLangElements.Count > 1)
			{
				List<XmlElement> remove = new List<XmlElement>();

				foreach (XmlElement elem in nonLangElements)
				{
					if (elem.GetAttribute(XMLLANG).Equals(string.Empty))
					{
						remove.Add(elem);
					}

				}

				foreach (XmlElement elem in remove)
				{
					parentElement.RemoveChild(elem);
				}
			}
			else if (nonLangElements.Count == 1)
			{
				XmlElement elem = nonLangElements[0];

				// A lone element whose language equals the packet culture inherits it from the
				// root, so the attribute is redundant; "EN-US" and "en-us" count as equal.
				if (elem.GetAttribute(XMLLANG).ToLower(CultureInfo.InvariantCulture).Equals(this.Culture.Name.ToLower(CultureInfo.InvariantCulture)))
				{
					elem.RemoveAttribute(XMLLANG);
				}
			}
		}

		/// <summary>
		/// Returns a schema for the packet.
		/// </summary>
		/// <returns></returns>
		public XmlSchema GetSchema() {
			return null;
		}

		/// <summary>
		/// Gets the .NET Type for this instance
		/// </summary>
		/// <returns>The .NET type</returns>
		public Type GetType() {
			//the performance counters showed that using this slows it down, so we catch it up here
			if (_typeOfMe == null)
			{
				_typeOfMe = base.GetType();
			}
			return _typeOfMe;
		}

		/// <summary>
		/// Utility method that returns the xml contents of the packet as a string.
		/// </summary>
		/// <returns>An xml string</returns>
		public string GetXML() {
			return GetXMLAsDomDocument().OuterXml;
		}

		/// <summary>
		/// Returns a DOM document containing the current state of all elements managed by the packet
		/// </summary>
		/// <returns>An XmlDocument of the DOM XML </returns>
		[SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
		public XmlDocument GetXMLAsDomDocument() {
			if (_payload == null)
			{
				// The first call starts from a fresh skeleton; later calls reuse and change the
				// same document, so earlier edits persist.
				_payload = XMLSkeleton;
			}

			XmlNode Properties = _payload;

			// Order matters: extensions see the DOM before and after the packet writes its own
			// properties.
			GetPreExtensions(Properties);
			GetProperties(Properties);
			GetPostExtensions(Properties);
			return _payload;
		}

		/// <summary>
		/// Utility method that returns the xml contents of the packet as an array of bytes.
		/// </summary>
		/// <returns>A byte array</returns>
		public byte[] GetXmlAsUTF8() {
			// Unlike GetXMLAsDomDocument this builds on a new skeleton, so content present only in
			// the loaded payload and not rewritten by the Get pass is left out of the bytes.
			XmlNode skeleton = XMLSkeleton;
			this.GetPreExtensions(skeleton);
			this.GetProperties(skeleton);
			this.GetPostExtensions(skeleton);
			return Encoding.UTF8.GetBytes(skeleton.OuterXml);
		}

		/// <summary>
		/// Gets a flag indicating whether or not the packet has the 'from' attribute set.
		/// </summary>
		/// <returns>true or false</returns>
		public bool HasFromAttribute() {
			return _hasFromAttribute;
		}

		/// <summary>
		/// Gets a flag indicating whether or not the packet has the 'to' attribute set.
		/// </summary>
		/// <returns>true or false</returns>
		public bool HasToAttribute() {
			return _hasToAttribute;
		}

		/// <summary>
		/// Gets a flag indicating whether or not the packet has an xml:lang attribute.
		/// </summary>
		/// <returns>true or false</returns>
		public bool HasXMLLangAttribute() {
			return _hasXMLLang;
		}

		/// <summary>
		/// At this level, this method will always return true.  In higher packet types (IQ Message Presence), this method
		/// will judge whether or not the reponse is complete and ready to be returned to the requester.
		/// </summary>
		/// <returns>Whether or not the packet is complete and can be handed to responseEvent.waitOne</returns>
		public virtual bool IsComplete() {
			return true;
		}

		/// <summary>
		/// Loads the XML into the packet.  The packet should strip the headers and end tags.
		/// </summary>
		/// <param name="XML">The XML text.</param>
		public void LoadXML(string XML) {
			XmlDocument packetXml = new XmlDocument();
			StringReader stringReader = new StringReader(XML);
			XmlTextReader xtr = new XmlTextReader(stringReader);
			// A null resolver stops the reader from fetching external DTDs or entities named in
			// the incoming XML.
			xtr.XmlResolver = null;

			packetXml.Load(xtr);
			xtr.Close();
			stringReader.Close();
			LoadXML(packetXml);
		}

		/// <summary>
		/// Loads the document object into the packet
		/// </summary>
		/// <param name="XML">The XmlDocument.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public void LoadXML(XmlDocument XML) {
			// The given document is kept by reference as the payload, not copied; later changes by
			// the caller show up in this packet.
			_payload = XML;

			XmlNode packetNode = XML;

			// Extensions read before and after the packet's own properties, mirroring the Get
			// order.
			SetPreExtensions(packetNode);
			SetProperties(packetNode);
			SetPostExtensions(packetNode);
		}

		/// <summary>
		/// This method is run for every response packet.  It determines whether or not the recently received
		/// packet matches the criteria for this packet type.
		/// </summary>
		/// <param name="XML">The XML of the recently received packet.</param>
		/// <returns>whether or not the packet has matched.</returns>
		public virtual bool MatchesXML(XmlDocument XML) {
			return false;
		}


		/// <summary>
		/// This method is called when DrareTro receives a response matching the match response criteria.  It is up to the packet to do what it wants with the response packet.
		/// </summary>
		/// <param name="responsePacket"></param>
		public virtual void OnResponsePacket(Packet responsePacket) {

		}

		/// <summary>
		/// Interface method for XML Serialization.  Reads the packet's root element from the reader
		/// and loads it into the packet.
		/// </summary>
		/// <param name="reader"></param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		public void ReadXml(XmlReader reader) {
		    XmlDocument doc = GetXMLAsDomDocument();
		    // Advances to the first element named like this packet's root, so anything in front of
		    // it in the reader is skipped.
		    reader.ReadToFollowing(doc.DocumentElement.Name);

			XmlDocument packetDoc = new XmlDocument();

			packetDoc.Load(reader);
			LoadXML(packetDoc);
		}

		/// <summary>
		/// This method is run for every response packet that has been queued with response matching enabled. 
		/// It determines whether or not the recently received packet matches the criteria for this packet type.
		/// </summary>
		/// <param name="responseXML">The XML of the recently received packet.</param>
		/// <returns>whether or not the packet has matched.</returns>
		public virtual bool ResponseMatchesXML(XmlDocument responseXML) {
			return false;
		}

		/// <summary>
		/// Publically exposed routine to add extensions to a packet automatically.  This is used by TextSocket
		/// to do the automatic shwackify extension addition
		/// </summary>
		/// <param name="extensionPrototypes"></param>
		public void ScanForPacketExtensions(PacketExtensions extensionPrototypes) {
			// Sorting the caller's collection changes its order for every other user of that
			// collection.
			extensionPrototypes.Sort();

			int beforeCount = _extensions.Count;

			int c = extensionPrototypes.Count;

			for (int i = 0; i < c; i++) {
				PacketExtension pe = extensionPrototypes[i];
		
				// A fresh instance of the prototype is added so the shared prototype is never
				// attached to this packet.
				if (!_extensions.Contains(pe) && pe.ContainedInXML(GetOriginalPayload().OwnerDocument)) {
					_extensions.Add(pe.CreateInstance());
				}
			}

			// The payload is reloaded only when extensions were added, so the new ones can read
			// their data from it.
			if (_extensions.Count > beforeCount) {
				LoadXML(this.GetOriginalPayload().OwnerDocument);
			}
		}

		/// <summary>
		/// Gets the culture info based upon the 'xml:lang' attribute on the given XmlElement.  If it can't be
		/// found, the default culture is returned.
		/// </summary>
		/// <param name="ele">The xml element that should have the xml:lang attribute set.</param>
		protected void SetCultureFromElement(XmlElement ele) {
			if (ele.HasAttribute(XMLLANG)) {
				_hasXMLLang = true;
				// An xml:lang that CultureInfo rejects falls back to the default culture, but
				// _hasXMLLang stays true because the attribute was present.
				try {
					_culture = new CultureInfo(ele.GetAttribute(XMLLANG));
				} catch (Exception) {
					_culture = _defaultCulture;
				}
			}
			else {
				_hasXMLLang = false;
				_culture = _defaultCulture;
			}
		}

		/// <summary>
		/// Each packet can have extensions.  This method walks each packet and calls the appropriate SetProperties method.  Once
		/// this method is called, it is not possible to reverse the properties (GetProperties) packet extensions.
		/// </summary>
		/// <param name="Properties">An XML Node containing the DOM.</param>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Xml.XmlElement.GetAttributeNode(System.String,System.String)")]
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		protected void SetPostExtensions(XmlNode Properties) {
			int c = _extensions.Count;

			for (int i = 0; i < c; i++) {
				_extensions[i].PostSetProperties(Properties);
			}
		}

		/// <summary>
		/// Each packet can have extensions.  This method walks each packet and calls the appropriate PreSetProperties method.
		/// </summary>
		/// <param name="Properties">An XML Node containing the DOM.</param>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Xml.XmlElement.GetAttributeNode(System.String,System.String)")]
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		protected void SetPreExtensions(XmlNode Properties) {
			int c = _extensions.Count;

			for (int i = 0; i < c; i++) {
				_extensions[i].PreSetProperties(Properties);
			}
		}

		/// <summary>
		/// Transfer properties of the packet itself from the DOM
		/// </summary>
		/// <param name="properties">The XML node w/DOM properties of the current packet</param>
		[SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
		public virtual void SetProperties(XmlNode properties) {
			XmlElement root = null;

			if (properties.NodeType == XmlNodeType.Document)
			{
				root = ((XmlDocument) properties).DocumentElement;
			}
			else if (properties.NodeType == XmlNodeType.Element)
			{
				root = (XmlElement) properties;
			}
			else
			{
				return;
			}

			// A missing attribute yields an empty JabberID with its flag cleared, so the flag
			// always matches whether the attribute was read.
			if (root.HasAttribute("to")) {
				_to = new JabberID(root.GetAttribute("to"));
				_hasToAttribute = true;
			} else {
				_to = new JabberID();
				_hasToAttribute = false;
			}

			if (root.HasAttribute("from")) {
				_from = new JabberID(root.GetAttribute("from"));
				_hasFromAttribute = true;
			} else {
				_from = new JabberID();
				_hasFromAttribute = false;
			}

			SetCultureFromElement(root);
		}

		/// <summary>
		/// Sets the properties for a language centric elements (eg Body element of a Message, or Status element of presence)
		/// </summary>
		/// <param name="elementName">The element name to set the language properties for</param>
		/// <param name="parentElement">The parentElement to the elements that we are setting</param>
		/// <param name="localHashtable">The multi-lingual hash of the element text where the KEY is the culture (as a string) and the VALUE is the element's text.</param>
		/// <remarks>Generally localHashtable will be a referenced field value of a data member of a packet class (eg Message Packet).  So, the implementation is to clear the
		/// local hashtable, call SetPropertiesForLangEnabledElement, and then the local hashtable will have the info populated wtih the attribute/value pairs of element name text node.</remarks>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Xml.XmlElement.GetAttribute(System.String)")]
		protected void SetPropertiesForLangEnabledElement(string elementName, XmlElement parentElement, Dictionary<String, String> localHashtable)
		{
			// The dictionary is rebuilt from scratch on every load; an untagged element lands
			// under the empty key.
			localHashtable.Clear();
			foreach (XmlElement elem in parentElement.ChildNodes)
			{
				if (elem.Name.Equals(elementName))
				{
					string foundCulture = elem.GetAttribute(XMLLANG).ToLower(CultureInfo.InvariantCulture);
					int attrCount = elem.Attributes.Count;

					// Accepted only if the element has no attributes, or just one attribute that
					// yields a non-empty xml:lang; anything else counts as a stray attribute.
					if (attrCount == 0 || (attrCount == 1 && !foundCulture.Equals(string.Empty)))
					{
						// The first element per language wins; a duplicate marks the packet
						// non-compliant and its text is dropped.
						if (localHashtable.ContainsKey(foundCulture))
						{
							this.IsCompliant = false;
							this.ComplianceFailureMessage = String.Format("Multiple '{0}' elements are only valid with distinct 'xml:lang' values.", elementName);
						}
						else
						{
							localHashtable[foundCulture] = XMLNodeUtilities.GetNodeText(elem);
						}
					}
					else
					{
						// This is to handle the case with an additional unexpected attribute.
						//   Sticking all the contents into the one with an empty language
						localHashtable[string.Empty] = XMLNodeUtilities.GetNodeText(elem);
						// Only the fallback text is kept; a later such element overwrites the
						// previous one under the empty key.
						this.IsCompliant = false;
						this.ComplianceFailureMessage = String.Format("Only the 'xml:lang' attribute is allowed on the '{0}' element", elementName);
					}
				}
			}
		}

		/// <summary>
		/// Converts the packet to an xml string.  This is exactly the same as calling GetXML.
		/// </summary>
		/// <returns>The xml representation of the packet in string form.</returns>
		public override string ToString() {
			return GetXML();
		}

		/// <summary>
		/// Interface method for XML Serialization.  Writes the packet's DOM document to the writer.
		/// </summary>
		/// <param name="writer"></param>
		public void WriteXml(XmlWriter writer) {
			GetXMLAsDomDocument().Save(writer);
		}

		#endregion

		/// <summary>
		/// Gets the async state object (set by a caller from the SendPacket
		/// </summary>
		public object AsyncState {
			get { return this._state; }
			internal set { this._state = value; }
		}

		/// <summary>
		/// Gets or sets the compliance failure message associated with the packet if there is a
		/// problem with the packet.
		/// </summary>
		/// <see cref="Packet.IsCompliant"/>
		public string ComplianceFailureMessage {
			get { return _complianceFailureMessage; }
			set { _complianceFailureMessage = value; }
		}

		/// <summary>
		/// Gets or sets the CultureInfo property that is set as the 'xml:lang' attribute in the
		/// root of the packet.  In addition, it is also the culture that is looked for in the packet
		/// for language-centric elements (i.e. body, subject).
		/// This object is what builds the multi-lingual support for the packets.
		/// <seealso cref="Packet.DefaultCulture">DefaultCulture property</seealso>
		/// </summary>
		public CultureInfo Culture {
			get { return _culture; }
			set
			{
				if (value == null)
				{
					// A null culture would break the later culture Name calls, so it is rejected
					// here.
					throw new ArgumentNullException("Value");
				}

				// Setting a culture, even the default one, marks the packet as carrying xml:lang.
				_culture = value; _hasXMLLang = true;
			}
		}

		/// <summary>
		/// Taken once from the UI culture of whichever thread first touches Packet, and shared by
		/// every packet created after that.
		/// </summary>
		private static CultureInfo _defaultCulture = Thread.CurrentThread.CurrentUICulture;


		/// <summary>
		/// The DefaultCulture property is the default language culture used for the packet. 
		/// If no other culture is given,
		/// the DefaultCulture is used by the packet (this also prevents the language attribute from 
		/// being included in the root of the packet). If the 'xml:lang' value is set, the packet overrides the
		/// setting of the 'xml:lang' value with that language code.
		/// </summary>
		public static CultureInfo DefaultCulture
		{
			get { return _defaultCulture; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Value");
				}

				_defaultCulture = value;
			}
		}

		/// <summary>
		/// Gets the packet extensions in this packet (if the packet supports extensions).
		/// </summary>
		public PacketExtensions Extensions
		{
			[DebuggerStepThrough]
			get { return _extensions; }
		}

		/// <summary>
		/// Gets or sets the component of the outgoing packet.  Setting the From prompts the packet to set the 
		/// HasFromAttribute property as true.
		/// </summary>
		/// <see cref="Packet.HasFromAttribute"/>
		public JabberID From {
			get { return _from; }
			set {
				_from = value;

				// A null or empty JID is stored as a new empty JabberID so From is never null and
				// the flag reads false.
				if (value == null || (value.IsEmpty)) {
					_hasFromAttribute = false;
					_from = new JabberID();
				} else {
					_hasFromAttribute = true;
				}
			}
		}

		protected bool HideCultureInfo
		{
			get { return _hideCultureInfo; }
			set { _hideCultureInfo = value; }
		}

		/// <summary>
		/// Gets or sets the compliance flag for the packet.  If a packet has received a ComplianceFailure, the packet flag
		/// as not compliant will be set.
		/// </summary>
		/// <see cref="Packet.ComplianceFailureMessage"/>
		public bool IsCompliant {
			get { return _isCompliant; }
			set { _isCompliant = value; }
		}

		/// <summary>
		/// Indicates whether the packet is an error packet.  If so, our MatchesXML method will try to pipe the error
		/// to the matched packet automatically so error responses can be received.
		/// </summary>
		public virtual bool IsErrorPacket {
			get { return false; }
		}

		/// <summary>
		/// Gets the payload of the packet, i.e. actual content as an XML document.
		/// </summary>
		public XmlElement Payload
		{
			get
			{
				GetXMLAsDomDocument();
				return _payload.DocumentElement;
			}
		}

		/// <summary>
		/// Gets or sets the response packet that is set when a packet has been received
		/// in response to this packet.
		/// </summary>
		public Packet Response {
			get { return _responsePacket; }
			set { _responsePacket = value; }
		}

		/// <summary>
		/// Gets the response manual reset event that is triggered when a
		/// response packet is received if the response is required and if
		/// WaitForResponse is called on the AsyncResult passed out by the
		/// SendPacket call
		/// </summary>
		public ManualResetEvent ResponseEvent {
			[DebuggerStepThrough]
			get
			{
				//This mechanism is used to regulate handing threads off during 
				//response event creation
				lock (_responseLock)
				{
					if (_responseEvent == null)
					{
						_responseEvent = new ManualResetEvent(false);
					}
				}
				return _responseEvent;
			}
		}

		/// <summary>
		/// Gets a flag indicated if a response is required for the
		/// packet
		/// </summary>
		public virtual bool ResponseRequired {
			[DebuggerStepThrough]
			get { return false; }
		}

		/// <summary>
		/// Gets or sets an id value associated with a given Message Packet.
		/// This is mostly used to associate responses with respective requestors
		/// in certain SASL or TLS situations.  Only the TextSocket should use this method.
		/// </summary>
		internal string SendID
		{
			get { return this._sendId; }
			set { this._sendId = value; }
		}

		/// <summary>
		/// Gets or sets the socketid associated with this packet. This is the internal unique identifier of the socket used either for transmission or receipt of this packet.
		/// </summary>
		public long SocketID
		{
			[DebuggerStepThrough]
			get { return _socketID; }
			[DebuggerStepThrough]
			set { _socketID = value; }
		}

		/// <summary>
		/// Gets or sets the component target of the packet.  Setting the To prompts the packet to set the HasToAttribute
		/// property as true.
		/// </summary>
		/// <see cref="Packet.HasToAttribute"/>
		public JabberID To {
			get { return _to; }
			set {
				_to = value;

				// Same normalisation as From: null or empty clears the flag and To never becomes
				// null.
				if (value == null || (value.IsEmpty)) {
					_hasToAttribute = false;
					_to = new JabberID();
				} else {
					_hasToAttribute = true;
				}
			}
		}

		/// <summary>
		/// Gets the packet as a packet type.
		/// </summary>
		public Packet ToPacket {
			get { return this; }
		}

		/// <summary>
		/// Gets the packet type.
		/// </summary>
		public abstract TypeOfPacketEnum TypeOfPacket {
			get;
		}

		/// <summary>
		/// This is a method that reconstructs the packet from scratch.  It is
		/// used by the DOM re-initialization routines.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
		public abstract XmlDocument XMLSkeleton { get; }

		#region IPerformanceCounter Stuff
		private static Type _packetType = typeof (Packet);
		private static SafePerformanceCounter _totalClonedPackets =
				PerformanceMonitors.Instance.GetPerformanceCounter("Total Cloned Packets");
		#endregion
	}
}
