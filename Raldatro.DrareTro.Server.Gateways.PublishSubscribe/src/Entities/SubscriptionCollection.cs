/*
 * Typed list of Subscription objects whose lookups and Add each lock List.SyncRoot while scanning
 * or adding. JID lookups let the stored item's JID pick the comparison: an item whose JID has a
 * resource is matched with JabberIDCompareWithResource, and any other item with
 * JabberIDCompareNoResource. Affiliate lookups match AffiliateRecID against Affiliate.AffiliateId,
 * and every selector returns the first match in list order.
 */
using System;
using System.Collections;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities {
	[Traceable(TraceLevel.Error)]
	public class SubscriptionCollection : System.Collections.CollectionBase {

		#region Subscription selectors

		public bool Contains( JabberID jid ) {
			lock ( List.SyncRoot ) {
				foreach( Subscription item in List ) {
					if ( item.JID.HasResource )  {
						if ( item.JID.Equals( jid, JabberID.JabberIDCompareEnum.JabberIDCompareWithResource ) ) {
							return true;
						}
					}
					else if ( item.JID.Equals( jid, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource ) ) {
						return true;
					}
				}
				return false;
			}
		}

		public bool Contains( Affiliate a ) {
			lock ( List.SyncRoot ) {
				foreach( Subscription item in List ) {
					if ( item.AffiliateRecID == a.AffiliateId ) {
						return true;
					}
				}
				return false;
			}
		}
				
		public Subscription Item( JabberID jid ) {		
			lock ( List.SyncRoot ) {
				foreach( Subscription item in List ) {
					if ( item.JID.HasResource ) {
						if ( item.JID.Equals( jid, JabberID.JabberIDCompareEnum.JabberIDCompareWithResource ) ) {
							return item;
						}
					}
					else {
						if ( item.JID.Equals( jid, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource ) ) {
							return item;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// The first item whose SubscriptionID equals subscriptionID settles the result: if its JID
		/// fails the comparison, the method returns null without examining later items.
		/// </summary>
		public Subscription Item( JabberID jid, string subscriptionID ) {
			lock ( List.SyncRoot ) {
				foreach( Subscription item in List ) {
					if ( item.SubscriptionID.Equals( subscriptionID ) ) {
						if ( item.JID.HasResource ) {
							if ( item.JID.Equals( jid, JabberID.JabberIDCompareEnum.JabberIDCompareWithResource ) ) {
								return item;
							}
							return null;
						}
						else {
							if ( item.JID.Equals( jid, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource ) ) {
								return item;
							}
							return null;
						}					
					}
				}
				return null;
			}
		}

		public Subscription Item( Affiliate a ) {
			lock ( List.SyncRoot ) {
				foreach( Subscription item in List ) {
					if ( item.AffiliateRecID == a.AffiliateId ) {
						return item;
					}
				}
				return null;
			}
		}
		
		#endregion

		#region Add Subscription to Collection
		public void Add(Subscription s) {
			lock( List.SyncRoot ) {
				List.Add(s);
			}
		}
		#endregion
	}
}
