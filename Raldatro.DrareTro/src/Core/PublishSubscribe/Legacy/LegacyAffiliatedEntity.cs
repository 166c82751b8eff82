/*
 * Describes one entity's affiliation and subscription on a node in the legacy pubsub format, and
 * maps it to and from the attributes of an entity element. Two flags record whether an affiliation
 * or a subscription is present, and they decide which attributes GetProperties writes.
 * SetProperties and the constructor both start from Clear, so a read never keeps earlier values.
 * Clone gives callers an independent copy they can keep or change.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.Legacy
{
	#region Helper classes
	public class LegacyAffiliatedEntity:ICloneable
	{
		private PubSubNodeAffiliationsEnum	_affiliation = PubSubNodeAffiliationsEnum.None;
		/// <summary>
		/// Set by the Affiliation setter or by SetProperties; GetProperties writes the affiliation
		/// attribute only when this is true.
		/// </summary>
		private bool				_hasAffiliation= false;
		/// <summary>
		/// Set by the SubscriptionId setter but not by the Subscription setter, so assigning only
		/// Subscription leaves both subscription and subid out of the XML.
		/// </summary>
		private bool				_hasSubscription = false;
		/// <summary>
		/// Starts as an empty JabberID rather than null, so GetProperties writes a jid attribute
		/// unless JID has been set to null.
		/// </summary>
		private JabberID			_jid =new JabberID();
		private string				_nodeID=string.Empty;
		private PubSubSubscriptionStatesEnum				_subscription= PubSubSubscriptionStatesEnum.None;
		private string						_subscriptionID= string.Empty;

		public LegacyAffiliatedEntity()
		{
			this.Clear();
		}

		public PubSubNodeAffiliationsEnum Affiliation
		{
			get
			{
				return _affiliation;
			}
			set
			{
				_hasAffiliation=true;
				_affiliation=value; 
			}
		}

		public bool HasAffiliation
		{
			get
			{
				return _hasAffiliation;
			}
			set
			{
				_hasAffiliation=value;
			}
		}

		public bool HasSubscription
		{
			get
			{
				return _hasSubscription;
			}
			set
			{
				_hasSubscription=value;
			}
		}

		public JabberID JID
		{
			get
			{
				return _jid;
			}
			set
			{
				_jid=value;
			}
		}

		public string NodeID
		{
			get
			{
				return _nodeID;
			}
			set
			{
				_nodeID=value;
			}
		}

		public PubSubSubscriptionStatesEnum	Subscription
		{
			get
			{
				return _subscription;
			}
			set
			{
				_subscription=value;
			}
		}

		public string SubscriptionId
		{
			get
			{
				return _subscriptionID;
			}
			set
			{
				_hasSubscription=true;
				_subscriptionID=value;
			}
		}

		public void	Clear()
		{
			_jid				= new JabberID();
			_hasAffiliation		= false;
			_hasSubscription	= false;
			_subscriptionID		= string.Empty;
			_nodeID				= string.Empty;
			_affiliation		= PubSubNodeAffiliationsEnum.None;
			_subscription		= PubSubSubscriptionStatesEnum.None;
		}

		#region public methods
		public object Clone()
		{
			LegacyAffiliatedEntity newEntity= new LegacyAffiliatedEntity();

			// The JID is cloned and the strings copied, so the new entity shares no reference-type
			// field with this one.
			newEntity._jid				=	this._jid.CloneAsJID();
			newEntity._hasAffiliation	=	this._hasAffiliation;
			newEntity._hasSubscription	=	this._hasSubscription;
			newEntity._subscriptionID	=	string.Copy(_subscriptionID);
			newEntity._nodeID			=	string.Copy(_nodeID);
			newEntity._affiliation		=	this._affiliation;
			newEntity._subscription		=	this._subscription;
			

			return newEntity;
		}

		public LegacyAffiliatedEntity CloneAsAffiliatedEntity()
		{
			return (LegacyAffiliatedEntity) this.Clone();
		}

		public void GetProperties(XmlElement properties)
		{
			if(JID!=null)
				properties.SetAttribute("jid",this.JID.ToString());
			if(this.HasAffiliation)
				properties.SetAttribute("affiliation",Enumerations.AffiliationAsString(this.Affiliation));
			if(this.HasSubscription)
			{
				properties.SetAttribute("subscription",Enumerations.SubscriptionStateAsString(this.Subscription));
				// subid is written whenever a subscription is, as an empty string if no id was
				// set.
				properties.SetAttribute("subid",this.SubscriptionId);
			}
			if(this.NodeID!=null && !this.NodeID.Equals(string.Empty))
				properties.SetAttribute("node",this.NodeID);
		}

		public void SetProperties(XmlElement properties)
		{
			this.Clear();

			if(properties.HasAttribute("jid"))
				this.JID=JabberID.Parse(properties.GetAttribute("jid"));
			if(properties.HasAttribute("affiliation"))
			{
				this._hasAffiliation	= true;
				this._affiliation		= Enumerations.ParseAsAffiliation(properties.GetAttribute("affiliation"));
			}
			if(properties.HasAttribute("subscription"))
			{
				this._hasSubscription	= true;
				this._subscription		= Enumerations.ParseAsSubscriptionState(properties.GetAttribute("subscription"));
			}
			// subid is stored in the field directly and does not raise _hasSubscription; only a
			// subscription attribute makes both reappear on output.
			if(properties.HasAttribute("subid"))
			{
				this._subscriptionID = properties.GetAttribute("subid");
			}
			if(properties.HasAttribute("node"))
			{
				this._nodeID = properties.GetAttribute("node");
			}


		}
		#endregion
	}
	#endregion
}
