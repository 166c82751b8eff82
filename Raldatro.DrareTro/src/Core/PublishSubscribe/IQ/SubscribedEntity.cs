/*
 * Holds one pubsub subscription (node, subscriber JID, state and subscription id) and copies it to
 * and from the attributes of an XML element. GetProperties writes node, jid, subscription and
 * subid only when the value is present, so a null, empty or None field leaves its attribute out.
 * SetProperties reads the same attributes back but overwrites a field only when its attribute is
 * non-empty, so fields absent from the XML keep the values the object already had.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	public class SubscribedEntity
	{

		public SubscribedEntity()
		{
            // Marks the state as unset so GetProperties omits the subscription attribute; the
            // other properties stay null and are omitted too.
            SubscriptionState = PubSubSubscriptionStatesEnum.None;
		}

		public SubscribedEntity(string nodeID, JabberID subscriber, PubSubSubscriptionStatesEnum state, string subID)
		{
			// Save the state info
			//
			SubscriberJID	= subscriber;
			NodeID			= nodeID;
			SubscriptionState			= state;
			SubscriptionID	= subID;
		}

		#region Public Properties

		public string NodeID { get; set; }

		public JabberID SubscriberJID { get; set; }

		/// <summary>
		/// Unique identifier for the subscription
		/// </summary>
		public string SubscriptionID { get; set; }

		public PubSubSubscriptionStatesEnum SubscriptionState { get; set; }

		#endregion

		#region public methods

		public void GetProperties(XmlElement properties)
		{
			// subscription
			//
			if(NodeID != null && !NodeID.Equals(string.Empty))
			{
				properties.SetAttribute("node",NodeID);
			}
			if(SubscriberJID != null)
			{
				properties.SetAttribute("jid",SubscriberJID.ToString());
			}
			if(SubscriptionState != PubSubSubscriptionStatesEnum.None )
			{
				properties.SetAttribute("subscription", Enumerations.SubscriptionStateAsString(SubscriptionState));
			}
			if(SubscriptionID != null && !SubscriptionID.Equals(string.Empty))
			{
				properties.SetAttribute("subid",SubscriptionID);
			}
		}

		/// <summary>
		/// No field is reset first, so calling this on a reused object merges the element's
		/// attributes over the existing values.
		/// </summary>
		public void SetProperties(XmlElement properties)
		{
			// subscription
			string val = properties.GetAttribute("node");
			if(val != null && !val.Equals(string.Empty))
			{
				NodeID = val;
			}

			val = properties.GetAttribute("jid");
			if(val != null && !val.Equals(string.Empty))
			{
				SubscriberJID = new JabberID(val);
			}
			val = properties.GetAttribute("subscription");
			if(val != null && !val.Equals(string.Empty))
			{
				SubscriptionState = Enumerations.ParseAsSubscriptionState(val);
			}
			val = properties.GetAttribute("subid");
			if(val != null && !val.Equals(string.Empty))
			{
				SubscriptionID = val;
			}
		}
		#endregion
	}
}
