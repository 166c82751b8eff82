using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.TLS
{
	/// <summary>
	/// The proceed element a server sends to accept a StartTLS request.
	/// </summary>
	public sealed class StartTLSProceedResponse : TLSPacket
	{
		public StartTLSProceedResponse()
		{
		}

		public StartTLSProceedResponse(long socketID)
		{
			this.SocketID = socketID;
		}

		public override Packet CreateInstance()
		{
			return new StartTLSProceedResponse();
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement el = XML.DocumentElement;
			return el.Name.Equals("proceed") && el.NamespaceURI == RegisteredXMPPNamespaces.TLS;
		}

		public override XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateElement("proceed", RegisteredXMPPNamespaces.TLS));
				return doc;
			}
		}
	}
}
