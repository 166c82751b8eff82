using System;
using System.Diagnostics;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ
{
	/// <summary>
	/// An IQPacket is a simple request/response packet type.
	/// </summary>
	/// <remarks>The IQ packet is the main packet in XMPP to handle request/response scenarios.</remarks>
	public abstract class IQPacket : Packet
	{
		private string _childElementName;
		private string _childNamespace;
		private string _id;
		private IQTypeEnum _iqType;
		/// <summary>
		/// Shared counter for all IQ packets in the process; ids run "1", "2", … and wrap to
		/// negative after int.MaxValue.
		/// </summary>
		private static int _packetIdIndex;

		/// <summary>
		/// Constructor.  Use this constructor upon setting the type by enum instead of string.
		/// </summary>
		/// <param name="iqTypeVal"></param>
		public IQPacket(IQTypeEnum iqTypeVal) {
			this._id = GetNextPacketId();
			// The novalue assignment is immediately overwritten by the given type.
			this._iqType = IQTypeEnum.novalue;
			this._childNamespace = String.Empty;
			this._childElementName = String.Empty;
			// IQ packets never write xml:lang on their root.
			HideCultureInfo = true;
			this._iqType = iqTypeVal;
		}
		/// <summary>
		/// Constructor.  Use this constructor upon setting the type by enum instead of string.
		/// </summary>
		/// <param name="iqTypeVal"></param>
		/// <param name="toJID"></param>
		public IQPacket(IQTypeEnum iqTypeVal, JabberID toJID) {
			this._id = GetNextPacketId();
			this._iqType = IQTypeEnum.novalue;
			this._childNamespace = String.Empty;
			this._childElementName = String.Empty;
			HideCultureInfo = true;
			this._iqType = iqTypeVal;
			To = toJID;
		}

		/// <summary>
		/// Constructor.  Use this constructor upon setting the type by enum instead of string.
		/// </summary>
		/// <param name="iqTypeVal"></param>
		/// <param name="toJID">Ultimate Destination</param>
		/// <param name="fromJID">Immediate Destination</param>
		public IQPacket(IQTypeEnum iqTypeVal, JabberID toJID, JabberID fromJID) {
			this._id = GetNextPacketId();
			this._iqType = IQTypeEnum.novalue;
			this._childNamespace = String.Empty;
			this._childElementName = String.Empty;
			HideCultureInfo = true;
			this._iqType = iqTypeVal;
			To = toJID;
			From = fromJID;
		}

		/// <summary>
		/// Constructor.  Use this constructor upon setting the type by enum instead of string.
		/// </summary>
		/// <param name="iqTypeVal"></param>
		/// <param name="childNS">Child element name</param>
		/// <param name="childElement"></param>
		public IQPacket(IQTypeEnum iqTypeVal, string childNS, string childElement) {
			this._id = GetNextPacketId();
			this._iqType = IQTypeEnum.novalue;
			this._childNamespace = String.Empty;
			this._childElementName = String.Empty;
			HideCultureInfo = true;
			this._iqType = iqTypeVal;
			this._childNamespace = childNS;
			this._childElementName = childElement;
		}

		/// <summary>
		/// Constructor.  Use this constructor upon setting the type by enum instead of string.
		/// </summary>
		/// <param name="iqTypeVal"></param>
		/// <param name="childNS">Child element name</param>
		/// <param name="childElement"></param>
		/// <param name="toJID"></param>
		public IQPacket(IQTypeEnum iqTypeVal, string childNS, string childElement, JabberID toJID) {
			this._id = GetNextPacketId();
			this._iqType = IQTypeEnum.novalue;
			this._childNamespace = String.Empty;
			this._childElementName = String.Empty;
			HideCultureInfo = true;
			this._iqType = iqTypeVal;
			this._childNamespace = childNS;
			this._childElementName = childElement;
			To = toJID;
		}

		/// <summary>
		/// Constructor.  Use this constructor upon setting the type by enum instead of string.
		/// </summary>
		/// <param name="iqTypeVal"></param>
		/// <param name="childNS">Child element name</param>
		/// <param name="childElement"></param>
		/// <param name="toJID">Ultimate Destination</param>
		/// <param name="fromJID">Immediate Destination</param>
		public IQPacket(IQTypeEnum iqTypeVal, string childNS, string childElement, JabberID toJID, JabberID fromJID) {
			this._id = GetNextPacketId();
			this._iqType = IQTypeEnum.novalue;
			this._childNamespace = String.Empty;
			this._childElementName = String.Empty;
			HideCultureInfo = true;
			this._iqType = iqTypeVal;
			this._childNamespace = childNS;
			this._childElementName = childElement;
			To = toJID;
			From = fromJID;
		}

		/// <summary>
		/// Creates an iq error response based upon an exception
		/// </summary>
		/// <param name="ex"></param>
		/// <returns></returns>
		public override Packet CreateErrorResponsePacket(XMPPException ex) {
			IQErrorResponse response = new IQErrorResponse(ID, SocketID, ex as PacketException);
			response.To = From;
			response.From = To;
			return response;
		}

		/// <summary>
		/// Creates the response packet for the IQ.
		/// </summary>
		/// <param name="responseXML"></param>
		/// <param name="isolate"></param>
		/// <returns></returns>
		public override Packet CreateResponsePacket(XmlDocument responseXML, ref bool isolate) {
			// If its an error, return an error packet and bail.
			return CreateStandardResponse(responseXML, new IQResultResponse());
		}

		/// <summary>
		/// Creates a standard response based on if the IQ is an error packet.  If the IQ is not an Error Packet, the 
		/// passed-in iq request type will be the type returned to the caller (TypedResponse)
		/// </summary>
		/// <param name="responseXML">The received xml that is a candidate for a response</param>
		/// <param name="TypedResponse">The resulting typed response packet that should match the requested IQ type</param>
		/// <returns></returns>
		protected static IQPacket CreateStandardResponse(XmlDocument responseXML, IQPacket TypedResponse) {
			// Errors are checked first so an error reply is never loaded into the typed response.
			if (IsErrorResponse(responseXML)) {
				return new IQErrorResponse(responseXML);
			}

			if (TypedResponse.MatchesXML(responseXML)) {
				TypedResponse.LoadXML(responseXML);
				return TypedResponse;
			}
			// When the typed response does not match, a generic result is tried before giving up
			// with an exception.
			IQResultResponse genericResponse = new IQResultResponse();

			if (genericResponse.MatchesXML(responseXML)) {
				genericResponse.LoadXML(responseXML);
				return genericResponse;
			}
			throw new UnknownReponsePacketException("Response Packet not recognized.");
		}

		/// <summary>
		/// Gets a string representation of the IQ type from the internal xml DOM object.
		/// </summary>
		/// <returns></returns>
		protected string GetIQTypeFromXML() {
			return GetIQTypeFromXML(GetOriginalPayload());
		}

		/// <summary>
		/// Gets a string representation of the IQ type from a specified DOM element.
		/// </summary>
		/// <param name="element">the element to get the 'type' from</param>
		/// <returns></returns>
		protected string GetIQTypeFromXML(XmlElement element) {
			string value = element.GetAttribute("type");

			if (value == null) {
				return string.Empty;
			}
			return value;
		}

		/// <summary>
		/// Gets the IQType enumeration as defined by the internal xml DOM object.
		/// </summary>
		/// <returns></returns>
		protected IQTypeEnum GetIQTypeFromXMLAsEnum() {
			return GetIQTypeFromXMLAsEnum(GetOriginalPayload());
		}

		/// <summary>
		/// Gets the IQType enumeration as defined in a certain DOM element.   If the xml contains a non-defined
		/// type, novalue is returned.
		/// <seealso cref="IQTypeEnum">IQTypeEnum</seealso>
		/// </summary>
		/// <param name="element">the element to extract the type from</param>
		/// <returns>novalue if not one of __enumeration__.</returns>
		protected IQTypeEnum GetIQTypeFromXMLAsEnum(XmlElement element) {
			try {
				return IQTypeHelper.Parse(GetIQTypeFromXML(element));
			} catch (ArgumentOutOfRangeException) {
				return IQTypeEnum.novalue;
			}
		}

		private static string GetNextPacketId() {
			// Interlocked keeps ids unique when packets are built on several threads at once.
			return Interlocked.Increment(ref _packetIdIndex).ToString();
		}

		/// <summary>
		/// Transfer properties of the packet itself to the given XML node.
		/// </summary>
		/// <param name="properties">The XmlNode w/DOM properties of the current packet.</param>
		public override void GetProperties(XmlNode properties) {
			GetProperties(properties, true);
		}

		/// <summary>
		/// Transfers the properties of the packet to the 'iq' element, optionally clearing
		/// the existing child nodes of the child element.
		/// <see cref="IQPacket.GetProperties"/>
		/// <seealso cref="GetPropertiesRemoveChildNodes"/>
		/// <seealso cref="GetPropertiesPreserveChildNodes"/>
		/// </summary>
		/// <param name="properties">The root XML node.</param>
		/// <param name="clearChildren">Whether existing child nodes are cleared.</param>
		private void GetProperties(XmlNode properties, bool clearChildren) {
			base.GetProperties(properties);

			// Assumes the root is named "iq"; otherwise container is null.
			XmlElement container = properties["iq"];

			XMLNodeUtilities.SetAttribute(container, "id", _id);

			if (this._iqType != IQTypeEnum.novalue)
			{
				// Type and the child element are written only when a type is set, so a novalue
				// packet carries just to, from and id.
				XMLNodeUtilities.SetAttribute(container, "type", this._iqType.ToString());

				if (_childElementName != null && !_childElementName.Equals(string.Empty)
					&& _childNamespace != null && !_childNamespace.Equals(string.Empty))
				{
					// clearChildren decides whether the existing content of the child element is
					// wiped before the packet rewrites it.
					XMLNodeUtilities.GetCreateElement(container, _childElementName, _childNamespace, clearChildren);
				}
			}
		}

		/// <summary>
		/// This method was designed to get the properties while keeping any existing child nodes
		/// attached to the 'iq' element.
		/// <see cref="IQPacket.GetProperties"/>
		/// <seealso cref="GetPropertiesRemoveChildNodes"/>
		/// <seealso cref="IQResultResponse"/>
		/// </summary>
		/// <param name="properties">The root XML node.</param>
		protected void GetPropertiesPreserveChildNodes(XmlNode properties)
		{
			GetProperties(properties, false);
		}

		/// <summary>
		/// This method was designed to get the properties while clearing any existing child nodes
		/// attached to the 'iq' element.
		/// <see cref="IQPacket.GetProperties"/>
		/// <seealso cref="GetPropertiesPreserveChildNodes"/>
		/// </summary>
		/// <param name="properties">The root XML node.</param>
		protected void GetPropertiesRemoveChildNodes(XmlNode properties) {
			GetProperties(properties, true);
		}

		/// <summary>
		/// Gets a boolean variable indicating whether the current packet has a valid 
		/// 'id' attribute.
		/// </summary>
		/// <returns>true or false.</returns>
		public bool HasIDAttribute() {
			string value = this.GetOriginalPayload().GetAttribute("id");
			return (value != null && !value.Equals(string.Empty));
		}

		/// <summary>
		/// Gets a boolean variable indicating whether the packet has valid xml contents based
		/// on the type of the packet.
		/// </summary>
		/// <returns>true or false</returns>
		public bool HasValidSemanticsNode() {
			string type = GetIQTypeFromXML();

			switch (type) {
				case "error":
					// An error type is valid only with an error child element.
					if (GetOriginalPayload()["error"] == null) {
						return false;
					}
					return true;
				case "get":
				case "set":
					// A get or set must have exactly one child, and it must carry its own xmlns
					// attribute; a namespace inherited from a parent fails.
					if (GetOriginalPayload().ChildNodes.Count != 1) {
						return false;
					}
					// The cast throws if the single child is text rather than an element.
					foreach (XmlElement elem in GetOriginalPayload().ChildNodes) {
						string ns = elem.GetAttribute("xmlns");
						if (ns == null || ns.Equals(string.Empty)) {
							return false;
						}
					}
					return true;
				case "result":
					int count = GetOriginalPayload().ChildNodes.Count;

					// A result may be empty or hold one child.
					if (count != 0 && count != 1) {
						return false;
					}
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Determines whether the response xml is a valid iq error packet.
		/// </summary>
		/// <param name="responseXML">The received xml.</param>
		/// <returns></returns>
		public static bool IsErrorResponse(XmlDocument responseXML) {
			return IQErrorResponse.IsIQError(responseXML);
		}

		/// <summary>
		/// Gets a boolean variable indicating whether the IQPacket has valid
		/// 'id', 'type', and xml node contents.
		/// </summary>
		/// <returns></returns>
		public bool IsValidIQPacket() {
			if (!HasIDAttribute()) {
				return false;
			}

			if (!IsValidIQType()) {
				return false;
			}

			if (!HasValidSemanticsNode()) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Gets a boolean variable indicating whether the packet has a valid
		/// iq type (result, error, set, get)
		/// </summary>
		/// <returns></returns>
		public bool IsValidIQType() {
			// The comparison is case-sensitive, so "Get" is rejected.
			if (GetIQTypeFromXML() != "error"
				&& GetIQTypeFromXML() != "get"
				&& GetIQTypeFromXML() != "result"
				&& GetIQTypeFromXML() != "set") {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Determines whether or not the received xml is a response packet to this packettype.
		/// <see cref="IQPacket.ResponseMatchesXML"/>
		/// <seealso cref="IQPacket.ResponseMatchesXML"/>
		/// </summary>
		/// <param name="XML">Received xml</param>
		/// <returns></returns>
		public override bool MatchesXML(XmlDocument XML) {
			XmlElement root = XML.DocumentElement;

			if (root.Name.Equals("iq")
				&& GetIQTypeFromXMLAsEnum(root) == _iqType)
			{
				switch (_iqType)
				{
					case IQTypeEnum.get:
					case IQTypeEnum.set:
						if (XMLNodeUtilities.GetElement(root, _childElementName, _childNamespace)
							!= null)
						{
							return true;
						}
						break;
					case IQTypeEnum.result:
						// A result with no child name or namespace configured matches any result;
						// otherwise the expected child must be there.
						if (_childElementName == null
							|| _childElementName.Equals(string.Empty)
							|| _childNamespace == null
							|| _childNamespace.Equals(string.Empty)
							|| XMLNodeUtilities.GetElement(root, _childElementName,
																_childNamespace) != null)
						{
							return true;
						}
						break;
					case IQTypeEnum.error:
						//other cases are handled by the iq error mapper.
						return true;
					default:
						break;
				}
			}
			return false;
		}

		/// <summary>
		/// this method is run once the response matching occurs.  It sets the packet's Response Packet, and sets the 
		/// ResponseEvent manual reset event faulting the request mechanism to process the response.  
		/// </summary>
		/// <see cref="IQPacket.ResponseMatchesXML"/>
		/// <see cref="IQPacket.MatchesXML"/>
		/// <param name="responsePacket"></param>
		public override void OnResponsePacket(Packet responsePacket) {
			// Response is set before the event is signalled so a waiting thread finds it already
			// filled in.
			this.Response = responsePacket;
			this.ResponseEvent.Set();
		}

		/// <summary>
		/// Determines whether or not the received packet can be a response to the outgoing iq packet.
		/// </summary>
		/// <see cref="IQPacket.MatchesXML"/>
		/// <param name="responseXML"></param>
		/// <returns></returns>
		public override bool ResponseMatchesXML(XmlDocument responseXML) {
			XmlElement root = responseXML.DocumentElement;

			if (root.Name.Equals("iq")) {
				IQTypeEnum receivedType = GetIQTypeFromXMLAsEnum(root);

				if (receivedType == IQTypeEnum.result || receivedType == IQTypeEnum.error) {
					// Only get and set requests await replies, and a reply is paired by equal id,
					// whatever its from address.
					if (this._iqType == IQTypeEnum.get || this._iqType == IQTypeEnum.set) {
						if (this._id.Equals(root.GetAttribute("id"))) {
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Transfer properties of the packet itself from the given XML node.
		/// </summary>
		/// <param name="properties">The XmlNode w/DOM properties of the current packet.</param>
		public override void SetProperties(XmlNode properties) {
			base.SetProperties(properties);
			// The id read from the XML replaces the generated one; a missing id becomes an empty
			// string.
			this._id = properties["iq"].GetAttribute("id");
		}

		/// <summary>
		/// Gets the child element name of the IQ packet.
		/// </summary>
		public string ChildElementName {
			get { return _childElementName; }
			protected set { _childElementName = value; }
		}

		/// <summary>
		/// Gets or sets the ID assigned to the packet.  In some cases, the
		/// id is set externally in which case this property must be set
		/// manually instead of letting the packets do it on their own.
		/// </summary>
		public string ID {
			[DebuggerStepThrough]
			get { return _id; }
			[DebuggerStepThrough]
			set { _id = value; }
		}

		/// <summary>
		/// Gets the iq type.
		/// </summary>
		public virtual IQTypeEnum IQType {
			get { return _iqType; }
		}

		/// <summary>
		/// Gets the namespace of the child element.
		/// </summary>
		public string NamespaceURI {
			get { return _childNamespace; }
			protected set { _childNamespace = value; }
		}

		/// <summary>
		/// Property used by the Packet.SendAndWait(Packet p) To determine whether or not a response is required for a packet, and if the
		/// packet will hang until the response event is done.
		/// </summary>
		/// <see cref="Packet.ResponseEvent"/>
		public override bool ResponseRequired {
			// Only get and set expect a reply; result, error and novalue do not.
			get { if (_iqType != IQTypeEnum.get && _iqType != IQTypeEnum.set) { return false; } return true; }
		}

		/// <summary>
		/// Gets the packet type.
		/// </summary>
		public override TypeOfPacketEnum TypeOfPacket {
			get { return TypeOfPacketEnum.IQ; }
		}

		/// <summary>
		/// Gets a default xml document to set the packets properties in this format.
		/// </summary>
		public override XmlDocument XMLSkeleton
		{
			// XMLSkeletons.IQ is used as the packet's own DOM, so it must hand out a fresh
			// document on each read or packets would share one.
			get { return XMLSkeletons.IQ; }
		}
	}
}
