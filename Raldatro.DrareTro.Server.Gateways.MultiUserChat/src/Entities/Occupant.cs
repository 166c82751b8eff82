/*
 * Models one user's presence in a chat room. Each occupant pairs a room-scoped occupant JID, whose
 * resource is the nickname, with the user's real full JID, and stores its role, its last presence
 * stanza and a link to its Affiliate record. JoinRoom is the entry point: it checks the joiner's
 * affiliation, the password, room capacity and nickname reservations, then builds and saves the
 * occupant and creates or updates the matching affiliate. The presence and message helpers stamp
 * the affiliation and role onto outgoing packets. AffiliateDictionary keys affiliates by bare JID
 * and can also look them up by reserved nickname or by affiliation.
 */
using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.Message;
using Raldatro.DrareTro.Core.MultiUserChat.Presence;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.Trace;

using AdminItem = Raldatro.DrareTro.Core.MultiUserChat.AdminItem;


namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities
{

	[ Traceable(TraceLevel.Finest) ]
	[Serializable]
	public class Occupant
	{
		#region Fields
		private	int				_occupantID;
		private	int				_roomID;
		/// <summary>
		/// Room-scoped address; the NickName property reads and writes its resource.
		/// </summary>
		private JabberID		_occupantJID;
		/// <summary>
		/// The joining user's real address, taken from the join request's From; used to match
		/// packets from this user and to find the affiliate.
		/// </summary>
		private JabberID		_fullJID;
		private MUCRoleEnum		_role;
		private string			_reasonForRole;
		/// <summary>
		/// Raw XML of the last presence stanza, which is replayed whenever other users are sent
		/// this occupant's availability.
		/// </summary>
		private string			_currentPresence;
		private bool			_supportsMUC;
		private Affiliate		_relatedAffiliate;
		/// <summary>
		/// Persisted link to the affiliate; -1 means none, and RelatedAffiliate will not try to
		/// load one.
		/// </summary>
		private int				_affiliateID;
		#endregion

		#region Constructors
		public Occupant()
		{
			_occupantJID	= new JabberID();
			_fullJID		= new JabberID();
			_affiliateID	= -1;
		}

		#endregion

		#region Properties
		public int OccupantID
		{
			get { return _occupantID; }
			set { _occupantID = value; }
		}


		public int RoomID
		{
			get { return _roomID; }
			set { _roomID = value; }
		}

		
		public JabberID OccupantJID
		{
			get { return _occupantJID; }
			// The same rules as FullJID: the value must have a node, a server and a resource, in
			// the form room@server/nick.
			set
			{
				if(value == null)
					throw new ArgumentNullException("Value");

				if(!value.HasResource)
					throw new ArgumentException("Value must have a resource");

				if(value.IsEmpty)
					throw new ArgumentException("Value must have a server");

				if(!value.HasNode)
					throw new ArgumentException("Value must have a node");

				_occupantJID = value; 
			}
		}


		public JabberID FullJID
		{
			get { return _fullJID; }
			set
			{
				if(value == null)
					throw new ArgumentNullException("Value");

				if(!value.HasResource)
					throw new ArgumentException("Value must have a resource");

				if(value.IsEmpty)
					throw new ArgumentException("Value must have a server");

				if(!value.HasNode)
					throw new ArgumentException("Value must have a node");

				_fullJID = value; 
			}
		}


		public MUCRoleEnum Role
		{
			get { return _role; }
			set { _role = value; }
		}


		public string NickName
		{
			get { return _occupantJID.Resource; }
			set
			{
				if(value == null)
					throw new ArgumentNullException("Value");

				// Sets the resource on the existing JabberID object, so any other holder of that
				// reference sees the new nickname too.
				_occupantJID.Resource = value;
			}
		}

		
		public string ReasonForRole
		{
			get { return _reasonForRole; }
			set
			{
				// Null is stored as an empty string so that readers never get null.
				if(value == null)
					value = String.Empty;

				_reasonForRole = value;
			}
		}


		public string CurrentPresence
		{
			get { return _currentPresence; }
			set
			{
				if(value == null)
					value = String.Empty;

				_currentPresence = value;
			}
		}


		public bool SupportsMUC
		{
			get { return _supportsMUC; }
			set { _supportsMUC = value; }
		}


		public Affiliate RelatedAffiliate
		{
			get
			{
				// Loads the affiliate lazily on first access, and only when an id has been set;
				// the loaded value is cached for later reads.
				if(_relatedAffiliate == null && _affiliateID != -1)
					_relatedAffiliate = AffiliateFactory.GetAffiliate(this);

				return _relatedAffiliate;
			}
			set { _relatedAffiliate = value; }
		}


		public int AffiliateID
		{
			get { return _affiliateID; }
			set { _affiliateID = value; }
		}


		#endregion


		#region Event Generators

		public DiscoveryItem GetDiscoItem()
		{
			DiscoveryItem di = new DiscoveryItem();

			// The disco item exposes the occupant's room address, not the user's real JID.
			di.JID = WConvert.ToJabberID(_occupantJID.Clone()); 

			return di;
		}


		#endregion


		#region Methods

		/// <summary>
		/// The checks run in a fixed order, and each failure throws before any state changes:
		/// outcast, wrong password, room full, nickname reserved by someone else. A role of None is
		/// also rejected. Only after all checks pass is the occupant added to the room and saved.
		/// </summary>
		public static Occupant JoinRoom(Room rm, bool isMUC, Raldatro.DrareTro.Core.MultiUserChat.Presence.JoinRoomRequest joinRequest, Raldatro.DrareTro.Server.ServerCore.SessionManager sm)
		{
			Occupant			o;
			MUCAffiliationEnum	aff;
			
			aff = rm.GetAffiliation(joinRequest.From, sm);

			if(aff == MUCAffiliationEnum.Outcast)
				throw new InsufficientAffiliationException(joinRequest.From, rm);
			
			if(rm.PasswordProtected && !joinRequest.Password.Equals(rm.Password))
				throw new InvalidPasswordException(rm.JID);

			
			if(!aff.HasRequiredAffiliation(MUCAffiliationEnum.Admin))
			{
				// A MaxUsers of 0 or less means no limit. Example: with MaxUsers 10 and 10
				// occupants present, a joiner below Admin affiliation is refused.
				if(rm.MaxUsers > 0 && rm.Occupants.Count >= rm.MaxUsers)
					throw new MaxOccupantsReachedException();
			}

			// A nickname that is reserved and approved for a different bare JID blocks the join,
			// but its own holder may use it.
			Affiliate	a = rm.Affiliates.GetByOccupantJIDWithApprovedNickName(joinRequest.To);
			if(a != null)
			{
				if(!a.BareJID.Equals(joinRequest.From.BareJID))
					throw new NickNameExistsException();
			}
				
			o					= new Occupant();

			// Works on a deep copy so that removing the MUC join extension does not alter the
			// request itself; the stored presence keeps every other child element.
			XmlDocument xml = (XmlDocument)joinRequest.GetXMLAsDomDocument().CloneNode(true);
			xml.DocumentElement.RemoveChild(XMLNodeUtilities.GetElement(xml.DocumentElement, "x", "http://jabber.org/protocol/muc"));
			o.CurrentPresence	= xml.OuterXml; 

			
			o.FullJID			= joinRequest.From;
			o.NickName			= joinRequest.To.Resource;
			o.OccupantJID		= joinRequest.To;
			o.RoomID			= rm.RoomID; 
			o.ReasonForRole		= String.Empty;

			// In a members-only room, a joiner with no affiliation gets None and is rejected just
			// below.
			o.Role				= GetInitialRoleFromAffiliationAndRoomConfig(rm, aff);
			
			if(o.Role == MUCRoleEnum.None)
				throw new InsufficientAffiliationException(joinRequest.From, rm);


			//
			// If this jid exists as an affiliate, update it, otherwise add it
			//
			if(rm.Affiliates.Contains(joinRequest.From.BareJID))
			{
				Affiliate	oAff;

				oAff = rm.Affiliates[joinRequest.From.BareJID];
				// Overwrites the stored affiliation with the one computed for this join.
				oAff.Affiliation = aff;


				// Saves only when the online flag actually changes, to avoid a needless write.
				if(!oAff.IsOnline)
				{
					oAff.IsOnline = true;
					oAff.Save();
				}

				o.AffiliateID		= oAff.AffiliateID; 
				o.RelatedAffiliate	= oAff;
			}
			else
			{
				//
				// We must create a new affiliate if the person
				// holds any affiliation with the room
				//
				if(aff != MUCAffiliationEnum.None)
				{
					Affiliate		newAffiliate;

					newAffiliate						= new Affiliate();
					newAffiliate.Affiliation			= aff;
					newAffiliate.BareJID				= joinRequest.From.BareJID;
					newAffiliate.IsOnline				= true;
					// Example: a Member joiner gets the reason "Global Member".
					newAffiliate.ReasonForAffiliation	= "Global " + aff.ToString();
					newAffiliate.RoomID					= rm.RoomID; 

					// The new affiliate is added to the room's dictionary before it is saved; its
					// AffiliateID is read only after Save.
					rm.Affiliates[newAffiliate.BareJID]	= newAffiliate;

					newAffiliate.Save();
					o.AffiliateID						= newAffiliate.AffiliateID;
					o.RelatedAffiliate					= newAffiliate;
				}
				else
					o.AffiliateID						= -1; 
			}
			

			o.SupportsMUC		= isMUC; 
			
			// Keyed by occupant JID, so an entry already under the same room address is replaced.
			rm.Occupants[o.OccupantJID] = o;

			o.Save();


			//
			// Special Case:
			//
			// If the room is marked locked and this is the first occupant
			// to join the room and the user is not a MUC conformer
			//
			// We'll treat it as the room is instant
			//
			if(!isMUC && rm.Occupants.Count == 1 && rm.Locked)
			{
				// An unlocked room is saved at once, so the lock state persists.
				rm.Locked = false;
				rm.Save(); 
			}
			
			
			
			return o; 
		}


		/// <summary>
		/// Members-only takes precedence over moderated. For example, a room that is both gives
		/// None rather than Visitor.
		/// </summary>
		public static MUCRoleEnum GetInitialRoleFromRoomConfig(Room rm)
		{
			if(rm.MembersOnly)
			{
				return MUCRoleEnum.None; 
			}
			else if(rm.Moderated)
			{
				return MUCRoleEnum.Visitor; 
			}
			else
				return MUCRoleEnum.Participant; 
		}


		/// <summary>
		/// Owner and Admin become Moderator, Member becomes Participant, and Outcast becomes None.
		/// No affiliation falls back to the room settings, and any other value yields the enum
		/// default.
		/// </summary>
		public static MUCRoleEnum GetInitialRoleFromAffiliationAndRoomConfig(Room rm, MUCAffiliationEnum aff)
		{
			switch(aff)
			{
				case MUCAffiliationEnum.Owner:
				case MUCAffiliationEnum.Admin:
					return MUCRoleEnum.Moderator;

				case MUCAffiliationEnum.Member:
					return MUCRoleEnum.Participant; 
					
				case MUCAffiliationEnum.Outcast:
					return MUCRoleEnum.None; 
					
				case MUCAffiliationEnum.None:
					return GetInitialRoleFromRoomConfig(rm); 
				
			}
			return default(MUCRoleEnum); 
			
		}


		public NickNameChangePackets ChangeNickName(string newNickName, Room rm)
		{
			
			// The candidate address is a separate object, so the reservation check does not alter
			// the current JID before the change is allowed.
			JabberID	newOccupantJID = OccupantJID.CloneAsJID(); 
			newOccupantJID.Resource  = newNickName;

			Affiliate	a = rm.Affiliates.GetByOccupantJIDWithApprovedNickName(newOccupantJID);
			if(a != null)
			{
				if(!a.BareJID.Equals(FullJID.BareJID))
					throw new NickNameExistsException();
			}
			this.NickName			= newNickName;

			// Saved before the packets are built, so the stored record already holds the new
			// nickname.
			this.Save();


			OccupantUnavailableResponse		oldNickResp;
			OccupantAvailableResponse		newNickResp;

			oldNickResp						= GetUnavailablePresenceAsPacket();
			newNickResp						= GetAvailablePresenceAsPacket();

			// Read after the rename, so the unavailable packet carries the new nickname alongside
			// the nickname-changed status. The caller is expected to send both packets.
			oldNickResp.NickName			= NickName;
			oldNickResp.StatusCode			= MUCStatusEnum.NickNameChanged;
			
			return new NickNameChangePackets(oldNickResp, newNickResp);
			
		}
		
		
		public OccupantAvailableResponse ChangePresence(AvailableRequest p)
		{
			// Stores the request's XML directly, so the next availability packet reflects this
			// presence.
			_currentPresence = p.GetXML();

			// Save the occupant after  changing presence
			Save();

			return GetAvailablePresenceAsPacket();
		}


		public bool IsPacketFromMe(Packet p)
		{
			// Compares against the full JID, so a packet from another resource of the same user
			// does not match.
			return p.From.Equals(_fullJID); 
		}


		public OccupantUnavailableResponse GetUnavailablePresenceAsPacket()
		{
			OccupantUnavailableResponse	p;
			

			p					= new OccupantUnavailableResponse();

			// An occupant with no affiliate is reported with affiliation None; the other packet
			// builders below apply the same rule.
			if(RelatedAffiliate == null)
				p.Affiliation	= MUCAffiliationEnum.None;
			else
				p.Affiliation	= RelatedAffiliate.Affiliation;
			
			p.Role			= _role;
			


			return p; 
		}


		public OccupantUnavailableResponse GetUnavailablePresenceAsPacket(UnavailableRequest p)
		{
			OccupantUnavailableResponse response;

			// Built from the incoming unavailable request, unlike the parameterless overload,
			// which starts from an empty response.
			response						= new OccupantUnavailableResponse(p);
			
			if(RelatedAffiliate == null)
				response.Affiliation		= MUCAffiliationEnum.None;
			else
				response.Affiliation		= RelatedAffiliate.Affiliation;
			
			response.Role					= _role;

			return response;
		}


		public OccupantAvailableResponse GetAvailablePresenceAsPacket()
		{
			
			// With no stored presence, it falls back to the skeleton presence and keeps it in the
			// field for later calls.
			if(_currentPresence == null || _currentPresence == String.Empty)
				_currentPresence = XMLSkeletons.Presence.OuterXml;

			OccupantAvailableResponse	p;

			p				= new OccupantAvailableResponse();
			p.LoadXML(_currentPresence);

			if(RelatedAffiliate == null)
				p.Affiliation	= MUCAffiliationEnum.None;
			else
				p.Affiliation	= RelatedAffiliate.Affiliation;
			
			p.Role			= _role;			

			return p;
		}
		

		/// <summary>
		/// Stamps the sender's affiliation and role onto a group-chat message before it is sent to
		/// the room.
		/// </summary>
		public void SetOccupantDataOnMessagePacket(GroupChatMessage m)
		{
			if(RelatedAffiliate == null)
				m.Affiliation	= MUCAffiliationEnum.None;
			else
				m.Affiliation	= RelatedAffiliate.Affiliation;
			
			m.Role			= _role;
		}


		public void Save()
		{
			OccupantFactory.SaveOccupant(this); 
		}


		public void Remove()
		{
			OccupantFactory.RemoveOccupant(this); 
		}


		public bool EqualsOccupant(Occupant o)
		{
			// Identity is decided by database id alone; JIDs and nickname are ignored.
			return o._occupantID == _occupantID; 
		}



		
		/// <summary>
		/// Looks up the occupant's bare JID; if no affiliate exists for it, the current binding is
		/// left unchanged.
		/// </summary>
		public void BindToAffiliate(AffiliateDictionary a)
		{
			JabberID jid = FullJID.BareJID;

			if(a.Contains(jid))
				BindToAffiliate(a[jid]); 
		}


		/// <summary>
		/// Sets the cached object and the persisted id together, so RelatedAffiliate will not
		/// reload.
		/// </summary>
		public void BindToAffiliate(Affiliate a)
		{
			_relatedAffiliate	= a;
			_affiliateID		= a.AffiliateID; 
		}

		#endregion

	}


	#region Supporting Class: Occupant related packets for responding to nickname changes

	/// <summary>
	/// The pair of presences ChangeNickName returns: unavailable under the old nickname, then
	/// available under the new one.
	/// </summary>
	public class NickNameChangePackets
	{
		public OccupantUnavailableResponse	Unavailable;
		public OccupantAvailableResponse	Available;

		public NickNameChangePackets(OccupantUnavailableResponse u, OccupantAvailableResponse a)
		{
			Unavailable	= u;
			Available	= a;
		}
	}	

	#endregion

	#region Dictionary Class
	//----------------------------------------------------------------
	/// <summary>
	/// An <see cref="Affiliate"/> specific collection class.
	/// </summary>
	//----------------------------------------------------------------
	[ Traceable(TraceLevel.Finest) ]
	[Serializable]
	public class AffiliateDictionary : JabberIDDictionaryBase
	{
		//----------------------------------------------------------------
		/// <summary>
		/// Add a <see cref="Affiliate"/> to the collection.
		/// </summary>
		/// <param name="itm">The <see cref="Affiliate"/> to add.</param>
		//----------------------------------------------------------------
		public void Add(Affiliate itm)
		{
			// Keyed by bare JID, so each user has at most one affiliate per dictionary.
			AddJabberIDItem(itm.BareJID, itm); 
		}
		//----------------------------------------------------------------


		//----------------------------------------------------------------
		/// <summary>
		/// Removes a <see cref="Affiliate"/> from the collection.
		/// </summary>
		/// <param name="itm">The <see cref="Affiliate"/> to remove.</param>
		//----------------------------------------------------------------
		public void Remove(Affiliate itm)
		{
			if(itm == null)
				throw new ArgumentNullException("itm");

			this.Remove(itm.BareJID); 
		}
		//----------------------------------------------------------------

		//----------------------------------------------------------------
		/// <summary>
		/// Retrieves an <see cref="Affiliate"/> based on the bare jid 
		/// of the occupant specifed.
		/// </summary>
		/// <seealso cref="JabberIDDictionaryBase.GetJabberIDItem"/>
		//----------------------------------------------------------------
		public new Affiliate this[JabberID bareJID]
		{
			get { return (Affiliate) GetJabberIDItem(bareJID); }
			set { SetJabberIDItem(bareJID, value); }
		}

		/// <summary>
		/// Prefers the occupant's own affiliate when an occupant is given; otherwise it looks up
		/// the item's bare JID, and returns null if neither applies.
		/// </summary>
		public Affiliate this[AdminItem itm, Occupant o]
		{
			get
			{
				if(o != null)
					return o.RelatedAffiliate; 
				else
				{
					if(Contains(itm.ItemJID.BareJID))
						return this[itm.ItemJID.BareJID]; 
				}

				return null; 
			}
			
		}


		/// <summary>
		/// Compares each normalized reserved nickname with the resource exactly as given, and
		/// returns the first affiliate whose reservation is still pending.
		/// </summary>
		public Affiliate GetByOccupantJIDWithPendingNickName(JabberID occupantJID)
		{
			string	resource = occupantJID.Resource;

			foreach(Affiliate a in Values)
			{
				if(!a.HasReservedNickName)
					continue;

				if( JabberID.NormalizeResource(a.ReservedNickName).Equals(resource) &&  
					a.ReservedNickInfo.Pending)
				{
					return a; 
				}

			}

			return null;
		}


		/// <summary>
		/// Same as the pending lookup, but it matches only approved reservations; the first match
		/// wins, or null if there is none.
		/// </summary>
		public Affiliate GetByOccupantJIDWithApprovedNickName(JabberID occupantJID)
		{
			string	resource = occupantJID.Resource;

			foreach(Affiliate a in Values)
			{
				if(JabberID.NormalizeResource(a.ReservedNickName).Equals(resource) && a.HasAllowedReservedNickName)
					return a; 
			}

			return null;
		}




		public bool Contains(Affiliate itm)
		{
			if(itm == null)
				throw new ArgumentNullException("itm"); 

			return Contains(itm.BareJID); 
		}


		/// <summary>
		/// Returns a new dictionary, which is empty when no affiliate has the requested
		/// affiliation.
		/// </summary>
		public AffiliateDictionary GetAffiliates(MUCAffiliationEnum affiliation)
		{
			AffiliateDictionary matching = new AffiliateDictionary(); 
			

			foreach(Affiliate a in Values)
			{
				if(a.Affiliation == affiliation)
					matching.Add(a); 
			}

			return matching; 
		}
		//----------------------------------------------------------------
		
	}
	#endregion

}
