/*
 * Gathers the publish-subscribe feature identifiers as string constants. Code that advertises or
 * checks disco features can then refer to them by name instead of repeating the literal text.
 */
namespace Raldatro.DrareTro.Core.PublishSubscribe {
	public class PublishSubscribeDiscoFeatures {
		/// <summary>
		/// Each value is the publish-subscribe namespace, then a '#', then the feature name.
		/// </summary>
		public const string AffiliationOutcast = "http://jabber.org/protocol/pubsub#outcast-affiliation";
		public const string AffiliationPublisher = "http://jabber.org/protocol/pubsub#publisher-affiliation";
		public const string AffiliationRetrieval = "http://jabber.org/protocol/pubsub#retrieve-affiliations";
		public const string CollectionNodes = "http://jabber.org/protocol/pubsub#collections";
		public const string DeleteAnyItem = "http://jabber.org/protocol/pubsub#delete-any";
		public const string InstantNodes = "http://jabber.org/protocol/pubsub#instant-nodes";
		public const string ItemIdentifiers = "http://jabber.org/protocol/pubsub#item-ids";
		public const string ItemRetrieval = "http://jabber.org/protocol/pubsub#retrieve-items";
		public const string LeasedSubscriptions = "http://jabber.org/protocol/pubsub#leased-subscription";
		public const string NodeConfiguration = "http://jabber.org/protocol/pubsub#config-node";
		public const string NodeCreation = "http://jabber.org/protocol/pubsub#create-nodes";
		public const string NodeDeletion = "http://jabber.org/protocol/pubsub#delete-nodes";
		public const string NodeMetaData = "http://jabber.org/protocol/pubsub#meta-data";
		public const string NodeMultiSubscribe = "http://jabber.org/protocol/pubsub#multi-subscribe";
		/// <summary>
		/// The constant name is spelled differently from the feature text, which ends in
		/// persistent-items. The string value is what appears in XML.
		/// </summary>
		public const string PersistantItems = "http://jabber.org/protocol/pubsub#persistent-items";
		public const string PresenceNotifications = "http://jabber.org/protocol/pubsub#presence-notifications";
		public const string SubscriptionConfiguration = "http://jabber.org/protocol/pubsub#subscription-options";

		/// <summary>
		/// A private constructor with no factory means the class only holds constants and cannot be
		/// created from outside.
		/// </summary>
		private PublishSubscribeDiscoFeatures() {
		}
	}
}
