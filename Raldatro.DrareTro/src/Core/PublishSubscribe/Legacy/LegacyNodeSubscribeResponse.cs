/*
 * Reply to a legacy subscribe request that carries a single affiliated entity. It wraps that
 * entity in a temporary LegacyAffiliatedEntityCollection to write one entity element, and on input
 * it keeps the first entity parsed.
 */
using System.Xml;

using Raldatro.DrareTro.Core.PublishSubscribe.IQ;


namespace Raldatro.DrareTro.Core.PublishSubscribe.Legacy
{
	/// <summary>
	/// Returns inf about the status of the subscription to the resource node 
	/// and registers the unique subscription ID.
	/// </summary>
	public class LegacyNodeSubscribeResponse : PubSubIQResultPacketBase
	{
		private LegacyAffiliatedEntity _affiliatedEntity;

		public LegacyNodeSubscribeResponse():base("http://jabber.org/protocol/pubsub")
		{

			_affiliatedEntity=new LegacyAffiliatedEntity();
		}

		public LegacyNodeSubscribeResponse(NodeSubscribeRequest p) : base(p,false)
		{
			_affiliatedEntity=new LegacyAffiliatedEntity();
		}
		#region Public Properties

		public LegacyAffiliatedEntity Affiliation
		{
			get
			{
				return this._affiliatedEntity;
			}
		}

		#endregion

		#region Packet Overridables

		public override void	GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);

			LegacyAffiliatedEntityCollection collection = new LegacyAffiliatedEntityCollection();

			collection.Add (this._affiliatedEntity);
			collection.GetProperties(GetPubSubNode(properties));
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			if(!base.MatchesXML (XML))
			{
				return false;
			}

			// The packet matches only if the pubsub element has an entity child in the pubsub
			// namespace.
			return GetPubSubNode(XML)["entity","http://jabber.org/protocol/pubsub"] != null;
		}

		public override void	SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);

			LegacyAffiliatedEntityCollection collection = new LegacyAffiliatedEntityCollection();
		
			collection.SetProperties(GetPubSubNode(properties));

			// Take the first one...
			//
			foreach(LegacyAffiliatedEntity entity in collection)
			{
				// If the XML has no entity element the loop does not run, and the entity created
				// by the constructor is kept.
				_affiliatedEntity=entity;
				break;
			}
		}
		#endregion
	}
}
