using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Disco
{

	/// <summary>
	/// DiscoveryInfoRequest
	/// 
	/// A class that represents a Disco#info packet.
	/// </summary>
	public class DiscoveryInfoRequest : IQGetPacket
	{
		/// <summary>
		/// Node we are requesting a disco on
		/// </summary>
		private string _node;
		/// <summary>
		/// Gets or sets the Node we want to request disco info on
		/// </summary>
		public string Node
		{
			get { return _node;	}
			set { _node = value; }
		} 
		/// <summary>
		/// Creates a new DiscoInfo Request packet of the specified type
		/// </summary>
		public DiscoveryInfoRequest()
			: base("http://jabber.org/protocol/disco#info", typeof(DiscoveryInfoResponse))
		{
			// Every constructor starts Node as empty, so GetProperties writes an empty node
			// attribute rather than a null one unless a null is passed in.
			_node = String.Empty;
		}
		/// <summary>
		/// Creates a new DiscoInfo request packet of the specified type with
		/// the specified server address
		/// </summary>
		/// <param name="To">JID to send to</param>
		public DiscoveryInfoRequest(JabberID To)
			: base("http://jabber.org/protocol/disco#info", typeof(DiscoveryInfoResponse))
		{
			_node = String.Empty;
			this.To = To;
		}
		/// <summary>
		/// Creates a new DiscoInfo request packet of the specified type with
		/// the specified server address
		/// </summary>
		/// <param name="To">JID to send a disco info request to as a string</param>
		public DiscoveryInfoRequest(string To)
			: base("http://jabber.org/protocol/disco#info", typeof(DiscoveryInfoResponse))
		{
			_node = String.Empty;
			this.To = new JabberID(To);
		}

		/// <summary>
		/// Creates a new DiscoInfo request packet of the specified type with
		/// the specified server address
		/// </summary>
		/// <param name="respPacketType">Type of Response Packet we are going to get</param>
		protected DiscoveryInfoRequest(Type respPacketType)
			: base("http://jabber.org/protocol/disco#info", respPacketType)
		{
			_node = String.Empty;
		}

		/// <summary>
		/// Creates a new DiscoInfo request packet of the specified type with 
		/// the specified server address
		/// </summary>
		/// <param name="To">JID to send a disco info request to as a string</param>
		/// <param name="From">JID to disco info request is from.</param>
		public DiscoveryInfoRequest(JabberID To, JabberID From)
			: base("http://jabber.org/protocol/disco#info", typeof(DiscoveryInfoResponse))
		{
			_node = String.Empty;
			this.To = To;
			this.From = From;
		}
		/// <summary>
		/// Creates a new DiscoInfo Request
		/// </summary>
		/// <param name="To">To</param>
		/// <param name="node">Node</param>
		public DiscoveryInfoRequest(JabberID To, string node)
			: base("http://jabber.org/protocol/disco#info", typeof(DiscoveryInfoResponse))
		{
			_node = String.Empty;
			this.To = To;
			// Overwrites the empty default; a null node argument leaves Node null.
			_node = node;
		}
		/// <summary>
		///  Creates a new DiscoInfo Request
		/// </summary>
		/// <param name="To">To</param>
		/// <param name="node">Node</param>
		public DiscoveryInfoRequest(string To, string node)
			: base("http://jabber.org/protocol/disco#info", typeof(DiscoveryInfoResponse))
		{
			_node = String.Empty;
			this.To = new JabberID(To);
			_node = node;
		}

		/// <summary>
		/// Creates a new DiscoInfo Request
		/// </summary>
		/// <param name="node">Node</param>
		/// <param name="respPacketType">Type of response packet to expect.</param>
		protected DiscoveryInfoRequest(string node, Type respPacketType)
			: base("http://jabber.org/protocol/disco#info", respPacketType)
		{
			_node = String.Empty;
			_node = node;
		}


		/// <summary>
		/// Creates a new DiscoInfoRequest
		/// </summary>
		/// <param name="To">To</param>
		/// <param name="From">From JID</param>
		/// <param name="node">Node</param>
		public DiscoveryInfoRequest(JabberID To, JabberID From, string node)
			: base("http://jabber.org/protocol/disco#info", typeof(DiscoveryInfoResponse))
		{
			_node = String.Empty;
			this.To = To;
			this.From = From;
			_node = node;
		}

		/// <summary>
		///  Creates a new DiscoInfoRequest
		/// </summary>
		/// <param name="To">To</param>
		/// <param name="node">Node</param>
		public DiscoveryInfoRequest(JabberID To, string node, Type respPacketType)
			: base("http://jabber.org/protocol/disco#info", respPacketType)
		{
			_node = String.Empty;
			this.To = To;
			_node = node;
		}

		/// <summary>
		///  Creates a new DiscoInfoRequest
		/// </summary>
		/// <param name="To">To</param>
		/// <param name="node">Node</param>
		protected DiscoveryInfoRequest(JabberID To, JabberID From, string node, Type respPacketType)
			: base("http://jabber.org/protocol/disco#info", respPacketType)
		{
			_node = String.Empty;
			this.To = To;
			this.From = From;
			_node = node;
		}
		/// <summary>
		/// Creates and returns an instance of an IQInfoGetPacket.
		/// </summary>
		/// <returns>DiscoveryInfoRequest instance</returns>
		public override Packet CreateInstance()
		{
			// Used when cloning or parsing; the result has no target or node until SetProperties
			// fills it.
			return new DiscoveryInfoRequest();
		}
		/// <summary>
		/// Writes this DiscoveryInfoRequest into an XML Node 
		/// </summary>
		/// <param name="properties">XmlNode which receives the data of this DiscoveryInfoRequest</param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);

			XmlNode iq = properties["iq"];
			// Relies on base.GetProperties having already created iq and its query child.
			XmlElement query = iq["query"];

			XMLNodeUtilities.SetAttribute(query, "node", _node);
		}
		/// <summary>
		/// Populates an DiscoveryInfoRequest from an XML Node 
		/// </summary>
		/// <param name="properties">XmlNode containing data to populate DiscoveryInfoRequest</param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);

			XmlNode iq = properties["iq"];
			// GetAttribute returns an empty string when the attribute is absent, so Node is never
			// null after parsing.
			_node = iq["query"].GetAttribute("node");
		}
	}

	/// <summary>
	/// DiscoveryInfoRequest
	/// 
	/// A class that represents a Disco#info packet for obtaining capabilties from client
	/// </summary>
	internal class ClientCapabilitiesRequest : DiscoveryInfoRequest
	{
		/// <summary>
		/// Creates a new DiscoInfo Request packet of the specified type
		/// </summary>
		public ClientCapabilitiesRequest()
			: base()
		{
		}
		
        /// <summary>
		/// Creates a new DiscoInfo request packet that will attempt to get
		/// capabilities for a client (XMPP node) for use with Entity Capabilities Jep 0115
		/// </summary>
		/// <param name="to"></param>
		public ClientCapabilitiesRequest(JabberID to, string capabilitiesNode, string capabilitiesVersionOrExtension)
			: base(to)
		{
			// Joins node and version with '#', e.g. node "client" and version "1.0" give
			// "client#1.0".
			Node = String.Format("{0}#{1}", capabilitiesNode, capabilitiesVersionOrExtension);
		}

		/// <summary>
		/// Creates and returns an instance of an IQInfoGetPacket.
		/// </summary>
		/// <returns>DiscoveryInfoRequest instance</returns>
		public override Packet CreateInstance()
		{
			// Returned as the subclass so clones and parsed copies stay ClientCapabilitiesRequest.
			return new ClientCapabilitiesRequest();
		}
	}
}
