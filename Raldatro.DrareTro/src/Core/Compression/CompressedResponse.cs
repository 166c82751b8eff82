/*
 * Represents the compression protocol's "compressed" element. It recognises incoming XML by the
 * root element's name and namespace, and builds outgoing XML from an empty skeleton element.
 */
using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.Compression
{
	/// <summary>
	/// Summary description for CompressedResponse.
	/// </summary>
	public class CompressedResponse : CompressionPacket
	{
		public CompressedResponse()
		{
		}

		public CompressedResponse( JabberID toJID )
		{
			this.To	= toJID;
		}

		/// <summary>
		/// Replies to a request by swapping its From and To addresses and carrying over its socket
		/// ID.
		/// </summary>
		public CompressedResponse(CompressRequest req)
		{
			To = req.From;
			From = req.To;
			SocketID = req.SocketID;
		}


		public override Packet CreateInstance()
		{
			return new CompressedResponse();
		}

		public override bool MatchesXML(System.Xml.XmlDocument XML)
		{
			if (XML.DocumentElement.Name == "compressed" 
				&& XML.DocumentElement.NamespaceURI == "http://jabber.org/protocol/compress")
			{
				return true;
			}

			return false;
		}

		public override System.Xml.XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateElement("compressed", "http://jabber.org/protocol/compress"));
				return doc;
			}
		}
	}
}
