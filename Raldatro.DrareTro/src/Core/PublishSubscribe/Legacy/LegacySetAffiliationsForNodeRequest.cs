/*
 * Legacy set request that sends a node's list of affiliated entities. Callers fill
 * AffiliatedEntities; GetProperties writes them as entity elements into the element from
 * GetCustomNode after the base class has written its part, and SetProperties rebuilds the list
 * from that same element.
 */
using System.Xml;

using Raldatro.DrareTro.Core.PublishSubscribe.IQ;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.Legacy
{
	public class LegacySetAffiliationsForNodeRequest : PubsubIQSetPacketWithNodeBase
	{

		private LegacyAffiliatedEntityCollection _affiliations;


		public LegacySetAffiliationsForNodeRequest() : base("entities", "http://jabber.org/protocol/pubsub")
		{
			// Created in both constructors, so callers can add entities right after construction.
			_affiliations = new LegacyAffiliatedEntityCollection();
		}

		public LegacySetAffiliationsForNodeRequest(string nodeID, JabberID to) : base("entities", "http://jabber.org/protocol/pubsub", to)
		{
			_affiliations = new LegacyAffiliatedEntityCollection();

			this.NodeID=nodeID;
		}

		public LegacyAffiliatedEntityCollection AffiliatedEntities
		{
			get { return _affiliations; }
		}
		#region Message Bytes Routine

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);
			XmlElement node = GetCustomNode(properties);
			_affiliations.GetProperties(node);
		}
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);
			XmlElement node = GetCustomNode(properties);
			_affiliations.SetProperties(node);
		}
		#endregion

	}
}
