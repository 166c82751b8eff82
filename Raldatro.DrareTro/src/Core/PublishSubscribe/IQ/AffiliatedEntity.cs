/*
 * Holds one entity's pubsub relationship to a node — JID, affiliation, subscription state,
 * subscription id and node id — and maps it to and from the attributes of an XML element. The
 * HasAffiliation and HasSubscription flags decide which attributes GetProperties writes.
 * SetProperties first calls Clear, so any attribute missing from the input falls back to its
 * default. Clone makes a field-by-field copy, cloning the JID.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.PublishSubscribe.IQ; //for Enumerations

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	/// <summary>
	/// 
	/// </summary>
	public class AffiliatedEntity : ICloneable
	{
		/// <summary>
		/// These flags are set to true by the Affiliation and SubscriptionId setters and by
		/// SetProperties. The Subscription setter does not change them.
		/// </summary>
		private bool _hasAffiliation = false;
		private bool _hasSubscription = false;
		private PubSubNodeAffiliationsEnum _affiliation = PubSubNodeAffiliationsEnum.None;
		private JabberID _jid = new JabberID();
		private string _nodeID = string.Empty;
		private PubSubSubscriptionStatesEnum _subscription = PubSubSubscriptionStatesEnum.None;
		private string _subscriptionID = string.Empty;
	
		/// <summary>
		/// 
		/// </summary>
		public AffiliatedEntity()
		{
			this.Clear();
		}

		#region Methods
		/// <summary>
		/// 
		/// </summary>
		public void Clear()
		{
			_jid = new JabberID();
	
			_hasAffiliation = false;
			_hasSubscription = false;
	
			_subscriptionID = string.Empty;
			_nodeID = string.Empty;

			_affiliation = PubSubNodeAffiliationsEnum.None;
			_subscription = PubSubSubscriptionStatesEnum.None;
	}

		/// <summary>
		/// Creates a copy of this AffiliatedEntity.
		/// </summary>
		/// <returns>A copy of this AffiliatedEntity.</returns>
		public object Clone()
		{
			AffiliatedEntity entity = new AffiliatedEntity();
			// The JID is cloned through CloneAsJID, so the copy does not share the JID object with
			// the original.
			entity._jid = this._jid.CloneAsJID();
			entity._hasAffiliation = this._hasAffiliation;
			entity._hasSubscription = this._hasSubscription;

			// string.Copy creates new string instances equal to the original values.
			entity._subscriptionID = string.Copy(this._subscriptionID);
			entity._nodeID = string.Copy(this._nodeID);
			entity._affiliation = this._affiliation;
			entity._subscription = this._subscription;

			return entity;
		}

		/// <summary>
		/// Creates a copy of this AffiliatedEntity.
		/// </summary>
		/// <returns>A copy of this AffiliatedEntity.</returns>
		public AffiliatedEntity CloneAsAffiliatedEntity()
		{
			return (AffiliatedEntity)this.Clone();
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="properties"></param>
		public void GetProperties(XmlElement properties)
		{
			// Clear assigns a new JabberID, so JID is null only if it was set to null explicitly.
			// A jid attribute is written in every other case.
			if (this.JID != null)
			{
				properties.SetAttribute("jid", this.JID.ToString());
			}
			if (this.HasAffiliation)
			{
				properties.SetAttribute("affiliation", Enumerations.AffiliationAsString(this.Affiliation));
			}
			// subid is written whenever HasSubscription is true, even if SubscriptionId is empty.
			// Setting SubscriptionId therefore also causes the subscription attribute to be
			// emitted.
			if (this.HasSubscription)
			{
				properties.SetAttribute("subscription", Enumerations.SubscriptionStateAsString(this.Subscription));
				properties.SetAttribute("subid", this.SubscriptionId);
			}
			// The node attribute is left out for both a null and an empty NodeID.
			if (this.NodeID != null && !this.NodeID.Equals(string.Empty))
			{
				properties.SetAttribute("node", this.NodeID);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="properties"></param>
		public void SetProperties(XmlElement properties)
		{
			this.Clear();

			if (properties.HasAttribute("jid"))
			{
				this.JID = JabberID.Parse(properties.GetAttribute("jid"));
			}
			if (properties.HasAttribute("affiliation"))
			{
				this._hasAffiliation = true;
				this._affiliation = Enumerations.ParseAsAffiliation(properties.GetAttribute("affiliation"));
			}
			if (properties.HasAttribute("subscription"))
			{
				this._hasSubscription = true;
				this._subscription = Enumerations.ParseAsSubscriptionState(properties.GetAttribute("subscription"));
			}
			// The field is assigned directly, so a subid attribute on its own does not set
			// _hasSubscription the way the SubscriptionId setter would.
			if (properties.HasAttribute("subid"))
			{
				this._subscriptionID = properties.GetAttribute("subid");
			}
			if (properties.HasAttribute("node"))
			{
				this._nodeID = properties.GetAttribute("node");
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// 
		/// </summary>
		public PubSubNodeAffiliationsEnum Affiliation
		{
			get
			{
				return _affiliation;
			}
			set
			{
				// Assigning any value, including None, marks the affiliation as present, so it
				// will be written out.
				this._hasAffiliation = true;
				this._affiliation = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public bool HasAffiliation
		{
			get
			{
				return _hasAffiliation;
			}
			set
			{
				_hasAffiliation = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public bool HasSubscription
		{
			get
			{
				return _hasSubscription;
			}
			set
			{
				_hasSubscription = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public JabberID JID
		{
			get
			{
				return _jid;
			}
			set
			{
				_jid = value;
			}
		}
	
		/// <summary>
		/// 
		/// </summary>
		public string NodeID
		{
			get
			{
				return _nodeID;
			}
			set
			{
				_nodeID = value;
			}
		}
	
		/// <summary>
		/// 
		/// </summary>
		public PubSubSubscriptionStatesEnum Subscription
		{
			get
			{
				return _subscription;
			}
			set
			{
				// Unlike Affiliation, this setter leaves HasSubscription unchanged; callers set
				// that flag separately when they need the attribute written.
				_subscription = value;
			}
		}
	
		/// <summary>
		/// 
		/// </summary>
		public string SubscriptionId
		{
			get
			{
				return _subscriptionID;
			}
			set
			{
				this._hasSubscription = true;
				this._subscriptionID = value;
			}
		}
		#endregion
	}
}
