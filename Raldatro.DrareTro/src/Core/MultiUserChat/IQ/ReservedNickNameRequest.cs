/*
 * Asks for a disco#info query on node x-roomuser-item, with ReservedNickNameResponse as the reply
 * type. MatchesXML adds a check that the disco#info query names exactly that node, so other
 * disco#info requests do not match this type.
 */
using System;
using Raldatro.DrareTro.Base;
using System.Xml;
using Raldatro.DrareTro.Core.IQ.Disco;

namespace Raldatro.DrareTro.Core.MultiUserChat.IQ
{
	public class ReservedNickNameRequest
		:Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoRequest
	{
		public ReservedNickNameRequest()
			:base("x-roomuser-item", typeof(ReservedNickNameResponse))
		{}

		public ReservedNickNameRequest(JabberID To)
			:base(To, "x-roomuser-item", typeof(ReservedNickNameResponse))
		{}

		public ReservedNickNameRequest(JabberID To, JabberID From)
			:base(To, From, "x-roomuser-item", typeof(ReservedNickNameResponse))
		{}

		public override Packet CreateInstance()
		{
			return new ReservedNickNameRequest();
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			if(base.MatchesXML(XML))
			{
				XmlElement x_query =
					XMLNodeUtilities.GetElement(XML.DocumentElement, "query", "http://jabber.org/protocol/disco#info");

				// The comparison is ordinal and case-sensitive; a missing node attribute reads as
				// empty and fails.
				return x_query.GetAttribute("node").Equals("x-roomuser-item");
			}
			else
				return false;
		}
	}
}
