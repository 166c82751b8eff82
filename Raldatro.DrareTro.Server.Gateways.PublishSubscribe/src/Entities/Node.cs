/*
 * Holds the state and settings of a publish-subscribe node, with subclasses supplying whether it
 * is a leaf and its discovery identity. A node gets its settings either from a database row
 * through ConfigureBaseNodeFromDataReader or from SetDefaults when it is new. Its affiliations and
 * subscriptions are loaded lazily by BaseNodeRecID on first access, and the owner, publisher and
 * outcast lists are derived from the affiliations. Owner configuration makes a round trip through
 * data forms: GetOwnerConfigurationForm fills a copy of the domain's default form from the current
 * settings, and Configure applies a submitted copy back. BuildNodeInfoForm fills the domain's
 * metadata form for node information requests.
 */
using System;
using System.Data.Common;
using System.Data;
using Raldatro.DrareTro.Base;

using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.PublishSubscribe;
using Raldatro.DrareTro.Core.IQ.Disco;

using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore;

using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.PacketHandlers;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data;

using Raldatro.Trace;
using WConvert = Raldatro.DrareTro.Server.ServerCore.WConvert;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities
{	
	/// <summary>
	/// Serves as the pulic representation of a Node.
	/// </summary>
	
	[Serializable]
	[Traceable(TraceLevel.Verbose)]
	public abstract class Node
	{
		
		private const string TRACE_Category = "PubSub Node";

		#region privates
		private string _nodeName = String.Empty;
		/// <summary>
		/// Stays null until it is assigned through the NodeID property, for example by
		/// ConfigureBaseNodeFromDataReader.
		/// </summary>
		private string _nodeID = null;
		private string _nodeDescription = String.Empty;
		private string _language = String.Empty;
		private int _baseNodeRecID = 0;
		/// <summary>
		/// Both dates start as the construction time and are overwritten only when the node is
		/// loaded from a database row.
		/// </summary>
		private DateTime _creationDate = DateTime.Now;
		private DateTime _lastModifiedDate = DateTime.Now;
		private bool _justCreated = false;

		/// <summary>
		/// Lazy caches filled on first read of Affiliations and Subscriptions. Nothing in this
		/// class resets them, so later database changes are not seen by this instance.
		/// </summary>
		private AffiliationCollection _affiliations = null;
		private SubscriptionCollection _subscriptions = null;
		
		/// <summary>
		/// These three lists are built together by PopulateOwnersPublishersAndOutcasts from the
		/// cached affiliations, so they reflect the affiliations as they were on first use.
		/// </summary>
		JabberIDCollection _owners = null;
		JabberIDCollection _publishers = null;
		JabberIDCollection _outcasts = null;
		
		private bool _notifyConfig = false;
		private bool _notifyDelete = false;
		private bool _notifyRetract = false;

		private int _maxItems;
		
		private bool _allowSubscriptions;
		private PubSubNodeSubscriptionModelEnum _subscriptionModel;

		private PubSubNodePublicationModelEnum _publicationModel;
		private int _maxPayloadSizeInBytes;
		
		private bool _sendItemSubscribe = false;
		private bool _presenceBasedDelivery = false;

		private string _domain = String.Empty;
		
		/// <summary>
		/// An empty JabberID, not null, stands for "no approver" once SetDefaults or Configure has
		/// run. GetOwnerConfigurationForm handles both null and empty.
		/// </summary>
		private JabberID _currentSubscriptionApprover = null;
		/// <summary>
		/// Set only from the OwnerJID column when the node is loaded from a row. It is exposed as
		/// OwnerJID and written into the info form as the creator.
		/// </summary>
		private JabberID _createdBy = null;

		private static Type _myType = typeof(Node);
		#endregion


		#region delegates and events
		#endregion

		#region constructors & finalizers
		/// <summary>
		/// Only the domain is fixed here. Every other setting comes later from SetDefaults,
		/// ConfigureBaseNodeFromDataReader or Configure.
		/// </summary>
		public Node(string createdForDomain)
		{
			_domain = createdForDomain;
		}

		#endregion

		#region Properties


		public string Name
		{
			get{ return _nodeName;}
		}

    public string Description
    {
      get { return _nodeDescription; }
    }

    public string Language
    {
      get { return _language; }
    }

    public string Domain
    {
      get { return _domain; }
    }

    public abstract bool IsLeafNode { get; }

    public abstract DiscoveryInfoIdentity NodeDiscoIdentity { get; }
	
    /// <summary>
    /// Key for the lazy affiliation and subscription loads. It must be set before Affiliations or
    /// Subscriptions is first read, or the load runs for record id 0 and that result is cached.
    /// </summary>
    public int BaseNodeRecID
    {
        get { return _baseNodeRecID; }
        set { _baseNodeRecID = value; }
    }

    public string NodeID
    {
      get { return _nodeID; }
      set { _nodeID = value; }
    }

		/// <summary>
		/// Set to true by SetDefaults. Nothing else in this class reads or clears it.
		/// </summary>
		public bool JustCreated
    {
      get { return _justCreated; }
      set { _justCreated = value; }
    }


		//ConfigurationForm node instance properties

		public bool NotifyConfig 
		{
			get {return _notifyConfig;}
			set{_notifyConfig = value;}
		}

		public bool NotifyDelete 
		{
			get {return _notifyDelete;}
			set{_notifyDelete = value;}
		}

		public bool NotifyRetract 
		{
			get {return _notifyRetract;}
			set{_notifyRetract = value;}
		}

	

		public int MaxItems 
		{
			get {return _maxItems;}
			set{_maxItems = value;}
		}

		public bool AllowSubscriptions 
		{
			get {return _allowSubscriptions;}
			set{_allowSubscriptions = value;}
		}


		public PubSubNodeSubscriptionModelEnum SubscriptionModel 
		{
			get {return _subscriptionModel;}
			set{_subscriptionModel = value;}
		}

		

		public PubSubNodePublicationModelEnum PublicationModel 
		{
			get {return _publicationModel;}
			set{_publicationModel = value;}
		}

		
		public int MaxPayloadSizeInBytes
		{
			get {return _maxPayloadSizeInBytes;}
			set{_maxPayloadSizeInBytes = value;}
		}
		
		public bool SendItemSubscribe
		{
			get {return _sendItemSubscribe;}
			set{_sendItemSubscribe = value;}
		}


		public bool PresenceBasedDelivery
		{
			get {return _presenceBasedDelivery;}
			set{_presenceBasedDelivery = value;}
		}


		public JabberID CurrentSubscriptionApprover
		{
			get {return _currentSubscriptionApprover;}
			set{_currentSubscriptionApprover = value;}
		}



		/// <summary>
		/// Matches only by bare JID: it looks up jid.BareJID in the owners derived from owner-type
		/// affiliations, so the resource of the caller is ignored.
		/// </summary>
		public bool IsJIDOwner(JabberID jid)
		{

			if(Owners.Contains(jid.BareJID))
				return true;
			
			return false;
		}


		/// <summary>
		/// A stored subscription JID that has a resource must match the caller's full JID including
		/// resource. One stored without a resource matches any resource of the same bare JID. For
		/// example, a bare subscription to a@b matches a@b/phone, but a subscription to a@b/desk
		/// does not. Only a match whose state is subscribed counts, so pending or other states give
		/// false.
		/// </summary>
		public bool IsJIDSubscriber(JabberID jid)
		{
			foreach(Subscription s in Subscriptions)
			{
				bool match = false;
				if(s.JID.HasResource)
				{
					if(jid.Equals(s.JID, JabberID.JabberIDCompareEnum.JabberIDCompareWithResource))
						match = true;
				}
				else
				{
					if(jid.Equals(s.JID, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource))
						match = true;
				}


				if(match)
				{
					if(s.SubscriptionType == PubSubSubscriptionStatesEnum.subscribed)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Rebuilds all three lists from scratch in one pass over Affiliations. Affiliation types
		/// other than owner, publisher and outcast are skipped.
		/// </summary>
		private void PopulateOwnersPublishersAndOutcasts()
		{
			_owners = new JabberIDCollection();
			_publishers = new JabberIDCollection();
			_outcasts = new JabberIDCollection();

			AffiliationCollection affCollection = Affiliations;
			foreach(Affiliation a in affCollection)
			{
				switch(a.AffiliationType)
				{
					case(PubSubNodeAffiliationsEnum.owner): _owners.Add(a.Affiliate.JID); break;
					case(PubSubNodeAffiliationsEnum.publisher): _publishers.Add(a.Affiliate.JID); break;
					case(PubSubNodeAffiliationsEnum.outcast): _outcasts.Add(a.Affiliate.JID); break;
				}
			}

		}



		public JabberIDCollection Outcasts
		{
			get
			{
				if(_outcasts == null) //if it's null the others are too, and they will be initlaiized together
					PopulateOwnersPublishersAndOutcasts();
				
				return _outcasts;
			}
		}

		public JabberIDCollection Owners
		{
			get
			{
				if(_owners == null)
					PopulateOwnersPublishersAndOutcasts();
				
				return _owners;
			}
		}

		public JabberIDCollection Publishers
		{
			get
			{
				if(_publishers == null)
					PopulateOwnersPublishersAndOutcasts();
				
				return _publishers;
			}
		}

		public JabberID OwnerJID
		{
			get {return _createdBy;}
		}

		public DateTime CreatedOn
		{
			get{return _creationDate;}
		}
		
		public DateTime LastModifiedOn
		{
			get{return _lastModifiedDate;}
		}

		/// <summary>
		/// Loaded once from the database by BaseNodeRecID and cached for the life of this instance.
		/// </summary>
		public SubscriptionCollection Subscriptions
		{
			get
			{
				if(_subscriptions == null)
				{
					_subscriptions = SubscriptionFactory.GetSubscriptionsForNode(BaseNodeRecID);
				}
				
				return _subscriptions;
			}
		}

		/// <summary>
		/// Returns the first affiliation whose affiliate has the same bare JID as jid, ignoring
		/// resources, or null when the user has none.
		/// </summary>
		public Affiliation GetAffiliationForUser(JabberID jid)
		{
			foreach(Affiliation a in Affiliations)
			{
				if(a.Affiliate.JID.Equals(jid, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource))
					return a;
			}

			return null;
		}

		/// <summary>
		/// Loaded once through AffiliationFactory.GetAffiliationsForNode and cached, which also
		/// fixes the source of the Owners, Publishers and Outcasts lists.
		/// </summary>
		public AffiliationCollection Affiliations
		{
			get
			{
				if(_affiliations == null)
				{
					_affiliations = AffiliationFactory.GetAffiliationsForNode(BaseNodeRecID);
				}

				return _affiliations;
			}

		}

		/// <summary>
		/// Maps the publication model to and from the integer stored in the PublishModelID column:
		/// Subscribers is 101, OpenPublishing 102 and Publishers 103. Both directions throw
		/// ArgumentOutOfRangeException for anything else, so a row with an unmapped id fails to
		/// load.
		/// </summary>
		internal int PublicationModelID
		{
			get
			{
				switch(this.PublicationModel)
				{
					case(PubSubNodePublicationModelEnum.Subscribers):
						return 101;

					case(PubSubNodePublicationModelEnum.Publishers):
						return 103;

					case(PubSubNodePublicationModelEnum.OpenPublishing):
						return 102;

					default:
						throw new ArgumentOutOfRangeException("Unknown Enumertion Type for Publication Model: " + PublicationModel.ToString());
				}

			}
			set
			{
				if(value == 101) PublicationModel = PubSubNodePublicationModelEnum.Subscribers;
				else if(value == 103) PublicationModel = PubSubNodePublicationModelEnum.Publishers;
				else if(value == 102) PublicationModel = PubSubNodePublicationModelEnum.OpenPublishing;
				else throw new ArgumentOutOfRangeException("Unknown Publication Model ID: " + value);
				
			}
		}

		/// <summary>
		/// Maps the subscription model to and from the SubscriptionModelID column: Open is 101,
		/// Private 102 and WhiteList 103. Unlike PublicationModelID, the getter returns 0 for an
		/// unmapped model instead of throwing, while the setter still throws for an unknown id.
		/// </summary>
		internal int SubscriptionModelID
		{
			get
			{
				switch(SubscriptionModel)
				{
					case(PubSubNodeSubscriptionModelEnum.Private):
						return 102;
			
					case(PubSubNodeSubscriptionModelEnum.Open):
						return 101;

					case (PubSubNodeSubscriptionModelEnum.WhiteList):
						return 103;

					default:
						return 0;
				}
			}
			set
			{
				if(value == 102) SubscriptionModel = PubSubNodeSubscriptionModelEnum.Private;
				else if(value == 101) SubscriptionModel = PubSubNodeSubscriptionModelEnum.Open;
				else if(value == 103) SubscriptionModel = PubSubNodeSubscriptionModelEnum.WhiteList;
				else throw new ArgumentOutOfRangeException("Unknown Subscription Model ID: " + value);
			}
			
		}

		#endregion

		/// <summary>
		/// Parses the domain's default metadata form into a DataResult and fills its first item
		/// with this node's creation date, creator, description, language, publishers and title.
		/// The form must have at least one item, and each of these fields must have the type it is
		/// cast to, or the cast throws.
		/// </summary>
		public Raldatro.DrareTro.Core.Extensions.Data.Forms.DataResult BuildNodeInfoForm(PublishSubscribeDomainConfig domainConfig)
		{
			DataForm nodeSkelatalForm = domainConfig.DefaultNodeMetaData;
			DataResult di = DataResult.Parse(nodeSkelatalForm);

			DataItem firstItem = di.Items[0];
			TextSingleField crDate	= (TextSingleField)firstItem.Fields["pubsub#creation_date"]; crDate.Value = WConvert.ToJabberDate(CreatedOn);
			JIDSingleField creator	= (JIDSingleField)firstItem.Fields["pubsub#creator"]; creator.JabberIDValue = OwnerJID;
			TextSingleField nodeDesc = (TextSingleField)firstItem.Fields["pubsub#description"]; nodeDesc.StringValue = Description;
			TextSingleField nodeLang = (TextSingleField)firstItem.Fields["pubsub#language"]; nodeLang.StringValue = Language;
			// Publishers are taken from the publisher-type affiliations and cloned before being
			// added, so the form does not share JabberID instances with the cached affiliations.
			JIDMultiField publisher = (JIDMultiField)firstItem.Fields["pubsub#publisher"];
			foreach(Affiliation a in Affiliations)
			{
				if(a.AffiliationType == PubSubNodeAffiliationsEnum.publisher)
					publisher.Values.Add(a.Affiliate.JID.CloneAsJID());
			}
			TextSingleField title	= (TextSingleField)firstItem.Fields["pubsub#title"]; title.StringValue = Name;

			//since these fields are unknown in the DataForm it will be up to the packethandler for the nodeInfo request to choose which fields to send.

			return di;
		}

		/// <summary>
		/// Fills the node from the current row of an open reader, using the column names listed
		/// here. PublicationModelID and SubscriptionModelID go through their setters, so an
		/// unmapped id in either column throws ArgumentOutOfRangeException.
		/// </summary>
		internal virtual void ConfigureBaseNodeFromDataReader(IDataReader dr)
		{
			BaseNodeRecID = Convert.ToInt32(dr["BaseNodeID"]);
			NodeID = Convert.ToString(dr["NodeID"]);
			PublicationModelID = Convert.ToInt32(dr["PublishModelID"]);
			SubscriptionModelID = Convert.ToInt32(dr["SubscriptionModelID"]);
			NotifyConfig = Convert.ToBoolean(dr["NotifyConfig"]);
			NotifyDelete = Convert.ToBoolean(dr["NotifyDelete"]);
			NotifyRetract = Convert.ToBoolean(dr["NotifyRetract"]);
			PresenceBasedDelivery = Convert.ToBoolean(dr["PresenceBasedDelivery"]);
			SendItemSubscribe = Convert.ToBoolean(dr["SendItemsSubscribe"]);
			AllowSubscriptions = Convert.ToBoolean(dr["Subscribe"]);
			MaxItems = Convert.ToInt32(dr["MaxItems"]);
			MaxPayloadSizeInBytes = Convert.ToInt32(dr["MaxPayloadSize"]);
			// The owner and the two dates are written to the fields directly because their
			// properties have no setters.
			_createdBy = JabberID.Parse(Convert.ToString(dr["OwnerJID"]));
			_creationDate = Convert.ToDateTime(dr["CreatedDate"]);
			_lastModifiedDate = Convert.ToDateTime(dr["LastModifiedDate"]);
		}

		/// <summary>
		/// Returns an error in the event an error occurs.
		/// </summary>
		/// <param name="p"></param>
		/// <param name="config"></param>
		/// <param name="formFromOwner"></param>
		/// <param name="originalForm"></param>
		/// <returns></returns>
		internal virtual PacketException Configure(Packet p, PublishSubscribeGatewayConfig config, 
			PublishSubscribeDomainConfig domainConfig, DataSubmit formFromOwner, DataForm originalForm, bool instantNode, SessionManager sm)
		{
			// Works on a clone so the submission is merged without changing originalForm.
			// ParseSubmitForm then overlays the owner's submitted values on that copy.
			DataForm submitted = originalForm.CloneAsDataForm();

			submitted.ParseSubmitForm(formFromOwner);

			// Each setting is read in its own try block and is applied only if the merged form
			// contains that field. The first field whose value cannot be read or cast returns a
			// bad-request error. Settings applied by earlier blocks stay applied on the node.
			// Returning null means every present field was accepted.
			try{
				if(submitted.Fields.Contains("pubsub#current_approver"))
				{
					string owner = ((ListSingleField)submitted.Fields["pubsub#current_approver"]).StringValue;
					// An empty or missing approver value becomes an empty JabberID, matching what
					// GetOwnerConfigurationForm writes for a node with no approver.
					if(owner == null || owner.Equals(String.Empty))
						_currentSubscriptionApprover = new JabberID();
					else
						_currentSubscriptionApprover = JabberID.Parse(owner);
				}
			}catch(Exception ex)
			{
				string text = String.Format("The field '{0}' was not understood", "pubsub#current_approver");
				return new BadRequestPacketException(text, p, PacketExceptionActionTypeEnum.SendError);
			}


			try{
				if(submitted.Fields.Contains("pubsub#max_items"))
				{
					// Convert.ToInt32 throws on text such as "ten", which the catch below turns
					// into a bad-request error for this field.
					MaxItems = Convert.ToInt32(((TextSingleField)submitted.Fields["pubsub#max_items"]).Value);
				}
			}catch(Exception ex)
			{
				string text = String.Format("The field '{0}' was not understood", "pubsub#max_items");
				return new BadRequestPacketException(text, p, PacketExceptionActionTypeEnum.SendError);
			}

			try{
				if(submitted.Fields.Contains("pubsub#max_payload_size"))
				{
					MaxPayloadSizeInBytes = Convert.ToInt32(((TextSingleField)submitted.Fields["pubsub#max_payload_size"]).Value);
				}
			}catch(Exception ex)
			{
				string text = String.Format("The field '{0}' was not understood", "pubsub#max_payload_size");
				return new BadRequestPacketException(text, p, PacketExceptionActionTypeEnum.SendError);
			}

			try{
				if(submitted.Fields.Contains("pubsub#notify_config"))
				{
					NotifyConfig = ((BooleanField)submitted.Fields["pubsub#notify_config"]).BoolValue;
				}
			}catch(Exception ex)
			{
				string text = String.Format("The field '{0}' was not understood", "pubsub#notify_config");
				return new BadRequestPacketException(text, p, PacketExceptionActionTypeEnum.SendError);
			}

			try{
				if(submitted.Fields.Contains("pubsub#notify_delete"))
				{
					NotifyDelete = ((BooleanField)submitted.Fields["pubsub#notify_delete"]).BoolValue;
				}
			}catch(Exception ex)
			{
				string text = String.Format("The field '{0}' was not understood", "pubsub#notify_delete");
				return new BadRequestPacketException(text, p, PacketExceptionActionTypeEnum.SendError);
			}

			try{
				if(submitted.Fields.Contains("pubsub#notify_retract"))
				{
					NotifyRetract = ((BooleanField)submitted.Fields["pubsub#notify_retract"]).BoolValue;
				}
			}catch(Exception ex)
			{
				string text = String.Format("The field '{0}' was not understood", "pubsub#notify_retract");
				return new BadRequestPacketException(text, p, PacketExceptionActionTypeEnum.SendError);
			}

			try{
				if(submitted.Fields.Contains("pubsub#presence_based_delivery"))
				{
					PresenceBasedDelivery = ((BooleanField)submitted.Fields["pubsub#presence_based_delivery"]).BoolValue;
				}
			}catch(Exception ex)
			{
				string text = String.Format("The field '{0}' was not understood", "pubsub#presence_based_delivery");
				return new BadRequestPacketException(text, p, PacketExceptionActionTypeEnum.SendError);
			}

			try{
				if(submitted.Fields.Contains("pubsub#publish_model"))
				{
					// Text that Enumerations cannot parse as a publication model lands in the
					// catch and is reported as not understood.
					PublicationModel = Enumerations.ParseAsPublicationModel(((ListSingleField)submitted.Fields["pubsub#publish_model"]).StringValue);
				}
			}catch(Exception ex)
			{
				string text = String.Format("The field '{0}' was not understood", "pubsub#publish_model");
				return new BadRequestPacketException(text, p, PacketExceptionActionTypeEnum.SendError);
			}

			try{
				if(submitted.Fields.Contains("pubsub#send_item_subscribe"))
				{
					SendItemSubscribe = ((BooleanField)submitted.Fields["pubsub#send_item_subscribe"]).BoolValue;
				}
			}catch(Exception ex)
			{
				string text = String.Format("The field '{0}' was not understood", "pubsub#send_item_subscribe");
				return new BadRequestPacketException(text, p, PacketExceptionActionTypeEnum.SendError);
			}

			try{
				if(submitted.Fields.Contains("pubsub#subscribe"))
				{
					AllowSubscriptions = ((BooleanField)submitted.Fields["pubsub#subscribe"]).BoolValue;
				}
			}catch(Exception ex)
			{
				string text = String.Format("The field '{0}' was not understood", "pubsub#subscribe");
				return new BadRequestPacketException(text, p, PacketExceptionActionTypeEnum.SendError);
			}

			try{
				if(submitted.Fields.Contains("pubsub#subscription_model"))
				{
					// The parsed model is stored before the check below. When the value is not
					// Open, the node keeps that model while the caller receives a
					// feature-not-implemented error. That return happens inside the try, so it is
					// not replaced by the bad-request catch.
					SubscriptionModel = Enumerations.ParseAsSubscriptionModel(((ListSingleField)submitted.Fields["pubsub#subscription_model"]).StringValue);
					
					if(SubscriptionModel != PubSubNodeSubscriptionModelEnum.Open)
					{
						string text = String.Format("Only Open subscriptions are supported");
						return new FeatureNotImplementedPacketException(text, p, PacketExceptionActionTypeEnum.SendError);
					}

				}
			}catch(Exception ex)
			{
				string text = String.Format("The field '{0}' was not understood", "pubsub#subscription_model");
				return new BadRequestPacketException(text, p, PacketExceptionActionTypeEnum.SendError);
			}

			// Null signals success, and the caller is expected to persist the new settings.
			return null;
		}//method Configure

		/// <summary>
		/// Settings for a newly created node: subscriptions allowed and Open, publishers-only
		/// publishing, up to 10 items, payloads up to 65535 bytes, all notifications and
		/// presence-based delivery off, and no approver. It also marks the node as just created.
		/// </summary>
		public virtual void SetDefaults()
		{
			AllowSubscriptions = true;
			CurrentSubscriptionApprover = new JabberID();
			JustCreated = true;
			MaxItems = 10;
			MaxPayloadSizeInBytes = 65535;
			NotifyConfig = false;
			NotifyDelete = false;
			NotifyRetract = false;
			PresenceBasedDelivery = false;
			PublicationModel = PubSubNodePublicationModelEnum.Publishers;
			SendItemSubscribe = false;
			SubscriptionModel = PubSubNodeSubscriptionModelEnum.Open;
		}

		/// <summary>
		/// Gets an owner configuration form based upon the config provided.
		/// </summary>
		/// <param name="config"></param>
		/// <returns></returns>
		internal virtual DataForm GetOwnerConfigurationForm(PublishSubscribeGatewayConfig config, PublishSubscribeDomainConfig domainConfig)
		{
			// Starts from a clone of the domain's default configuration form and overwrites only
			// the fields that form contains. The field names match those Configure reads back.
			DataForm form = domainConfig.DefaultNodeConfig.CloneAsDataForm();


			if(form.Fields.Contains("pubsub#current_approver"))
			{
				// Both null and empty approvers are shown as an empty string, which Configure
				// turns back into an empty JabberID.
				if( CurrentSubscriptionApprover == null || CurrentSubscriptionApprover.IsEmpty)
					form.Fields["pubsub#current_approver"].Value = String.Empty;
				else
					form.Fields["pubsub#current_approver"].Value = CurrentSubscriptionApprover.ToString();
			}

			if(form.Fields.Contains("pubsub#max_items"))
			{
				form.Fields["pubsub#max_items"].Value = MaxItems;
			}

			if(form.Fields.Contains("pubsub#max_payload_size"))
			{
				form.Fields["pubsub#max_payload_size"].Value = MaxPayloadSizeInBytes;
			}

			if(form.Fields.Contains("pubsub#notify_config"))
			{
				form.Fields["pubsub#notify_config"].Value = NotifyConfig;
			}

			if(form.Fields.Contains("pubsub#notify_delete"))
			{
				form.Fields["pubsub#notify_delete"].Value = NotifyDelete;
			}

			if(form.Fields.Contains("pubsub#notify_retract"))
			{
				form.Fields["pubsub#notify_retract"].Value = NotifyRetract;
			}

			if(form.Fields.Contains("pubsub#presence_based_delivery"))
			{
				form.Fields["pubsub#presence_based_delivery"].Value = PresenceBasedDelivery;
			}

			if(form.Fields.Contains("pubsub#publish_model"))
			{
				// Enum-valued settings are written as their string forms, which Configure parses
				// back with the matching Enumerations methods.
				form.Fields["pubsub#publish_model"].Value = Enumerations.PublicationModelAsString(PublicationModel);
			}

			if(form.Fields.Contains("pubsub#send_item_subscribe"))
			{
				form.Fields["pubsub#send_item_subscribe"].Value = SendItemSubscribe;
			}

			if(form.Fields.Contains("pubsub#subscribe"))
			{
				form.Fields["pubsub#subscribe"].Value = AllowSubscriptions;
			}

			if(form.Fields.Contains("pubsub#subscription_model"))
			{
				form.Fields["pubsub#subscription_model"].Value = Enumerations.SubscriptionModelAsString(SubscriptionModel);
			}

			return form;
		}



	}//class Node
}//namespace
