using System;
using System.Xml;
using Raldatro.DrareTro;
using Raldatro.Trace;
using Raldatro.Attributes;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.Message
{
	/// <summary>
	/// Handles a Notification to a Subscriber.
	/// </summary>
	public abstract class NotificationMessageBase : AbstractMessagePacket
	{
		/// <summary>
		/// Every notification is sent as a "normal" message.
		/// </summary>
		private const string MESSAGE_TYPE = "normal";
		private string _nodeID;

		/// <summary>
		/// Constructs an instance of the packet.
		/// </summary>
		public NotificationMessageBase() : base (MESSAGE_TYPE)
		{
			// Starts empty, which the NodeID setter itself rejects, so an empty value only ever
			// comes from construction or parsing.
			this._nodeID = String.Empty;
		}
		
		/// <summary>
		/// Constructs an instance of the packet with a defined \to field.
		/// </summary>
		public NotificationMessageBase(JabberID toJID) : base(toJID, MESSAGE_TYPE)
		{
			this._nodeID = String.Empty;
		}

		/// <summary>
		/// Constructs an instance of the packet with a defined 'node' field.
		/// </summary>
		public NotificationMessageBase(string NodeName) : base (MESSAGE_TYPE)
		{
			this._nodeID = String.Empty;
			// Goes through the setter, so a null or empty node name throws.
			this.NodeID = NodeName;
		}

		/// <summary>
		/// Constructs an instance of the packet with a defined 'node' and 'to' fields.
		/// </summary>
		public NotificationMessageBase(JabberID toJID, string nodeName) : base(toJID, MESSAGE_TYPE)
		{
			this._nodeID = String.Empty;
			this.NodeID = nodeName;
		}

		/// <summary>
		/// Returns the custom node for the particular type of PubSub Message
		/// by type.
		/// </summary>
		public XmlElement CustomNode(XmlNode properties)
		{
			// Looks for the derived class's element in the pubsub event namespace. The result is
			// null when it is absent.
			return MessageElement(properties)[this.CustomNodeName, "http://jabber.org/protocol/pubsub#event"];
		}

		/// <summary>
		/// Returns the name of the custom node.
		/// </summary>
		protected abstract string CustomNodeName
		{
			get;
		}

		/// <summary>
		/// Gets the XML properties of the packet and sets them into \properties.
		/// </summary>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);

			// Creates the custom element if it is missing and always writes the node attribute,
			// even when it is empty.
			XMLNodeUtilities.GetCreateElement(MessageElement(properties), CustomNodeName, "http://jabber.org/protocol/pubsub#event", true).SetAttribute("node", this._nodeID);
		}

		/// <summary>
		/// Determines if the packet matches the staticized XML.
		/// </summary>
		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement packetElement = XML.DocumentElement;

			// Requires both the message type and the custom element, so notification types with
			// different CustomNodeName values never match each other.
			return packetElement.Name.Equals("message")
				&& packetElement.GetAttribute("type").Equals(this.Type)
				&& (CustomNode(packetElement) != null);
		}

		/// <summary>
		/// Retrieves the XML properties of the packet from \properties.
		/// </summary>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);

			XmlElement customNode = CustomNode(properties);
			// A missing element or attribute resets the node to empty rather than keeping the old
			// value, which matters when pooled packets are reused.
			if ( (customNode != null) && customNode.HasAttribute("node"))
			{
				this._nodeID = customNode.GetAttribute("node");
			}
			else
			{
				this._nodeID = String.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the name of the node (topic).
		/// </summary>
		public string NodeID
		{
			get { return this._nodeID; }
			set 
			{
				if (value == null)
					throw new ArgumentNullException("nodeid");

				// Empty is rejected as well as null. Both use the parameter name "nodeid".
				if (value.Equals(String.Empty))
					throw new ArgumentException("nodeid");

				_nodeID = value; 
			}
		}
	}
}
