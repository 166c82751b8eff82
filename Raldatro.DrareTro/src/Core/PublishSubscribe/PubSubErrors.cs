using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.PublishSubscribe
{
	/// <summary>
	/// This is a class for error codes defined
	/// in XEP-0060
	/// </summary>
	public class PubSubErrors
	{
		/// <summary>
		/// http://jabber.org/protocol/pubsub#errors
		/// </summary>
		public const string XmlNamespace = "http://jabber.org/protocol/pubsub#errors";

		// add these for use by the various packets catching the errors
		/// <summary>
		/// invalid-options
		/// </summary>
		public const string InvalidOptions = "invalid-options";
		/// <summary>
		/// node-not-configurable
		/// </summary>
		public const string NodeNotConfigurable = "node-not-configurable";
		/// <summary>
		/// not-subscribed
		/// </summary>
		public const string NotSubscribed = "not-subscribed";
		/// <summary>
		/// persistence-unavailable
		/// </summary>
		public const string PresistenceUnavailable = "persistence-unavailable";
		/// <summary>
		/// subscription-option-unavailable
		/// </summary>
		public const string SubscriptionOptionUnavailable = "subscription-options-unavailable";

		/// <summary>
		/// Constructor for the PubSubErrors class
		/// </summary>
		public PubSubErrors()
		{
		}
	}
}
