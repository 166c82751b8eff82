/*
 * Models a compression request packet: a compress element whose one method child names the
 * compression method requested. XMLSkeleton supplies the empty compress element in the compress
 * namespace, GetProperties fills in the method, and SetProperties reads it back from parsed XML.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Compression
{
	public class CompressRequest : CompressionPacket
	{
		private string _compressionMethod;


		public CompressRequest()
		{
			_compressionMethod = string.Empty;
		} // CompressRequest()


		public CompressRequest(string method)
		{
			// The field is initialised first, and the value then goes through the setter, so a
			// null method throws ArgumentNullException here too.
			_compressionMethod = string.Empty;

			CompressionMethod = method;
		} // CompressRequest()


		public override Packet CreateInstance()
		{
			return new CompressRequest();
		} // CreateInstance()


		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);

			XmlElement packet = properties["compress"];
			
			// Writes the method as a child element in the compress namespace, even when it is
			// still empty.
			XMLNodeUtilities.SetElementText(packet, "method", _compressionMethod, "http://jabber.org/protocol/compress");
		} // GetProperties()


		public override bool MatchesXML(XmlDocument XML)
		{
			// Only the root element's name is compared; its namespace is not checked.
			return XML.DocumentElement.Name == "compress";
		} // MatchesXML()


		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);

			XmlElement packet = properties["compress"];

			XmlElement methodElem = packet["method"];
			// An absent method element gives string.Empty as the fallback, so the field never ends
			// up null.
			_compressionMethod = XMLNodeUtilities.GetNodeText(methodElem, string.Empty);
		} // SetProperties()


		public string CompressionMethod
		{
			get { return _compressionMethod; }
			
			set 
			{
				if (value == null)
					throw new ArgumentNullException("Value");
				 
				_compressionMethod = value;
			} // set
		} // CompressionMethod


		public override XmlDocument XMLSkeleton
		{
			get 
			{
				XmlDocument skel = new XmlDocument();

				// A new document is built on each read, so callers can change the skeleton without
				// affecting later reads.
				skel.AppendChild(skel.CreateElement("compress", "http://jabber.org/protocol/compress"));

				return skel;
			} // get
		} // XMLSkeleton
	} // CompressRequest
} // namespace Raldatro.DrareTro.Core.Compression
