using System;
using System.Xml;
using Raldatro.DrareTro.Base;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.TLS
{
	#region Documentation
	/// <summary>
	/// Represents the failure response to a StartTLS request.
	/// </summary>
	#endregion
	[Traceable(TraceLevel.Api)]
	public sealed class StartTLSAbortResponse: TLSPacket
	{
		#region Construction
		/// <summary>
		/// Constructs an instance
		/// </summary>
		public StartTLSAbortResponse()
		{

		}

		/// <summary>
		/// The socket id ties the failure reply to the connection it is answering.
		/// </summary>
		public StartTLSAbortResponse(long socketID)
		{
			this.SocketID = socketID;
		}
		#endregion

		#region Methods	
		/// <summary>
		/// Creates a new instance of type StartTLSAbortResponse.
		/// Required for Packet Factory support
		/// </summary>
		/// <returns>A new packet of this type</returns>
		public override Packet CreateInstance()
		{
			// The factory uses this to get a fresh, empty prototype to parse into.
			return new StartTLSAbortResponse();
		}


		/// <summary>
		/// Return an XML document representing the instance data for the type and all child types contained within
		/// </summary>
		public override void GetProperties(System.Xml.XmlNode properties)
		{
			base.GetProperties (properties);
		}

		/// <summary>
		/// Determine whether or not the XML document matches this message type
		/// </summary>
		/// <param name="XML">The XML document to be tested</param>
		/// <returns>True if working, false if not</returns>
		public override bool MatchesXML(System.Xml.XmlDocument XML)
		{
			// <failure xmlns='urn:ietf:params:xml:ns:xmpp-tls'/>

			XmlElement el = XML.DocumentElement;
			// Only the root element is checked; the name comparison is case-sensitive and no child
			// content is read.
			return (el.Name.Equals("failure") && 
					el.NamespaceURI == "urn:ietf:params:xml:ns:xmpp-tls");
		}

		/// <summary>
		/// Populates the type with data from an XmlDocument
		/// </summary>
		/// <param name="properties">the XML Document from which to populate the instance</param>
		public override void SetProperties(System.Xml.XmlNode properties)
		{
			base.SetProperties (properties);
		}
		#endregion

		#region Properties

		#region Remove
		/// <summary>
		/// Gets an empty the XML Skeleton of this instance.
		/// </summary>
		public override XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument doc = new XmlDocument();
				// The skeleton is the bare failure element in the TLS namespace.
				doc.AppendChild(doc.CreateElement("failure", "urn:ietf:params:xml:ns:xmpp-tls"));
				return doc;
			}
		}
		#endregion

		#endregion
	}
}
