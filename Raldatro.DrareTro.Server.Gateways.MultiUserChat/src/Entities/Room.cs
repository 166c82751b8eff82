using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;
using Raldatro.DrareTro.Core.MultiUserChat.Presence;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities
{
	[Traceable(TraceLevel.Blurt)]
	[Serializable]
	public partial class Room
	{
		// ================================
		// Constants
		// ================================		
		private const string DEFAULT_DESC = "Conference Room";
		private const string TRACE_CATEGORY = "MUC Rooms";
		
		// ================================
		// Privates
		// ================================	

		private int _roomID;		
	
		private bool _moderated;
		private bool _anonymous;
		private bool _semiAnonymous;
		private bool _public;
		private bool _persistent;
		private bool _membersOnly;
		private bool _passwordProtected;

		private string _password;
		private string _subject;
		private JabberID _subjectChangedBy;

		private JabberID _jid;
		private JabberID _serviceJID;
		private string _name;
		private bool _locked;
		private string _description;

		private AffiliateDictionary _affiliates;
		private OccupantDictionary _occupants;

		private bool _destroyed;
		
		// ================================
		// Properties
		// ================================	
		
		//
		// room settings - not in new xep
		//
		private int _messageHistorySize;
		private bool _allowChangeSubject;
		private bool _allowInvites;
		private int _maxUsers;
		private string _broadcastRoles;
		private bool _continued;
		private bool _allowRegistration;
		private bool _requireAdminRegistrationApproval;
		private bool _broadcastModerator;
		private bool _broadcastParticipant;
		private bool _broadcastVisitor;

		// transient properties
		private bool _justCreated;
		/// <summary>
		/// Starts dirty so the first BroadcastPresenceFrom* read parses _broadcastRoles. Every
		/// BroadcastRoles set marks it dirty again.
		/// </summary>
		private bool _broadcastRolesDirty = true;

		// controls what language the server sends back for
		// the owner's configuration form for the MUC
		private CultureInfo _culture;

		public Room()
		{
			_jid = new JabberID();
			_serviceJID = new JabberID();
			_subjectChangedBy = new JabberID();
			_destroyed = false;
			_culture = (CultureInfo) Packet.DefaultCulture.Clone();
		}

		public Room(int roomRoomID, CultureInfo roomCulture, bool roomModerated, bool roomAnonymous, bool roomSemiAnonymous, bool roomPublic, bool roomPersistent, bool roomMembersOnly, bool roomPasswordProtected, string roomPassword, string roomSubject, JabberID roomSubjectChangedBy, JabberID roomJID, JabberID roomServiceJID, string roomName, bool roomLocked, string roomDescription, bool roomDestroyed, AffiliateDictionary roomAffiliates, OccupantDictionary roomOccupants)
			: this(roomRoomID, roomCulture, roomModerated, roomAnonymous, roomSemiAnonymous, roomPublic, roomPersistent, roomMembersOnly, roomPasswordProtected, roomPassword, roomSubject, roomSubjectChangedBy, roomJID, roomServiceJID, roomName, roomLocked, roomDescription, roomDestroyed)
		{
			_affiliates = roomAffiliates;
			_occupants = roomOccupants;
		}

		public Room(int roomRoomID, CultureInfo roomCulture, bool roomModerated, bool roomAnonymous, bool roomSemiAnonymous, bool roomPublic, bool roomPersistent, bool roomMembersOnly, bool roomPasswordProtected, string roomPassword, string roomSubject, JabberID roomSubjectChangedBy, JabberID roomJID, JabberID roomServiceJID, string roomName, bool roomLocked, string roomDescription, bool roomDestroyed)
		{
			_roomID = roomRoomID;
			_culture = roomCulture;
			_moderated = roomModerated;
			_anonymous = roomAnonymous;
			_semiAnonymous = roomSemiAnonymous;
			_public = roomPublic;
			_persistent = roomPersistent;
			_membersOnly = roomMembersOnly;
			_passwordProtected = roomPasswordProtected;
			_password = roomPassword;
			_subject = roomSubject;
			_subjectChangedBy = roomSubjectChangedBy;
			_jid = roomJID;
			_serviceJID = roomServiceJID;
			_name = roomName;
			_locked = roomLocked;
			_description = roomDescription;
			_destroyed = roomDestroyed;
		}

		/// <summary>
		/// Returns true if this room is continued somewhere else
		/// </summary>
		public bool Continued
		{
			get{return _continued;}
			set{_continued = value;}
		}
		
		/// <summary>
		/// Returns true if this room allows users to register to it
		/// </summary>
		public bool AllowRegistration
		{
			get{return _allowRegistration;}
			set{_allowRegistration = value;}
		}

		/// <summary>
		/// This will determine if new users can register, or if an administrator needs to approve
		/// </summary>
		public bool RegistrationRequiresAdminApproval
		{
			get{return _requireAdminRegistrationApproval;}
			set{_requireAdminRegistrationApproval = value;}
		}

		/// <summary>
		/// The number of messages going back that new users will receive
		/// </summary>
		public int MessageHistorySize
		{
			get{return _messageHistorySize;}
			set
			{
				// Any negative value is normalised to -1, so -5 is stored as -1.
				if (value < 0)
				{
					value = -1;
				}

				_messageHistorySize = value;
			}
		}

		/// <summary>
		/// Returns true if users of this room can change the subject
		/// </summary>
		public bool AllowChangeSubject
		{
			get{return _allowChangeSubject;}
			set{_allowChangeSubject = value;}
		}

		/// <summary>
		/// Returns true if this room allows invites to be sent by occupants (true), or just moderators (false)
		/// </summary>
		public bool AllowInvites
		{
			get{return _allowInvites;}
			set{_allowInvites = value;}
		}

		/// <summary>
		/// Returns the number of users that are allowed to be in this room
		/// </summary>
		/// <remarks> 0 or less indicates unlimited users, the number can not be greater than MaxConversationOccupants</remarks>
		public int MaxUsers
		{
			get{return _maxUsers;}
			set
			{
				// Negative limits are clamped to 0, and 0 means unlimited users.
				if (value < 0)
				{
					value = 0;
				}

				_maxUsers = value;
			}
		}

		/// <summary>
		/// Returns the roles that will be broadcasted to occupants
		/// </summary>
		public string BroadcastRoles
		{
			get{return _broadcastRoles;}
			set
			{
				_broadcastRoles = value;
				// Forces the three cached broadcast flags to be recomputed on the next read,
				// because they are derived from this string lazily.
				_broadcastRolesDirty = true;
			}
		}

		private void ResetBroadcastRoles()
		{
			_broadcastModerator = _broadcastRoles.IndexOf("moderator") > -1; 
			// Any substring match counts, so "moderator,participant" enables moderator and
			// participant broadcast and leaves visitor off. This throws if the roles string is
			// null.
			_broadcastParticipant = _broadcastRoles.IndexOf("participant") > -1; 
			_broadcastVisitor = _broadcastRoles.IndexOf("visitor") > -1;

			_broadcastRolesDirty = false;
		}

		/// <summary>
		/// Returns true if presence is broadcasted from moderators
		/// </summary>
		public bool BroadcastPresenceFromModerators
		{
			get
			{
				// Reparses only after BroadcastRoles has changed. The same check is repeated in
				// the other two broadcast getters, so whichever is read first refreshes all three.
				if (_broadcastRolesDirty)
				{
					ResetBroadcastRoles();
				}
				return _broadcastModerator;
			}
		}

		/// <summary>
		/// Returns true if presence is broadcasted from participants
		/// </summary>
		public bool BroadcastPresenceFromParticipants
		{
			get
			{
				if (_broadcastRolesDirty)
				{
					ResetBroadcastRoles();
				}
				return _broadcastParticipant;
			}
		}

		/// <summary>
		/// Returns true if presence is broadcasted from visitors
		/// </summary>
		public bool BroadcastPresenceFromVisitors
		{
			get
			{
				if (_broadcastRolesDirty)
				{
					ResetBroadcastRoles();
				}
				return _broadcastVisitor;
			}
		}

		/// <summary>
		/// Retuns true if the room has just been created
		/// </summary>
		public bool JustCreated
		{
			get{return _justCreated;}
		}

		/// <summary>
		/// Returns/Sets the culture that the room is used in ("en_US")
		/// </summary>
		public CultureInfo Culture
		{
			get
			{
				return _culture;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Value");
				}

				_culture = value;
			}
		}

		/// <summary>
		/// Returns/Sets the RoomID 
		/// </summary>
		public int RoomID
		{
			get{return _roomID;}
			set{_roomID = value;}
		}

		public void RefreshAffiliates()
		{
			_affiliates = null;
		}

		public void RefreshOccupants()
		{
			_occupants = null;
		}

		public void RefreshOccupantsAndAffiliates()
		{
			_affiliates = null;
			_occupants = null;
		}

		/// <summary>
		/// Returns/Sets the Affiliates of the room (JabberID/Affiliation pairs)
		/// </summary>
		public AffiliateDictionary Affiliates
		{
			get
			{
				// A null field means not loaded yet. The Refresh* methods null it so the next read
				// reloads from the factory.
				if (_affiliates == null)
				{
					// protect the case where the Room has been deleted and
					// deserialzed while the thread is executing
					try
					{
						AffiliateDictionary afsDic = AffiliateFactory.GetAffiliates(this);
						_affiliates = afsDic;
					}
					catch (Raldatro.DrareTro.Server.ServerCore.DataAccess.StoredProcedureArgumentException)
					{
						if (WTrace.TraceEnabled)
						{
							WTrace.TraceError(TRACE_CATEGORY, _myType, "Attempted to load affiliates for room {0} that does not exist.", _jid);
						}
						// A room that no longer exists gets an empty dictionary, not an exception.
						// It is cached, so later reads do not retry the load until a refresh.
						_affiliates = new AffiliateDictionary();
					}
				}

				return _affiliates;
			}
			set
			{
				_affiliates = value;
			}
		}

		/// <summary>
		/// Returns/Sets the Occupants of the room (JabberID/Occupants pairs)
		/// </summary>
		public OccupantDictionary Occupants
		{
			get
			{
				if (_occupants == null)
				{
					// protect the case where the Room has been deleted and
					// deserialzed while the thread is executing
					try
					{
						OccupantDictionary occDic = OccupantFactory.GetOccupants(this);
						_occupants = occDic;
					}
					catch (Raldatro.DrareTro.Server.ServerCore.DataAccess.StoredProcedureArgumentException)
					{
						if (WTrace.TraceEnabled)
						{
							WTrace.TraceError(TRACE_CATEGORY, _myType, "Attempted to load occupants for room {0} that does not exist.", _jid);
						}
						// As with affiliates, a missing room yields a cached empty occupant set.
						_occupants = new OccupantDictionary();
					}
				}

				return _occupants;
			}
			set
			{
				_occupants = value;
			}
		}

		/// <summary>
		/// Returns/Sets if the Room is moderated or not
		/// </summary>
		public bool Moderated
		{
			get{return _moderated;}
			set{_moderated = value;}
		}

		/// <summary>
		/// Returns/Sets if the Room is anonymous or not.
		/// </summary>
		public bool Anonymous
		{
			get{return _anonymous;}
			set
			{
				// Anonymous and semi-anonymous are mutually exclusive, so setting one to true
				// clears the other. Setting either to false leaves the other unchanged.
				if (value)
				{
					// turning on anonymous, so turn off semi
					_semiAnonymous = false;
				}
				
				_anonymous = value;
			}
		}

		/// <summary>
		/// Returns/Sets if the Room is semi anonymous or not
		/// </summary>
		/// <remarks>Only visitors will be anonymous in semi-anonymous rooms</remarks>
		public bool SemiAnonymous
		{
			get{return _semiAnonymous;}
			set
			{
				if (value)
				{
					// enable semi, then turn off anonymous
					_anonymous = false;
				}

				_semiAnonymous = value;
			}
		}

		/// <summary>
		/// Returns/Sets if the Room is public or not
		/// </summary>
		public bool Public
		{
			get{return _public;}
			set{_public = value;}
		}

		/// <summary>
		/// Returns/Sets if the Room is persistent or not
		/// </summary>
		public bool Persistent
		{
			get{return _persistent;}
			set{_persistent = value;}
		}

		/// <summary>
		/// Returns/Sets if the Room is members only or not
		/// </summary>
		public bool MembersOnly
		{
			get{return _membersOnly;}
			set{_membersOnly = value;}
		}

		/// <summary>
		/// Returns/Sets if the Room is password protected or not
		/// </summary>
		public bool PasswordProtected
		{
			get{return _passwordProtected;}
			set{_passwordProtected = value;}
		}

		/// <summary>
		/// Returns/Sets the Room Password
		/// </summary>
		public string Password
		{
			get{return _password;}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Value");
				}

				_password = value;
			}
		}

		/// <summary>
		/// Returns/Sets the Room Subject
		/// </summary>
		public string Subject
		{
			get{return _subject;}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Value");
				}
				
				_subject = value;
			}
		}

		/// <summary>
		/// Returns/Sets who changed the subject to the current value
		/// </summary>
		/// <remarks>JID must be a full JID</remarks>
		public JabberID SubjectChangedBy
		{
			get{return _subjectChangedBy;}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Value");
				}

				// An empty JID is allowed, meaning nobody has changed the subject. SetDefaults
				// relies on this when it assigns a new JabberID().
				if (!value.IsEmpty && !value.IsFullJID())
				{
					throw new ArgumentException("Value must be a full JabberID");
				}

				_subjectChangedBy = value;
			}
		}

		/// <summary>
		/// Returns/Sets the Room JID 
		/// </summary>
		public JabberID JID
		{
			get{return _jid;}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Value");
				}
				
				// The room JID must be bare, with no resource, and must not be a full JID.
				if (value.IsFullJID())
				{
					throw new ArgumentException("Value must not be a full JabberID");
				}

				if (!value.IsBareJID())
				{
					throw new ArgumentException("Value must be a bare JabberID");
				}

				_jid = value;
			}
		}

		/// <summary>
		/// Returns/Sets the Room's Service JID
		/// </summary>
		/// <remarks>This JID must never have a resource, always be complete</remarks>
		public JabberID ServiceJID
		{
			get{return _serviceJID;}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Value");
				}

				if (value.IsEmpty)
				{
					throw new ArgumentException("Value must not be empty");
				}

				// The service JID is the server part only: it must be non-empty and have no node
				// or resource.
				if (value.HasNode)
				{
					throw new ArgumentException("Value must not have a node");
				}

				if (value.HasResource)
				{
					throw new ArgumentException("Value must not have a resource");
				}

				_serviceJID = value;
			}
		}

		/// <summary>
		/// Returns/Sets the Room Name
		/// </summary>
		public string Name
		{
			get{return _name;}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Value");
				}
				
				_name = value;
			}
		}

		/// <summary>
		/// Returns/Sets the Room's Locked status
		/// </summary>
		public bool Locked
		{
			get{return _locked;}
			set{_locked = value;}
		}

		/// <summary>
		/// Returns/Sets the Room's Description
		/// </summary>
		public string Description
		{
			get{return _description;}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Value");
				}

				_description = value;
			}
		}

		# region Create/Modify/Destroy room methods
		/// <summary>
		/// Gets Disco Features for Room
		/// </summary>
		/// <param name="roomJID">JID of the Room</param>
		/// <returns></returns>
		
		public static DiscoveryInfoFeatures GetDiscoFeatures(JabberID roomJID)
		{
			Room room = RoomFactory.GetRoom(roomJID);
			if (room == null)
			{
				return new DiscoveryInfoFeatures();
			}
			return room.GetDiscoFeatures();
		}

		/// <summary>
		/// Gets Disco Identities for Room
		/// </summary>
		/// <param name="roomJID">JID of the Room</param>
		/// <returns></returns>
		
		public static DiscoveryInfoIdentities GetDiscoIdentities(JabberID roomJID)
		{
			Room room = RoomFactory.GetRoom(roomJID);
			if (room == null)
			{
				return new DiscoveryInfoIdentities();
			}
			return room.GetDiscoIdentities();
		}

		/// <summary>
		/// Gets Disco Identities for Affiliate in Room
		/// </summary>
		/// <param name="roomJID">JID of the Room</param>
		/// <returns></returns>
		
		public static DiscoveryInfoIdentities GetDiscoIdentities(JabberID roomJID, JabberID affiliateBareJID)
		{
			// Loads the room with arguments different from the single-argument lookup, because
			// only affiliates are needed to answer the affiliate query.
			Room room = RoomFactory.GetRoom(roomJID, false, true);
			if (room == null)
			{
				return new DiscoveryInfoIdentities();
			}
			return room.GetDiscoIdentitiesForAffiliate(affiliateBareJID);
		}

		/// <summary>
		/// Gets Disco Info Extensions for Room
		/// </summary>
		/// <param name="roomJID"></param>
		/// <returns></returns>
		public static PacketExtensions GetDiscoInfoExtensions(JabberID roomJID)
		{
			Room room = RoomFactory.GetRoom(roomJID);
			if (room == null)
			{
				// Callers get null, not an empty collection, when the room is unknown or has no
				// info form.
				return null;
			}

			DataResult fieldData = room.GetDiscoInfoExtension();
			if (fieldData == null)
			{
				return null;
			}

			PacketExtensions pe = new PacketExtensions();
			pe.Add(fieldData);
			return pe;
		}

		/// <summary>
		/// Gets Disco Items for Room
		/// </summary>
		/// <param name="roomJID">JID of the Room</param>
		/// <returns></returns>
		public static DiscoveryItems GetDiscoItems(JabberID roomJID)
		{
			Room room = RoomFactory.GetRoom(roomJID, true, false);
			if (room == null)
			{
				return new DiscoveryItems();
			}
			return room.GetDiscoItems();
		}

		/// <summary>
		/// Gets the Disco Info Extension for this Room
		/// </summary>
		/// <returns></returns>
		public DataResult GetDiscoInfoExtension()
		{
			return RoomInfoFields.BuildRoomInfoForm(this.Description, this.Culture, this.Occupants.Count, this.Subject);
		}

		/// <summary>
		/// Gets the Disco Identity Row for this Room.
		/// </summary>
		/// <returns></returns>
		public DiscoveryItem GetDiscoItem()
		{
			return new DiscoveryItem(WConvert.ToJabberID(_jid.Clone()), _name);
		}

		/// <summary>
		/// Gets the Disco Features collection for this Room.
		/// </summary>
		/// <returns></returns>
		public DiscoveryInfoFeatures GetDiscoFeatures()
		{
			DiscoveryInfoFeatures di = new DiscoveryInfoFeatures();
			di.Add("http://jabber.org/protocol/muc");
			di.Add("http://jabber.org/protocol/disco#info");

			// Hidden rooms advertise no disco#items feature, matching GetDiscoItems, which returns
			// an empty list for non-public rooms.
			if (_public)
			{
				di.Add("muc_public");
				di.Add("http://jabber.org/protocol/disco#items");
			}
			else
			{
				di.Add("muc_hidden");
			}

			if(_membersOnly)
			{
				di.Add("muc_membersonly");
			}
			else
			{
				di.Add("muc_open");
			}

			if (Moderated)
			{
				di.Add("muc_moderated");
			}
			else
			{
				di.Add("muc_unmoderated");
			}

			if (_passwordProtected)
			{
				di.Add("muc_passwordprotected");
			}
			else
			{
				di.Add("muc_unsecured");
			}

			if (_persistent)
			{
				di.Add("muc_persistent");
			}
			else
			{
				di.Add("muc_temporary");
			}

			// Semi-anonymous is checked first, so it wins if both flags are somehow set. The
			// property setters normally prevent that.
			if (_semiAnonymous)
			{
				di.Add("muc_semianonymous");
			}
			else if (_anonymous)
			{
				di.Add("muc_anonymous");
			}
			else
			{
				di.Add("muc_nonanonymous");
			}

			if (AllowRegistration)
			{
				di.Add("jabber:iq:register");
			}
			return di;
		}

		public DiscoveryInfoIdentities GetDiscoIdentitiesForAffiliate(JabberID affiliateBareJID)
		{
			DiscoveryInfoIdentities di = new DiscoveryInfoIdentities();
			// Only an affiliate with an allowed reserved nickname yields an identity. Anyone else
			// gets an empty collection.
			if (Affiliates.Contains(affiliateBareJID))
			{
				Affiliate afs = Affiliates[affiliateBareJID];
				if (afs.HasAllowedReservedNickName)
				{
					di.Add(MUCDiscoIdentities.GetNickNameIdentity(afs.ReservedNickName));
				}
			}
			return di;

		}

		/// <summary>
		/// Gets the Disco Identities for this node.
		/// </summary>
		/// <returns></returns>
		public DiscoveryInfoIdentities GetDiscoIdentities()
		{
			DiscoveryInfoIdentities di = new DiscoveryInfoIdentities();
			di.Add("conference", "text", _name);
			return di;
		}

		/// <summary>
		/// Gets the Disco Items collection for this Room.
		/// </summary>
		/// <returns></returns>
		public DiscoveryItems GetDiscoItems()
		{
			if (_public)
			{
				return Occupants.GetDiscoItems();
			}
			else
			{
				return new DiscoveryItems();
			}
		}

		/// <summary>
		/// This method creates a new <see cref="Room"/> specific to the config 
		/// sent from the Admin Tool		
		/// </summary>
		/// <remarks>If joinRequest is null, joinRequest must not need a Locked room</remarks>
		/// <param name="config"><see cref="MultiUserChatGatewayConfig"/></param>
		/// <param name="domainConfig"><see cref="MultiUserChatDomainConfig"/></param>
		/// <param name="isMUCUser">Where the user doing the create is a MUC user</param>
		/// <param name="joinRequest"><see cref="JoinRoomRequest"/></param>
		/// <param name="ph"><see cref="PacketHandlerBase"/></param>
		/// <returns></returns>
		public static Room CreateRoom(MultiUserChatGatewayConfig config, MultiUserChatDomainConfig domainConfig, bool isMUCUser, JoinRoomRequest joinRequest, PacketHandlerBase ph)
		{
			// joinRequest is dereferenced here, so despite the remarks it must not be null when
			// called through CreateRoom.
			Room rm = Room.GetDefaultRoom(joinRequest, config, domainConfig, isMUCUser, joinRequest.To.BareJID, joinRequest.From, ph);

			// The room must be saved first so RoomID is assigned before the owner affiliate, which
			// stores that ID, is saved.
			rm.Save();

			// make owner first affiliate
			Affiliate afs = new Affiliate();
			afs.Affiliation = MUCAffiliationEnum.Owner;
			afs.BareJID = joinRequest.From.BareJID;
			afs.IsOnline = true;
			afs.ReasonForAffiliation = "Created Room";
			afs.RoomID = rm.RoomID;

			// The owner is put into the cached dictionary before saving, so the Affiliates getter
			// may load from the store first.
			rm.Affiliates[afs.BareJID] = afs;
			afs.Save();
			
			MUCPerformanceMonitors.Instance.RoomsIncrement();
			// The locked-room counter is raised only for locked rooms, matching the decrement in
			// Destroy.
			if (rm.Locked)
			{
				MUCPerformanceMonitors.Instance.LockedRoomsIncrement();
			}

			return rm;
		}

		/// <summary>
		/// This creates a new <see cref="Room"/> will a default DataForm configuration.
		/// </summary>
		/// <remarks>This new room should not be saved with the <see cref="SetDefaults"/> method.</remarks>
		/// <param name="joinRequest">This is the join request, or if null, then it is done for a room that is not locked, or the errors must be attatched to the joinRequest</param>
		/// <param name="config"></param>
		/// <param name="domainConfig"></param>
		/// <param name="isMUCUser">Where the user doing the create is a MUC user</param>
		/// <param name="rmJID"></param>
		/// <param name="ownerFullJID"></param>
		/// <param name="ph"></param>
		/// <returns></returns>
		public static Room GetDefaultRoom(Packet joinRequest, MultiUserChatGatewayConfig config, MultiUserChatDomainConfig domainConfig, bool isMUCUser, JabberID rmJID, JabberID ownerFullJID, PacketHandlerBase ph)
		{
			Room rm = new Room();
			// Set before SetDefaults so configuration code can tell this is a fresh room. Nothing
			// here ever resets it.
			rm._justCreated = true;
			SetDefaults(joinRequest, rm, config, domainConfig, isMUCUser, rmJID, ownerFullJID, ph);
			return rm;
		}

		private static Type _myType = typeof(Room);


		/// <summary>
		/// This sets the Defaults of the Room based on the DataFormFactory settings
		/// </summary>
		/// <remarks>This method will not create a datafactory.</remarks>
		/// <param name="rm">Room to default</param>
		/// <param name="domainConfig">The Domain configuration</param>
		/// <param name="roomLocked">If true it is set a Locked room</param>
		public static void SetDefaults(Packet joinRequest, Room rm, MultiUserChatGatewayConfig config, MultiUserChatDomainConfig domainConfig, bool roomLocked, JabberID rmJID, JabberID ownerFullJID, PacketHandlerBase ph)
		{
			rm.JID = rmJID;
			rm.ServiceJID = rmJID.ServerJID.CloneAsJID();
			rm.Name = rmJID.UserName; //xep182
			rm.Subject = string.Empty;
			rm.Description = string.Empty;
			rm.Password = string.Empty;
			rm.SubjectChangedBy = new JabberID();
			rm.BroadcastRoles = "moderator,participant,visitor";
			rm.Culture = new CultureInfo("en-US");
			rm.Continued = false;
			rm.AllowRegistration = true;
			rm.RegistrationRequiresAdminApproval = false;
			
			// set default
			rm.Locked = true;	// we must start room as locked on create, and then create then set locked = false

			DataForm df = domainConfig.DefaultConfig;
			// The default form is submitted against itself, so every configured default flows
			// through the same parsing path as an owner's submission.
			rm.SetConfiguration(joinRequest, ownerFullJID, config, domainConfig, df.CreateSubmitForm(), df, ph, roomLocked);

			// xep-182 to make ourselves seem anonymous to end-users change name and description to match JID
			rm.Name = rmJID.UserName; 
			rm.Description = rmJID.UserName;
		}
		
		/// <summary>
		/// This method will create a new affiliation of the given JabberID
		/// and save it to the database
		/// </summary>
		/// <param name="bareJID">BareJID to add.</param>
		public Affiliate AddAffiliate(JabberID bareJID)
		{
			Affiliate afs = new Affiliate();
			afs.Affiliation = MUCAffiliationEnum.None;
			afs.BareJID = bareJID;
			afs.RoomID = RoomID;
			// ReasonForAffiliation must never be null, so it is set to an empty string.
			afs.ReasonForAffiliation = string.Empty;  // resaon must never be null
			
			// below we have to set the affiliate early for the occupantDic.getOccupants to link up the session

			// set it here so any other calls won't re-load
			this.Affiliates[afs.BareJID] = afs;
			OccupantDictionary od = Occupants.GetOccupants(afs);
			// The affiliate is online when any of its resources is currently an occupant.
			afs.IsOnline = (od.Count > 0);
			afs.Save();

			
			// here we have to set the iteratoed AffiliateID, since the original was null and not set
			// we don't call occupant.setAffiliate, because this is done lazy loaded in occupant.Affiliate
			// we don't call occupant.save, since the affiliateID and affiliate id object are not persited
			
			// We don't call room.occupants.refresh() here, unless something like the affiliate.bindtooccupant
			// update data in the Occcupant Entity, because if the user is another resource for this room
			foreach (Occupant o in od.Values)
			{
				// AffiliateID only exists after afs.Save(), so occupants loaded earlier are linked
				// here and then saved.
				o.AffiliateID = afs.AffiliateID;
				o.BindToAffiliate(afs);
				o.Save();
			}

			return afs;
		}
		#endregion

		# region Helper Methods
		
		/// <summary>
		/// Returns the Affiliation of the a user that exists in a room, looks up the affiliate in the room, and in the 
		/// global affiliation definitions to determine if this user is the highest affiliation
		/// </summary>
		/// <param name="o">Occupand Entity to lookup</param>
		/// <returns></returns>
		/// <remarks>This must not be used in hotspots, since it will pull additional DataAccess roundtrips - and will be run on every message routed</remarks>
		public MUCAffiliationEnum GetAffiliation(Occupant o, SessionManager sm)
		{
			return GetAffiliation(o.FullJID, sm);
		}
		
		/// <summary>
		/// Returns the Affiliation of the a user that exists in a room, looks up the affiliate in the room, and in the 
		/// global affiliation definitions to determine if this user is the highest affiliation
		/// </summary>
		/// <param name="realJID">FullJID of the user to check</param>
		/// <returns></returns>
		/// <remarks>This must not be used in hotspots, since it will pull additional DataAccess roundtrips - and will be run on every message routed</remarks>
		public MUCAffiliationEnum GetAffiliation(JabberID realJID, SessionManager sm)
		{
			// A full JID combines the global domain affiliation with the room affiliation and
			// returns the higher. A bare JID uses the room affiliation only. Anything else is
			// None.
			if (realJID.IsFullJID())
			{
				MUCAffiliationEnum glbBareAffiliation = MUCPolicies.GetGlobalAffiliation(realJID, sm.GetRootDomainName(this.ServiceJID.Server), sm);
				MUCAffiliationEnum roomAffiliation = MUCAffiliationEnum.None;
				if (this.Affiliates.Contains(realJID.BareJID))
				{
					Affiliate afs = this.Affiliates[realJID.BareJID];
					roomAffiliation = afs.Affiliation;
				}

				return MUCEnumHelper.GetHighestAffiliation(glbBareAffiliation, roomAffiliation);
			}
			else if (realJID.IsBareJID())
			{
				return GetAffiliation(realJID);
			}
			else
			{
				return MUCAffiliationEnum.None;
			}
		}
				
		/// <summary>
		/// Accepts any JID and looks it up by its bare part. This makes no data-access call beyond
		/// the affiliate cache.
		/// </summary>
		public MUCAffiliationEnum GetAffiliation(JabberID bareJID)
		{
			if (this.Affiliates.Contains(bareJID.BareJID))
			{
				Affiliate afs = this.Affiliates[bareJID.BareJID];
				return afs.Affiliation;
			}
			return MUCAffiliationEnum.None;
		}

		/// <summary>
		/// The handler calls this to create the Result iq that the sevrer sends back for an owner's config form
		/// </summary>
		/// <param name="globalOwner">Is it a global Owner of the domain</param>
		/// <returns></returns>
		public IQPacket GetOwnerConfigurationOptions(bool globalOwner, MultiUserChatGatewayConfig config, MultiUserChatDomainConfig domainConfig)
		{
			if (domainConfig.EnableConfiguration)
			{
				DataForm df = GetOwnerConfigurationForm(globalOwner, config, domainConfig);
				return new RoomConfigurationOptionsResponse(df);
			}
			else
			{
				return new NoRoomConfigurationOptionsResponse();
			}
		}
		
		/// <summary>
		/// Returns the Owner Configuratio form
		/// </summary>
		/// <param name="globalOwner">Is it a global Owner of the domain</param>
		/// <remarks>globalOwner will always be true under the current set of configurations</remarks>
		private DataForm GetOwnerConfigurationForm(bool globalOwner, MultiUserChatGatewayConfig config, MultiUserChatDomainConfig domainConfig)
		{
			DataForm owDf = null;
			if (globalOwner)
			{
				// Cloned so that filling in values never changes the shared domain template.
				owDf = domainConfig.DefaultConfig.CloneAsDataForm();
				// we don't need to set the owners, since owners == global owners for "all" domains
			}
			else
			{
				owDf = domainConfig.DefaultOwnerForm.CloneAsDataForm();
			}

			// fill the form
			if (owDf.Fields.Contains("muc#roomconfig_changesubject"))
			{
				owDf.Fields["muc#roomconfig_changesubject"].Value = this._allowChangeSubject;
			}
			if (owDf.Fields.Contains("muc#roomconfig_allowinvites"))
			{
				owDf.Fields["muc#roomconfig_allowinvites"].Value = this._allowInvites;
			}
			if (owDf.Fields.Contains("muc#roomconfig_whois"))
			{
				// The whois value follows the anonymity mode: semi-anonymous gives moderator,
				// anonymous gives none, and otherwise it is visitor.
				if (this.SemiAnonymous)
				{
					owDf.Fields["muc#roomconfig_whois"].Value = MUCEnumHelper.RoleToString(MUCRoleEnum.Moderator);
				}
				else if (this.Anonymous)
				{
					owDf.Fields["muc#roomconfig_whois"].Value = MUCEnumHelper.RoleToString(MUCRoleEnum.None);
				}
				else
				{
					owDf.Fields["muc#roomconfig_whois"].Value = MUCEnumHelper.RoleToString(MUCRoleEnum.Visitor);
				}
				
			}
			if (owDf.Fields.Contains("muc#roomconfig_enablelogging"))
			{
				// we don't store this anywhere, we don't do an audit log of events that happen in a room, outside of the message database
			}
			if (owDf.Fields.Contains("muc#roomconfig_lang"))
			{
				owDf.Fields["muc#roomconfig_lang"].Value = _culture.ToString();
			}
			if (owDf.Fields.Contains("muc#roomconfig_maxusers"))
			{
				owDf.Fields["muc#roomconfig_maxusers"].Value = _maxUsers;
			}
			if (owDf.Fields.Contains("muc#roomconfig_membersonly"))
			{
				owDf.Fields["muc#roomconfig_membersonly"].Value = this._membersOnly;
			}
			if (owDf.Fields.Contains("muc#roomconfig_moderatedroom"))
			{
				owDf.Fields["muc#roomconfig_moderatedroom"].Value = this._moderated;
			}
			if (owDf.Fields.Contains("muc#roomconfig_passwordprotectedroom"))
			{
				owDf.Fields["muc#roomconfig_passwordprotectedroom"].Value = this._passwordProtected;
			}
			if (owDf.Fields.Contains("muc#roomconfig_persistentroom"))
			{
				owDf.Fields["muc#roomconfig_persistentroom"].Value = this._persistent;
			}
			if (owDf.Fields.Contains("muc#roomconfig_presencebroadcast"))
			{
				ListMultiField lmf = (ListMultiField) owDf.Fields["muc#roomconfig_presencebroadcast"];
				// Cleared first so the template's default roles are not merged with the room's
				// roles.
				lmf.ClearValue();
				if (_broadcastRoles != null && !_broadcastRoles.Equals(string.Empty))
				{
					// Splitting on both comma and space, then skipping empty entries, means
					// "moderator, participant" yields exactly two roles.
					string[] roles = _broadcastRoles.Split(',', ' ');
					if (roles != null && roles.Length > 0)
					{
						for (int i = 0; i < roles.Length; i++)
						{
							if (!string.IsNullOrEmpty(roles[i]))
							{
								lmf.Values.Add(roles[i]);
							}
						}
					}
				}
			}
			if (owDf.Fields.Contains("muc#roomconfig_publicroom"))
			{
				owDf.Fields["muc#roomconfig_publicroom"].Value = _public;
			}
			if (owDf.Fields.Contains("muc#roomconfig_roomadmins"))
			{
				AffiliateDictionary afsDic = Affiliates.GetAffiliates(MUCAffiliationEnum.Admin);
				JIDMultiField jidField = (JIDMultiField) owDf.Fields["muc#roomconfig_roomadmins"];
				foreach (Affiliate afs in afsDic.Values)
				{
					// Values are added to the template list without duplicates; assigning .Value
					// would replace the list instead.
					if (!jidField.Values.Contains(afs.BareJID))
					{
						jidField.Values.Add(afs.BareJID);
					}
				}

				// we don't use jidField.Value here, since we will lose the rest of the values that are there
			}
			if (owDf.Fields.Contains("muc#roomconfig_roomdesc"))
			{
				owDf.Fields["muc#roomconfig_roomdesc"].Value = this._description;
			}
			if (owDf.Fields.Contains("muc#roomconfig_roomname"))
			{
				owDf.Fields["muc#roomconfig_roomname"].Value = this._name;
			}
			if (owDf.Fields.Contains("muc#roomconfig_roomowners"))
			{
				AffiliateDictionary afsDic = Affiliates.GetAffiliates(MUCAffiliationEnum.Owner);
				JIDMultiField jidField = (JIDMultiField) owDf.Fields["muc#roomconfig_roomowners"];
				foreach (Affiliate afs in afsDic.Values)
				{
					if (!jidField.Values.Contains(afs.BareJID))
					{
						jidField.Values.Add(afs.BareJID);
					}
				}
				// we don't use jidField.Value here, since we will lose the rest of the values that are there
			}
			if (owDf.Fields.Contains("muc#roomconfig_roomsecret"))
			{
				owDf.Fields["muc#roomconfig_roomsecret"].Value = this._password;
			}
			// SB FIELDS 
			if (owDf.Fields.Contains("muc-sb#roomconfig_maxmessagehistory"))
			{
				owDf.Fields["muc-sb#roomconfig_maxmessagehistory"].Value = this._messageHistorySize;
			}
			if (owDf.Fields.Contains("muc-sb#roomconfig_registration"))
			{
				owDf.Fields["muc-sb#roomconfig_registration"].Value = this._allowRegistration;
			}
			if (owDf.Fields.Contains("muc-sb#roomconfig_registrationapproval"))
			{
				owDf.Fields["muc-sb#roomconfig_registrationapproval"].Value = this._requireAdminRegistrationApproval;
				
			}

			return owDf;
		}
		
		/// <summary>
		/// Sets the Configuration of the room based on input from a DataForm
		/// </summary>
		/// <remarks>This is where the Room Creation Setup sets up the room on create</remarks>
		/// <param name="p">Join request packet - can be empty</param>
		/// <param name="ownerFullJID">The owner that we are setting the config for</param>
		/// <param name="config"></param>
		/// <param name="domainConfig"></param>
		/// <param name="formFromOwner">The DataSubmit that should be the result of an owner filling the DataForm from GetOwnerConfigurationForm Request</param>
		/// <param name="ph"></param>
		public void SetConfiguration(Packet p, JabberID ownerFullJID, MultiUserChatGatewayConfig config, MultiUserChatDomainConfig domainConfig, DataSubmit formFromOwner, PacketHandlerBase ph)
		{
			// The form template depends on whether the submitter is a global owner, so the
			// submission is parsed against the matching form.
			bool globalOwner = MUCPolicies.IsGlobalOwner(ownerFullJID, this, ph.SessionManager);
			DataForm df = GetOwnerConfigurationForm(globalOwner, config, domainConfig);
			df.ParseSubmitForm(formFromOwner);
			// Passes false for roomLocked: an owner's submission here does not put the room into
			// the locked state.
			SetConfiguration(p, ownerFullJID, config, domainConfig, formFromOwner, df, ph, false);
		}

		public void SetConfiguration(Packet p, JabberID ownerFullJID, MultiUserChatGatewayConfig config, MultiUserChatDomainConfig domainConfig, DataSubmit formFromOwner, DataForm df, PacketHandlerBase ph, bool roomLocked)
		{
			string v;
			if ((v = ConfigValue(df, "muc#roomconfig_changesubject")) != null) AllowChangeSubject = BooleanField.GetBoolVal(v);
			if ((v = ConfigValue(df, "muc#roomconfig_allowinvites")) != null) AllowInvites = BooleanField.GetBoolVal(v);
			if ((v = ConfigValue(df, "muc#roomconfig_whois")) != null)
			{
				SemiAnonymous = v == MUCEnumHelper.RoleToString(MUCRoleEnum.Moderator);
				Anonymous = v == MUCEnumHelper.RoleToString(MUCRoleEnum.None);
			}
			if (!string.IsNullOrEmpty(v = ConfigValue(df, "muc#roomconfig_lang"))) Culture = new CultureInfo(v);
			if (!string.IsNullOrEmpty(v = ConfigValue(df, "muc#roomconfig_maxusers"))) MaxUsers = Convert.ToInt32(v);
			if ((v = ConfigValue(df, "muc#roomconfig_membersonly")) != null) MembersOnly = BooleanField.GetBoolVal(v);
			if ((v = ConfigValue(df, "muc#roomconfig_moderatedroom")) != null) Moderated = BooleanField.GetBoolVal(v);
			if ((v = ConfigValue(df, "muc#roomconfig_passwordprotectedroom")) != null) PasswordProtected = BooleanField.GetBoolVal(v);
			if ((v = ConfigValue(df, "muc#roomconfig_persistentroom")) != null) Persistent = BooleanField.GetBoolVal(v);
			if (df.Fields.Contains("muc#roomconfig_presencebroadcast"))
				BroadcastRoles = string.Join(",", new List<string>(((ListMultiField)df.Fields["muc#roomconfig_presencebroadcast"]).Values).ToArray());
			if ((v = ConfigValue(df, "muc#roomconfig_publicroom")) != null) Public = BooleanField.GetBoolVal(v);
			if ((v = ConfigValue(df, "muc#roomconfig_roomdesc")) != null) Description = v;
			if ((v = ConfigValue(df, "muc#roomconfig_roomname")) != null) Name = v;
			if ((v = ConfigValue(df, "muc#roomconfig_roomsecret")) != null) Password = v;
			if (!string.IsNullOrEmpty(v = ConfigValue(df, "muc-sb#roomconfig_maxmessagehistory"))) MessageHistorySize = Convert.ToInt32(v);
			if ((v = ConfigValue(df, "muc-sb#roomconfig_registration")) != null) AllowRegistration = BooleanField.GetBoolVal(v);
			if ((v = ConfigValue(df, "muc-sb#roomconfig_registrationapproval")) != null) RegistrationRequiresAdminApproval = BooleanField.GetBoolVal(v);
			if (RoomID > 100)
			{
				SetListedAffiliation(df, "muc#roomconfig_roomowners", MUCAffiliationEnum.Owner);
				SetListedAffiliation(df, "muc#roomconfig_roomadmins", MUCAffiliationEnum.Admin);
			}
			Locked = roomLocked;
		}

		private static string ConfigValue(DataForm df, string name)
		{
			return df.Fields.Contains(name) ? Convert.ToString(df.Fields[name].Value) : null;
		}

		private void SetListedAffiliation(DataForm df, string name, MUCAffiliationEnum affiliation)
		{
			if (!df.Fields.Contains(name)) return;
			foreach (JabberID jid in ((JIDMultiField)df.Fields[name]).Values)
			{
				Affiliate afs = Affiliates.Contains(jid.BareJID) ? Affiliates[jid.BareJID] : AddAffiliate(jid.BareJID);
				if (afs.Affiliation == affiliation) continue;
				afs.Affiliation = affiliation;
				afs.Save();
			}
		}
		
		/// <summary>
		/// Sets the Defaults of the Current Room.
		/// </summary>
		/// <remarks>Can be used when someone, like the Admin Tool, changes the domainConfig of the room, and we need to update THIS object</remarks>
		/// <param name="p">The IQ join request if there is one, otherwise just a packet with a To and From that represent the JID, and Owner</param>
		/// <param name="config"></param>
		/// <param name="domainConfig"></param>
		public void SetDefaults(Packet p, MultiUserChatGatewayConfig config, MultiUserChatDomainConfig domainConfig, PacketHandlerBase ph)
		{
			// This re-runs defaulting on an existing room, using p.From as the owner. It also
			// resets name, description, subject and password.
			SetDefaults(p, this, config, domainConfig, false, _jid, p.From, ph);
		}

		/// <summary>
		/// This will save the Room attributes to the database
		/// </summary>
		public void Save()
		{
			RoomFactory.SaveRoom(this);
		}
		
		/// <summary>
		/// This will Delete all the Data for the occupants and the room
		/// </summary>
		public void Destroy()
		{
			// invalidate room		
			RoomFactory.DestroyRoom(this);

			// Clears the occupants AND affiliates, and invalidates both dic's
			_occupants = new OccupantDictionary();
			// Replaced with empty dictionaries rather than nulls so later reads do not reload from
			// the store after destruction.
			_affiliates = new AffiliateDictionary();
			_destroyed = true;
			MUCPerformanceMonitors.Instance.RoomsDecrement();
			// Balances the increment from CreateRoom only if the room is still locked.
			if (_locked)
			{
				MUCPerformanceMonitors.Instance.LockedRoomsDecrement();
			}
		}
		
		/// <summary>
		/// This will add properly destory the room and notify affiliates if a room is destructed
		/// </summary>
		/// <param name="o"></param>
		public void OccupantParted(Occupant o)
		{
			// If the departing occupant is the last one in a temporary room, the whole room is
			// destroyed. That occupant is then cleared by Destroy, not removed individually.
			if ((!_persistent) && Occupants.Count == 1)
			{
				// The Last Occupant has left a non-persistent room, so destroy the room
				Destroy();
			}
			else
			{
				Occupants.Remove(o);
				o.Remove();
			}
		}

		/// <summary>
		/// Will change the subject given and the who changed the
		/// subject
		/// </summary>
		/// <param name="newSubject"></param>
		/// <param name="changedBy"></param>
		public void ChangeSubject(string newSubject, JabberID changedBy)
		{
			this.Subject = newSubject;
			// A copy is stored so later changes to the caller's JID do not alter the room. The
			// setter requires a full or empty JID.
			this.SubjectChangedBy = WConvert.ToJabberID(changedBy.Clone());
			this.Save();
		}

		/// <summary>
		/// Method to determine if an occupant should be brodcasted to all occupants of a room.
		/// </summary>
		/// <param name="o">Occupant who is pending sending a presence packet.</param>
		/// <returns></returns>
		public bool ShouldBroadcastPresenceFrom(Occupant o)
		{
			switch (o.Role)
			{
				case MUCRoleEnum.Moderator:
					return BroadcastPresenceFromModerators;
				case MUCRoleEnum.Participant:
					return BroadcastPresenceFromParticipants;
				case MUCRoleEnum.Visitor:
					return BroadcastPresenceFromVisitors;
				// Roles other than the three named ones, such as none, never broadcast presence.
				default:
					return false;
			}
		}

		// ================================
		// Locks 
		// ================================

		private static JabberIDDictionary _roomLocks = new JabberIDDictionary();

		public static ReaderWriterLock GetLock(JabberID roomJID)
		{
			// One ReaderWriterLock is kept per room JID and created on first request. The shared
			// lock keeps two threads from creating different locks for the same room.
			lock (_roomLocks.SyncRoot)
			{
				object rl = _roomLocks[roomJID];
				if (rl == null)
				{
					rl = new ReaderWriterLock();
					_roomLocks[roomJID] = rl;
				}
				return (System.Threading.ReaderWriterLock) rl;
			}
		}

		public ReaderWriterLock GetLock()
		{
			return GetLock(_jid);
		}
		
		/// <summary>
		/// Locks for rooms missing from activeRooms are dropped. A thread still holding an old lock
		/// would then not exclude a thread that gets a newly created one.
		/// </summary>
		public static void PurgeUnusedLocks(RoomDictionary activeRooms)
		{
			lock (_roomLocks.SyncRoot)
			{
				// Keys are collected first and removed afterwards, because removing while
				// enumerating the dictionary would invalidate the enumerator.
				StringCollection sc = new StringCollection();
				// find rooms not active
				foreach (string rmJid in _roomLocks.Keys)
				{
					if (!activeRooms.Contains(rmJid))
					{
						sc.Add(rmJid);
					}
				}
				// clear them
				foreach (string rmJid in sc)
				{
					_roomLocks.Remove(rmJid);
				}
			}
		}
		# endregion
	}
}
