/*
 * Models the bare SASL abort element. Matching checks only the root's name and namespace, and the
 * skeleton is that single empty element, so the Get and SetProperties overrides add nothing beyond
 * SASLPacket.
 */
using System;
using System.Xml;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.SASL;

namespace Raldatro.DrareTro.Core.SASL
{
	/// <summary>
	/// http://www.xmppwiki.com/SASL_(Jabber)#The_.22abort.22_Element
	/// </summary>
	public sealed class SASLAbortRequest : SASLPacket
	{
		#region Factory Method...
		public override Packet CreateInstance()
		{
			return new SASLAbortRequest();
		}
		#endregion

		#region Methods...
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement root = XML.DocumentElement;
			// Name includes any prefix, so a prefixed abort element fails this check even in the
			// SASL namespace.
			return root.Name.Equals("abort") &&	root.NamespaceURI == "urn:ietf:params:xml:ns:xmpp-sasl";
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);
		}
		#endregion

		#region Properties...
		/// <value>Returns the basic XML skeleton of the packet.</value>
		public override XmlDocument XMLSkeleton
		{
			get
			{
				// A new document is built on every get, so callers can change it without affecting
				// other callers.
				XmlDocument XML = new XmlDocument();
				XML.AppendChild(XML.CreateElement("abort", "urn:ietf:params:xml:ns:xmpp-sasl"));
				return XML;
			}
		}
		#endregion
	}
}
