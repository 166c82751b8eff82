/*
 * A node type that always reports itself as non-leaf and identifies itself to service discovery
 * with the pub-sub collection category.
 */
using System;
using Raldatro.Trace;
using Raldatro.DrareTro.Core.IQ.Disco;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities
{
	[Traceable(TraceLevel.Medium)]
	[Serializable()]
	public class CollectionNode : Node
	{
		public CollectionNode(string createdForDomain)
			: base(createdForDomain)
		{
		}

		//CollectionNodes don't really hold any data..
		public int CollectionNodeRecID {get{return 0;}}

		#region ClassThings
		public override bool IsLeafNode
		{
			get{return false;}
		}

		/// <summary>
		/// A new identity object is built on each read.
		/// </summary>
		public override DiscoveryInfoIdentity NodeDiscoIdentity
		{
			get
			{
				return new DiscoveryInfoIdentity(RegisteredDiscoCategories.PubSub_CollectionNode);
			}
		}
		#endregion
	}
}
