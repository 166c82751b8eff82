using System;

using Raldatro.Trace;
using Raldatro.DrareTro.Core.PublishSubscribe;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities
{
	/// <summary>
	/// Static class for retrieving subscription objects from the database
	/// </summary>
	[Traceable(TraceLevel.Warning)]
	public class SubscriptionFactory
	{
		/// <summary>
		/// Returns all subscriptions on a base node. The result is an empty collection when no rows
		/// come back or the reader is already closed.
		/// </summary>
		public static SubscriptionCollection GetSubscriptionsForNode(int nodeRecID)
		{
			SubscriptionCollection subscriptions = new SubscriptionCollection();
			System.Data.IDataReader reader = NodeSubscriptions.ReadNodeSubscriptionsByBaseNodeID(nodeRecID);
			try
			{
				if(!reader.IsClosed)
				{
					while(reader.Read())
					{
						Subscription subscription = Subscription.CreateFromDatareader(reader);
						subscriptions.Add(subscription);
					}
				}
			}
			finally
			{
				// The reader is disposed even if building a subscription throws, so the database
				// connection is released.
				reader.Dispose();
			}

			return subscriptions;
		}

		/// <summary>
		/// Creates a new subscription record
		/// </summary>
		/// <param name="baseNodeRecID">The record ID of the base node we are creating the subscription for</param>
		/// <param name="affiliate">The affiliate who is being subscribed</param>
		/// <param name="subscriptionType">The subscription state, can be pending or subscribed</param>
		/// <returns>The newly created subscription record</returns>
		public static Subscription CreateNewSubscription(int baseNodeRecID, Affiliate affiliate, PubSubSubscriptionStatesEnum subscriptionType)
		{
			// When the client gives no subscription ID, a new GUID string is used, so each
			// subscription still gets a distinct ID.
			string id = System.Guid.NewGuid().ToString();
			return CreateNewSubscription(baseNodeRecID, id, affiliate, subscriptionType);
		}

		/// <summary>
		/// Creates a new subscription record
		/// </summary>
		/// <param name="baseNodeRecID">The record ID of the base node we are creating the subscription for</param>
		/// <param name="subscriptionId">The subscription ID client provided ID</param>
		/// <param name="affiliate">The affiliate who is being subscribed</param>
		/// <param name="subscriptionType">The subscription state, can be pending or subscribed</param>
		/// <returns>The newly created subscription record</returns>
		public static Subscription CreateNewSubscription(int baseNodeRecID, string subscriptionId, Affiliate affiliate, PubSubSubscriptionStatesEnum subscriptionType)
		{
			return Subscription.CreateNew(baseNodeRecID, affiliate, subscriptionId, subscriptionType);
		}

		/// <summary>
		/// This method is used for the update of a subscription, however, be sure that you want to update, because this goes directly to the database and also updates the timestamp
		/// </summary>
		/// <param name="s">The object which contains the new changes</param>
		public static void UpdateSubscription(Subscription s)
		{
			// Writes every field, not just the changed ones. The object therefore has to carry the
			// full current state, including the record IDs and depth. The subscription state enum
			// is turned into its record ID before it is stored.
			NodeSubscriptions.UpdateNodeSubscription(s.SubscriptionRecID, s.BaseNodeRecID, s.AffiliateRecID, Subscription.SubscriptionTypeToSubscriptionTypeRecID(s.SubscriptionType), s.SubscriptionID, s.SubscriptionDepth);
		}
	}
}
