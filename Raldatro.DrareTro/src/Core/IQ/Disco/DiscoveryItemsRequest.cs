using System.Xml;

using Raldatro.DrareTro.Base;
namespace Raldatro.DrareTro.Core.IQ.Disco
{
	/// <summary>
	/// An implementation of the service discovery query for items.
	/// </summary>
	public class DiscoveryItemsRequest : IQGetPacket
	{	
		/// <summary>
		/// Null when no node was given to the constructor. After SetProperties it holds whatever
		/// GetAttribute returned.
		/// </summary>
		private string _node;

		#region Constructors

		/// <summary>
		/// Generic constructor.
		/// </summary>
		public DiscoveryItemsRequest() : base("http://jabber.org/protocol/disco#items", typeof(DiscoveryItemsResponse))
		{
			
		}

		/// <summary>
		/// Generic constructor.
		/// </summary>
		public DiscoveryItemsRequest(JabberID To) : base("http://jabber.org/protocol/disco#items", typeof(DiscoveryItemsResponse))
		{
			this.To = To;
		}

		/// <summary>
		/// Generic constructor.
		/// </summary>
		public DiscoveryItemsRequest(string To) : base("http://jabber.org/protocol/disco#items", typeof(DiscoveryItemsResponse))
		{
			// The string is turned into a JabberID by the JabberID constructor, so an invalid
			// address fails here.
			this.To = new JabberID(To);
		}

		/// <summary>
		/// Inits the packet as expected.
		/// </summary>
		/// <param name="To">
		/// The JID the request it to be sent to.
		/// </param>
		/// <param name="From">
		/// The JID the packet is from.
		/// </param>
		public DiscoveryItemsRequest(JabberID To, JabberID From) : base("http://jabber.org/protocol/disco#items", typeof(DiscoveryItemsResponse))
		{
			this.To = To;
			this.From = From;
		}

		/// <summary>
		/// Creates a request for a specific node.
		/// </summary>
		/// <param name="To">
		/// To JID target.
		/// </param>
		/// <param name="node">
		/// Node to query.
		/// </param>
		public DiscoveryItemsRequest(JabberID To, string node) : base("http://jabber.org/protocol/disco#items", typeof(DiscoveryItemsResponse))
		{
			this.To = To;
			this._node = node;
		}

		/// <summary>
		/// Creates a request for a specific node.
		/// </summary>
		/// <param name="To">
		/// To JID target.
		/// </param>
		/// <param name="node">
		/// Node to query.
		/// </param>
		public DiscoveryItemsRequest(string To, string node) : base("http://jabber.org/protocol/disco#items", typeof(DiscoveryItemsResponse))
		{
			this.To = new JabberID(To);
			this._node = node;
		}

		/// <summary>
		/// Inits the packet as expected.
		/// </summary>
		/// <param name="To">
		/// The JID the request it to be sent to.
		/// </param>
		/// <param name="From">
		/// The JID the packet is from.
		/// </param>
		/// <param name="node">
		/// The node to query.
		/// </param>
		public DiscoveryItemsRequest(JabberID To, JabberID From, string node) : base("http://jabber.org/protocol/disco#items", typeof(DiscoveryItemsResponse))
		{
			this.To = To;
			this.From = From;
			
			this._node = node;
		}
		#endregion Constructors

		#region Packet Overrides
		/// <summary>
		/// Uses the correct constructor.
		/// </summary>
		/// <returns>
		/// A new discovery query request.
		/// </returns>
		public override Packet CreateInstance()
		{
			// Use no params constructor
			return new DiscoveryItemsRequest();
		}
		/// <summary>
		/// Get properties for DIQ Requests.
		/// </summary>
		/// <param name="properties"></param>
		public override void GetProperties(XmlNode properties)
		{
			// The base call must run first because it builds the iq element and its query child,
			// which are looked up below.
			base.GetProperties(properties);
						
			// The indexer returns the first child element named "iq", or null if there is none.
			XmlNode iq = properties["iq"];
						
			XmlElement query = iq["query"];

			XMLNodeUtilities.SetAttribute(query, "node", _node);
		}

		/// <summary>
		/// Uses a discovery packet to set the current object properites.
		/// </summary>
		/// <param name="properties">
		/// The discovery packet.
		/// </param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);

			XmlNode iq = properties["iq"];

			XmlElement query = iq["query"];

			// XmlElement.GetAttribute returns an empty string when the attribute is absent. So a
			// parsed request has Node equal to "" rather than null.
			_node = query.GetAttribute("node");
		}
		#endregion Packet Overrides

		#region Public Properties

		/// <summary>
		/// Sets/Gets the node to query against, this can be null.
		/// </summary>
		public string Node
		{
			get
			{
				return _node;
			}
			set
			{
				_node = value;
			}
		}
		#endregion Public Properties
	} // public class DiscoveryItemsRequest : IQGetPacket
} // namespace Raldatro.DrareTro.Core.IQ.Disco
