using System;
using Raldatro.Trace;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.TLS
{
	/// <summary>
	/// Represents a request to start TLS negotiation on the stream
	/// </summary>
	[Traceable( TraceLevel.Verbose )]
	public sealed class StartTLSRequest : TLSPacket
	{	
		/// <summary>
		/// Creates a new StartTLSRequest object
		/// </summary>
		public StartTLSRequest() : base()
		{
			// do nothing
		}

		/// <summary>
		/// Creates a new StartTLSRequest object
		/// </summary>
		/// <param name="socketID">Socket ID for this request</param>
		public StartTLSRequest(long socketID) : base()
		{
			// Ties the request to a socket so the response can be routed back to it.
			this.SocketID = socketID;
		}

		/// <summary>
		/// Creates a new instance of StartTLSRequest
		/// </summary>
		/// <returns>The newly created instance</returns>
		public override DrareTro.Base.Packet CreateInstance()
		{
			return new StartTLSRequest();
		}

        /// <summary>
		/// Creates a new instance of a packet of the given type using the given XML
		/// </summary>
		/// <param name="responseXML">The XML to build the packet</param>
		/// <returns>An instance of the correct packet</returns>
		public override DrareTro.Base.Packet CreateResponsePacket(System.Xml.XmlDocument responseXML, ref bool isolate)
		{		
			XmlElement root = responseXML.DocumentElement;
			// The server replies either proceed or failure; any other root gives null, so callers
			// must check for null.
			if ( root.Name.Equals("proceed") )
			{
				StartTLSProceedResponse p = new StartTLSProceedResponse();
				p.LoadXML(responseXML);
				return p;
			}
			else if ( root.Name.Equals("failure") )
			{
				StartTLSAbortResponse p = new StartTLSAbortResponse();
				p.LoadXML(responseXML);
				return p;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Retrieves the properties set on this object in preparation for custom serialization
		/// </summary>
		/// <param name="properties">The parent node upon which all serializing will be performed</param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);
		}

		/// <summary>
		/// Tests an XML Document to see if it matches this packet
		/// </summary>
		/// <param name="XML"></param>
		/// <returns></returns>
		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement root = XML.DocumentElement;
			// Matches on both the element name and the TLS namespace, so a starttls element in
			// another namespace is not matched.
			return ( root.Name.Equals("starttls")&&(root.NamespaceURI == "urn:ietf:params:xml:ns:xmpp-tls") );
		}

		/// <summary>
		/// Performs processing of a response packet received from an outbound request
		/// </summary>
		/// <param name="responsePacket"></param>
		public override void OnResponsePacket(DrareTro.Base.Packet responsePacket)
		{
			// Stores the response before setting the event, so a thread woken by the event always
			// sees it.
			this.Response = responsePacket;
			this.ResponseEvent.Set();
		}

		/// <summary>
		/// Tests an XML Document to see if it matches the response of this packet
		/// </summary>
		/// <param name="responseXML">The XML to test</param>
		/// <returns>True if the XML matches the response of the packet, false otherwise</returns>
		public override bool ResponseMatchesXML(XmlDocument responseXML)
		{
			XmlElement root = responseXML.DocumentElement;
			// Only the root name is checked here, not its namespace.
			return ( root.Name.Equals("proceed")||(root.Name.Equals("failure")) );
		}

		/// <summary>
		/// Sets properties on the object from a deserialization sequence
		/// </summary>
		/// <param name="properties">The parent node from which all deserializing will be performed</param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);
		}

		/// <summary>
		/// True if the remote server requires a response packet
		/// </summary>
		public override bool ResponseRequired
		{
			get
			{
				// A starttls request always waits for proceed or failure.
				return true;
			}
		}

		/// <summary>
		/// Gets a skeleton XML document for this object
		/// </summary>
		public override XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument doc = new XmlDocument();
				XmlElement el = doc.CreateElement("starttls", "urn:ietf:params:xml:ns:xmpp-tls");
				doc.AppendChild(el);
				return doc;
			}
		}
	}
}
