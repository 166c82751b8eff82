/*
 * Reply that carries a node's affiliated entities in the legacy format. After the base class has
 * handled its part of the packet, the entity list is written into, or rebuilt from, the element
 * returned by GetCustomNode.
 */
using System.Xml;

using Raldatro.DrareTro.Core.PublishSubscribe.IQ;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.Legacy
{
	public class LegacyGetAffiliationsForNodeResponse : PubSubIQResultPacketWithNodeBase
	{
		private LegacyAffiliatedEntityCollection _affiliations;

		public LegacyGetAffiliationsForNodeResponse() : base("http://jabber.org/protocol/pubsub", "entities")
		{
			// Both constructors create an empty collection, so AffiliatedEntities is never null on
			// a new object.
			_affiliations = new LegacyAffiliatedEntityCollection();
		}

		public LegacyGetAffiliationsForNodeResponse(LegacyGetAffiliationsForNodeRequest request) : base(request)
		{
			_affiliations = new LegacyAffiliatedEntityCollection();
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
