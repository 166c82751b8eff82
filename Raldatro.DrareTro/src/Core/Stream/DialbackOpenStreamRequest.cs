using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Base.Configuration;

namespace Raldatro.DrareTro.Core.Stream
{
	/// <summary>
	/// Represents an OpenStreamRequest packet that uses dialback for authentication rather than SASL
	/// </summary>
	public sealed class DialbackOpenStreamRequest : OpenStreamRequest
	{
		/// <summary>
		/// Creates a DialbackOpenStreamRequest object
		/// </summary>
		public DialbackOpenStreamRequest() : base()
		{
			// Dialback streams are server streams and carry the db namespace.
			this.StreamType = StreamNamespaceEnum.Server;
			this.Namespaces.Add("xmlns:db", "jabber:server:dialback");
			// An empty version is set for dialback streams.
			this.Version = string.Empty;
		}
	
		/// <summary>
		/// Creates a DialbackOpenStreamRequest object
		/// </summary>
		/// <param name="socketID">Socket ID for this object</param>
		/// <param name="toDomain">The domain to which we're connecting</param>
		public DialbackOpenStreamRequest(long socketID, JabberID toDomain) : base( socketID, toDomain, StreamNamespaceEnum.Server )
		{
			// The base call already sets the server stream type; only the dialback namespace and
			// the empty version are added here.
			this.Namespaces.Add("xmlns:db", "jabber:server:dialback");
			this.Version = string.Empty;
		}

		/// <summary>
		/// Creates a new instance of DialbackOpenSTreamRequest
		/// </summary>
		/// <returns>The newly created instance</returns>
		public override DrareTro.Base.Packet CreateInstance()
		{
			return new DialbackOpenStreamRequest();
		}

		/// <summary>
		/// Tests an XML Document to see if it matches this packet
		/// </summary>
		/// <param name="XML"></param>
		/// <returns></returns>
		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement root = XML.DocumentElement;
			// Matches only a server stream with no id, which marks the opening request rather than
			// the reply, and only when the dialback namespace is declared. All comparisons are
			// ordinal.
			return ( root.Name.Equals( "stream:stream", StringComparison.Ordinal ) && 
                root.GetAttribute( "xmlns" ).Equals( "jabber:server", StringComparison.Ordinal ) && 
                    string.IsNullOrEmpty(root.GetAttribute("id")) && 
                root.GetAttribute( "xmlns:stream" ).Equals( "http://etherx.jabber.org/streams", StringComparison.Ordinal ) && 
                root.GetAttribute( "xmlns:db" ).Equals( "jabber:server:dialback", StringComparison.Ordinal ) );
		}
	}
}
