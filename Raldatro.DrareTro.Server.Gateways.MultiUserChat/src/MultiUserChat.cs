using System;
using System.Configuration;
using System.Data;
using System.Timers;
using System.Xml.Serialization;

using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.Message;
using Raldatro.DrareTro.Core.MultiUserChat.Presence;


using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Management;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat {
	/// <summary>
	/// Provides methods for eliminating redundant code when sending packets from a gateway.
	/// </summary>
	public sealed class PacketSend {
		private PacketSend() {}

		/// <summary>
		/// Sends a broadcast from a room with the destinations set to the occupants of the room.
		/// </summary>
		public static void BroadcastToOccupants (Room rm, AbstractMessagePacket p, PacketHandlerBase ph) {
			// The counter choice is made once, before the loop, so every recipient bumps the same
			// counter. An empty room sends nothing and counts nothing.
			bool incrGCMessageCounter = (p is GroupChatMessage);
			// SocketID -1 hands delivery to routing instead of the socket the packet came in on.
			p.SocketID = -1L;
			// The same packet object is reused for each occupant and only To changes. That is only
			// correct if SendAndForget is finished with the packet before the next iteration
			// overwrites To.
			foreach (Occupant curOcc in rm.Occupants.Values) {
				p.To = curOcc.FullJID;
				ph.SendAndForget (p);
				if (incrGCMessageCounter) {
					MUCPerformanceMonitors.Instance.GroupchatMessagesSentIncrement ();
				} else {
					MUCPerformanceMonitors.Instance.MessagesSentIncrement ();
				}
			}
		}

		/// <summary>
		/// Rebroadcasts a packet to all the members the given room on behalf of the given occupant.
		/// </summary>
		/// <param name="rm"></param>
		/// <param name="fromOccupant"></param>
		/// <param name="p"></param>
		/// <param name="ph"></param>
		public static void BroadcastToOccupants (Room rm, Occupant fromOccupant, Packet p, PacketHandlerBase ph) {
			// Determine if the target broadcast rolls allow for this message
			bool canSendPresence = ((p is PresencePacket && rm.ShouldBroadcastPresenceFrom (fromOccupant)) || !(p is PresencePacket));
			// The set from address
			p.From = fromOccupant.OccupantJID;
			// Setting the socket to -1 detaches the packet from the sender's connection, so each
			// copy is routed by its To address.
			p.SocketID = -1L;
			// Used to determine if method should translate addresses
			bool isMUCUserPresence = (p is Raldatro.DrareTro.Core.MultiUserChat.IMUCUserNamespace && p is PresencePacket);
			// Unknown stays in place unless one of the branches below picks a status. Only
			// moderators' copies are stamped with the value.
			MUCStatusEnum codeToWrite = MUCStatusEnum.Unknown;
			// First check if we're dealing with a room creation. If so, apply
			// the room creation status
			if (rm.JustCreated == true && rm.Locked == true && p is OccupantAvailableResponse) {
				// This branch applies only to the first available-presence of a new room that is
				// still locked. It takes priority over any status code already on the packet.
				codeToWrite = MUCStatusEnum.RoomCreated;
			} else if (p is Raldatro.DrareTro.Core.MultiUserChat.IMUCUserNamespace) {
				codeToWrite = WConvert.ToIMUCUserNamespace (p).StatusCode;
			}
			// Check if the message that is being sent is a group chat
			// message, allow it to be cached if it is
			if (!isMUCUserPresence && p is GroupChatMessage) {
				// History is written once before the fan-out, so it does not depend on how many
				// occupants there are. Presence in the MUC user namespace never reaches this line.
				MessageHistory.Write (rm, WConvert.ToGroupChatMessage (p), fromOccupant);
			}
			bool incrGCMessageCounter = (p is Raldatro.DrareTro.Core.MultiUserChat.Message.GroupChatMessage) ||
				(p is Raldatro.DrareTro.Core.MultiUserChat.Message.ChangeSubjectMessage);
			bool incrMessageCounter = (p is Raldatro.DrareTro.Core.Message.AbstractMessagePacket);

			Packet fromPacket = null;
			Raldatro.DrareTro.Core.MultiUserChat.IMUCUserNamespace muc;
			// Each pass rewrites ItemJID and StatusCode on the one shared packet. That means every
			// field has to be set again for each occupant, or the previous recipient's value leaks
			// into the next copy.
			foreach (Occupant curOcc in rm.Occupants.Values) {
				// Check if we are dealing with a translated packet address
				if (isMUCUserPresence) {
					muc = WConvert.ToIMUCUserNamespace (p);
					// Translate address
					if (rm.Anonymous == false && rm.SemiAnonymous == true) {
						if (curOcc.Role == MUCRoleEnum.Moderator) {
							// Presence availability packets sent by a moderator in
							// a non-anonymous room MUST include the real JabberID
							// in the item element's 'jid' attribute
							muc.ItemJID = fromOccupant.FullJID;
						} else {
							// A non-moderator in a semi-anonymous room gets an empty JID, which
							// hides the sender's real address.
							muc.ItemJID = new JabberID ();
						}
					} else if (rm.Anonymous == false && rm.SemiAnonymous == false) {
						// Presence availability packets sent by a participant in
						// a fully non-anonymous room MUST include the real
						// JabberID in the item element's 'jid' attribute
						muc.ItemJID = fromOccupant.FullJID;
					}
					// If we are addressing the packet to a moderator, write
					// the status code.
					if (curOcc.Role == MUCRoleEnum.Moderator) {
						muc.StatusCode = codeToWrite;
					}
				}
				// The sender is skipped here and gets a copy after the loop instead. A presence
				// blocked by the broadcast roles still goes back to the sender.
				if (canSendPresence && (curOcc.EqualsOccupant (fromOccupant) == false)) {
					p.To = curOcc.FullJID;
					ph.SendAndForget (p);
				}
				// The sender's copy is saved at the point the loop reaches the sender, so it
				// reflects the ItemJID and StatusCode written for the sender's own role.
				if (curOcc.EqualsOccupant (fromOccupant)) {
					// Packet must be modified before sending.  Since packethandlers
					// in infrastructure do not permit returning packets.  Instead
					// the packet from handler must relay the packet once to send back
					// to the client occupant who's packet caused the handler to fire.
					if (isMUCUserPresence) {
						// The packet is cloned because the following iterations keep changing the
						// shared packet's address fields. Other packet types are never rewritten,
						// so the same object is enough for them.
						fromPacket = WConvert.ToPacket (p.Clone ());
					} else {
						fromPacket = p;
					}
				}
				// Counters tick once per occupant, including the sender and occupants skipped by
				// the role filter. For example, 5 occupants gives 5 increments.
				if (incrMessageCounter) {
					if (incrGCMessageCounter) {
						MUCPerformanceMonitors.Instance.GroupchatMessagesSentIncrement ();
					} else {
						MUCPerformanceMonitors.Instance.MessagesSentIncrement ();
					}
				}
			} // next occupant
			// If fromPacket is not null, a packet was saved
			// to be re-sent to the originating occupant
			if (fromPacket != null) {
				// The sender's copy is sent last, after every other occupant has been handled.
				fromPacket.To = fromOccupant.FullJID;
				ph.SendAndForget (fromPacket);
			}
		}

		/// <summary>
		/// Handles presence funneling.  Sends the presence of each occupant to the toOccupant.
		/// </summary>
		public static void FunnelPresence (Room rm, Occupant toOccupant, PacketHandlerBase ph) {
			JabberID recipientJID = toOccupant.FullJID;
			// Determine if the target broadcast rolls allow for this message
			bool isNonAnonymous = false;
			// Determine addressing; If the room is set to nonAnonymous then
			// the item namespace needs to be added to each of these response
			// packets
			if (rm.Anonymous == false &&
				rm.SemiAnonymous == true && toOccupant.Role == MUCRoleEnum.Moderator) {
				// Presence availability packets sent to a moderator in
				// a non-anonymous MUST include the real
				// JabberID in the item element's 'jid' attribute
				isNonAnonymous = true;
			} else if (rm.Anonymous == false && rm.SemiAnonymous == false) {
				// Semi-anonymous rooms: Presence availability packets sent 
				// to any participantin a semi-anonymous room MUST include 
				// the real JabberID in the item element's 'jid' attribute
				isNonAnonymous = true;
			}
			// This loop sends one presence for each other occupant whose role is broadcast. The
			// recipient never receives its own presence from here.
			foreach (Occupant curOcc in rm.Occupants.Values) {
				if (curOcc.EqualsOccupant (toOccupant) == false &&
					rm.ShouldBroadcastPresenceFrom (curOcc)) {
					OccupantAvailableResponse pkt = curOcc.GetAvailablePresenceAsPacket ();
					pkt.From = curOcc.OccupantJID;
					pkt.To = recipientJID;
					if (isNonAnonymous) {
						// The real JID is exposed only when the room settings and the recipient's
						// role allow it, as worked out above. Otherwise ItemJID keeps whatever the
						// presence packet already carried.
						pkt.ItemJID = curOcc.FullJID;
					}
					ph.SendAndForget (pkt);
				} // Ignore self
			} // Next Occupant
		}
	} // End Class

	/// <remarks>
	/// A Multi-User Chat server that complies with JEP-0045 for use with the DrareTro Server
	/// </remarks>
	[Traceable(TraceLevel.HighDebug)]
	public sealed class MultiUserChatGateway : 
		ConfigurableInProcessGatewayBase<MultiUserChatGatewayConfig,MultiUserChatDomainConfig> {
		#region ConstFields
		/// <summary>
		/// The interval between cleanup procedures.
		/// </summary>
		private const int CLEANUP_INTERVAL = 900000; // 15 minutes
		#endregion
		
		#region Private Fields

		/// <summary>
		/// This is assigned only in ReadConfiguration, so PresenceHandler is null until that method
		/// has run.
		/// </summary>
		private PresencePacketHandler _presenceHandler;
		private Type _myType = typeof (MultiUserChatGateway);
		/// <summary>
		/// This timer is created in Start and disposed in Stop.
		/// </summary>
		private Timer _cleanupTimer;

		#endregion

		#region Constructors

		/// <summary>
		/// ctor for a non packet response handler
		/// </summary>
		public MultiUserChatGateway(Gateways gatewaysCollection, SessionManager sm) : 
			base(gatewaysCollection, sm, "MultiUserChat") {
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Presence Handler
		/// </summary>
		public PresencePacketHandler PresenceHandler {
			get {
				return _presenceHandler;
			}
		}

		/// <summary>
		/// Description
		/// </summary>
		public override string FriendlyDescription {
			get {
				return "A Multi User Chat server implementation based on JEP-0045 for use with the DrareTro Server";
			}
		}

		/// <summary>
		/// Friendly Name
		/// </summary>
		public override string FriendlyName {
			get {
				return "Multi User Chat Gateway";
			}
		}

		/// <summary>
		/// Default Packet Handler
		/// </summary>
		public override bool IsDefaultPacketHandler {
			get {
				return false;
			}
		}

		/// <summary>
		/// Gateway prefix
		/// </summary>
		public override string NamePrefix {
			get {
				if (Configuration == null) {
					return "conference";
				}
				return Configuration.PrefixName;
			}
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// Performs the starting process of the MUC gateway
		/// </summary>
		public override void Start() {
            // If the configured version cannot be read, startup is aborted and the cause is kept
            // as the inner exception.
            string requiredVersion = null;
			try {
				// Make sure the database is of the correct version
				requiredVersion = Configuration.RequiredDatabaseVersion;
			} catch (Exception x) {
				string msg = "Unable to read DrareTro Database Version, aborting Server startup.";
				if (WTrace.TraceEnabled) {
					WTrace.TraceError ("Server", _myType, msg);
				}
				throw new ApplicationException (msg, x);
			}
			// Lockdown before comparing program expected version
			// with actual version in database: Comparing Strings!
			DataSet ds = MUCDBVersions.ReadLatestDraretroDatabaseVersion ();
			// The DataSet is disposed on every path, including the throws that abort startup.
			try {
				if (ds.Tables [0].Rows.Count == 0) {
					if (WTrace.TraceEnabled) {
						WTrace.TraceError ("Server", _myType, "No database version was returned from the database, aborting Server startup.");
					}
					throw new ApplicationException ("No database version was returned from the database, aborting Server startup.");
				}
				string actualVersion = Convert.ToString (ds.Tables [0].Rows [0] ["MaxDatabaseVersion"]);
				// The comparison is an exact, case-sensitive ordinal string match. For example,
				// "2.0" and "2.0.0" count as different versions.
				if (string.Equals (requiredVersion, actualVersion) == false) {
					string msg = string.Format 
						("Incorrect Multi User Chat Database Version - Required Version '{0}', Actual Version '{1}', aborting Server startup. ",
						requiredVersion, actualVersion);
					if (WTrace.TraceEnabled) {
						WTrace.TraceError ("Server", _myType, msg);
					}
					throw new ApplicationException (msg);
				}
			} finally {
				ds.Dispose ();
			}

			// The rooms are reset only on the transition from the configuration-loaded state, not
			// on every Start.
			if (CurrentState == ManageableState.Stopped) {
				// Refresh all active Rooms to have zero occupants
				// Simulates cleaning of Room Locks dictionary.
				RoomsData.CleanUpRoomsAtStart ();
			}
			// Reset the MUC perf counters
			MUCPerformanceMonitors.Instance.Reset ();
			// Start the clean up timer
			_cleanupTimer = new Timer (CLEANUP_INTERVAL);
			_cleanupTimer.AutoReset = true;
			_cleanupTimer.Start ();
			// The handler is attached after Start, so a tick cannot arrive before it is wired.
			// That is only guaranteed because the first interval is 15 minutes long.
			_cleanupTimer.Elapsed += new ElapsedEventHandler (
				_cleanupTimer_Elapsed);
			// Start Performing baseclass starting function
			base.Start ();
		} // End Public Start
		public override void Stop() {
			if (_cleanupTimer != null) {
				try {
					// The handler is detached only while the timer is enabled. Dispose runs either
					// way, and any failure is swallowed so that base.Stop always runs.
					if (_cleanupTimer.Enabled) {
						_cleanupTimer.Stop ();
						_cleanupTimer.Elapsed -= new ElapsedEventHandler (
							_cleanupTimer_Elapsed);
					}
					_cleanupTimer.Dispose ();
				} catch {}
			}
			base.Stop ();
		} // End Public Stop

		#endregion

		#region Public Methods
		///<summary>
		///Allows for modifying of the Packet's To and From memebers prior to packet
		///delivery.  This is used in <see cref="ProcessIncomingPacket"/>
		/// method prior to calling the <see cref="PacketHandler.RaisePacketEvent"/> method.
		///</summary>
		///<param name="p">The <see cref="Packet"/> that needs its to and from 
		///members to be modified.
		///</param>
		///<returns>
		///true if successful, false otherwise.
		///</returns>
		protected override bool OnTranslatePacketToFromAddress(Packet p) {
			// check for case where address already set
			if (p.To.IsFullJID () == false || p.From.IsFullJID () == false) {
				// Packets without full JIDs at both ends are left to the default translation.
				return base.OnTranslatePacketToFromAddress (p);
			}
			// Only packets with a full jid may be routed properly.
			// Get the room based on where the packet is going
			Room rm = RoomFactory.GetRoom (p.To.BareJID, true, false);
			if (rm == null) {
				if (WTrace.TraceEnabled) {
					WTrace.TraceWarning ("Packet Routing", _myType, 
						"Received request destined for unknown user.");
				}
				SessionManager.Server.HandleException (new ItemNotFoundPacketException (
					string.Empty, p));
				// Each failure is reported through HandleException, and returning false means the
				// packet is not delivered.
				return false;
			}
			if (rm.Occupants.ContainsByFullJID (p.From) == false) {
				if (WTrace.TraceEnabled) {
					WTrace.TraceWarning ("Packet Routing", _myType, 
						"Received request from unknown gateway user.");
				}
				SessionManager.Server.HandleException (
					new NotAcceptablePacketException (
					String.Format ("The entity at {0} could not translate your real JabberID to the entity JabberID.", p.From.Server), p));
				return false;
			}
            // This looks up the occupant by occupant JID (room/nick), which is different from the
            // full-JID lookup above.
            Occupant toOcc = rm.Occupants [p.To];
			if (toOcc == null) {
				if (WTrace.TraceEnabled) {
					WTrace.TraceWarning ("Packet Routing", _myType, 
						"Received request for unknown room occupant.");
				}
				SessionManager.Server.HandleException (new ItemNotFoundPacketException (
					String.Format ("The entity at {0} could not not be found in the room.", p.From.Server), p));
				return false;
			}
			// Get mapped address
			Raldatro.DrareTro.Base.JabberID toJabberID = toOcc.FullJID;
			Occupant fromOcc = rm.Occupants.GetItemByFullJID (p.From);
			// fromOcc cannot be null here, because the sender's full JID was checked against the
			// room above.
			Raldatro.DrareTro.Base.JabberID fromJabberID = fromOcc.OccupantJID;
			// Route it
			p.To = toJabberID;
			p.From = fromJabberID;
			p.SocketID = -1L;
			return true;
		}

		/// <summary>
		/// Reads the database settings from the configuration and preps gateway
		///</summary>                                
		public override void ReadConfiguration() {
			// The cache is cleared before the connection settings change, so no entries tied to
			// the old source survive.
			MUCDataAccessLibraryBase.InvalidateCache();
			MUCDataAccessLibraryBase.ConnectionString = Configuration.ConnectionString;
			MUCDataAccessLibraryBase.DataHelperAssembly = Configuration.DataHelperAssembly;
			MUCDataAccessLibraryBase.DataHelperTypeName = Configuration.DataHelperTypeName;
			MUCDataAccessLibraryBase.DataHelperTypeVersion = MUCDataAccessLibraryBase.ConvertToDataSourceVersionEnum (
				Configuration.DataHelperTypeVersion);
			// Clear packetHandlers so that this can be
			// called to refresh the database connection string
			PacketHandlers.Clear ();
			// Add packetHandlers to gateway
			PacketHandlers.ScanClassForPacketHandlers (new GroupChatMessageHandler (this));
			PacketHandlers.ScanClassForPacketHandlers (new MessagePacketHandler (this));
			_presenceHandler = new PresencePacketHandler (this);
			PacketHandlers.ScanClassForPacketHandlers (
				_presenceHandler); 
			PacketHandlers.ScanClassForPacketHandlers (
				new IQCancelRoomConfigurationHandler (this)); 
			PacketHandlers.ScanClassForPacketHandlers (
				new IQCreateInstantRoomHandler (this)); 
			PacketHandlers.ScanClassForPacketHandlers (
				new IQRoomConfigurationHandler (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new IQRoomConfigurationOptionsHandler (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new IQDestroyRoomHandler (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new ChangeSubjectMessageHandler (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new DeclineInvitationMessageHandler (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new InvitationMessageHandler (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new PresenceErrorHandler (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new MessageErrorHandler (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new IQOwnerGetPacketHandler (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new IQOwnerSetPacketHandler (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new IQAdminGetPacketHandler (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new IQAdminSetPacketHandler (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new IQRegisterHandler (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new IQRegisterInfoHandler (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new IQRegisterRemoveHanlder (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new IQBrowseHandler (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new IQDiscoInfoHandlers (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new IQDiscoItemsHandlers (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new IQCommandHandlers (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new IQDatasetEnabledCommandHandlers (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new IQTimeHandlers (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new IQVersionHandlers (this));
			PacketHandlers.ScanClassForPacketHandlers (
				new IQPingHandlers (this));
			AdHocCommandProcessor.AddCommand (
				new GetGlobalOwnerConfigCommand (this));
			AdHocCommandProcessor.AddCommand (
				new GetRoomOwnerConfigCommand (this));
			AdHocCommandProcessor.AddCommand (
				new SetGlobalOwnerConfigCommand (this));
			AdHocCommandProcessor.AddCommand (
				new SetRoomOwnerConfigCommand (this));
			AdHocCommandProcessor.AddCommand (
				new SetComponentSettingsCommand (this));
			AdHocCommandProcessor.AddCommand (
				new GetComponentSettingsCommand (this));													
		} // End Public ReadConfiguration
		#endregion

		#region Protected Features

		///<summary>
		///Should return a list of the features of the gateway or a packet I can use to get at the
		///features.
		///The list for a Jabber enabled entity should contain  a list of the namespaces 
		///in use for the respective component. These features are then used by the requesting
		///entity to decide closer uses of that entity
		///<note type="inheritinfo">Override!</note>
		///</summary>
		///<returns>A <see cref="DiscoveryInfoFeatures"/> object representing the features of the 
		///current entity.</returns>
		public override DiscoveryInfoFeatures FeatureList(
			DiscoveryInfoRequest p,
			object state) {
			// An empty node means a plain disco#info query on the service or a room. Occupant
			// queries fall through and get an empty feature list.
			if (p.Node.Equals (String.Empty)) {
				switch (DiscoHelper.GetDiscoType (p.ToPacket)) {
					case DiscoAddressType.Chatroom:
						return Room.GetDiscoFeatures (p.To);
					case DiscoAddressType.Service:
						return DiscoHelper.GetServiceFeatures ();
					default:
						break;
				}
			} else if (p.Node.Equals (DiscoHelper.TrafficNode)) {
				// The traffic node is recognized by CanHandleNode, but here it is answered with a
				// not-implemented error that lets processing continue.
				throw new FeatureNotImplementedPacketException ("This service does not limit namespaces in Multi User Chat",
					p, PacketExceptionActionTypeEnum.Continue);
			}
			return new DiscoveryInfoFeatures ();
		} // End Featurelist

		///<summary>
		///Should return an array of <see cref="DiscoveryInfoIdentities"/> that represent the
		///identities this entity claims to be.  A Jabber enabled entity must return at least one
		///identity pair for any disco#info request.
		///<note type="inheritinfo">Override!</note>
		///</summary>
		///<remarks>
		///The identity pair consists of category and type.  This identity pair is used by 
		///requesting entities to discover the type of service they are dealing with.
		///</remarks>
		///<returns>A <see cref="DiscoveryInfoIdentities"/> object representing the 
		///features of the current entity.</returns>
		public override DiscoveryInfoIdentities IdentityList(
			DiscoveryInfoRequest p,
			object state) {
			if (p.Node.Equals (String.Empty)) {
				switch (DiscoHelper.GetDiscoType (p.ToPacket)) {
					case DiscoAddressType.Chatroom:
						return Room.GetDiscoIdentities (p.To);
					case DiscoAddressType.Service:
						return DiscoHelper.GetServiceIdentities (
							Configuration.ServiceName);
					default:
						break;
				}
			} else if (p.Node.Equals (DiscoHelper.RegistrationNode) &&
				DiscoHelper.GetDiscoType (p) == DiscoAddressType.Chatroom) {
				// The sender's bare JID is passed so the reply can depend on who is asking.
				return Room.GetDiscoIdentities (p.To, p.From.BareJID);
			}

			return new DiscoveryInfoIdentities ();
		} // End IdentityList
		
		///<summary>
		///May return an array of <see cref="DiscoveryItem"/> that represent the
		///entities this entity has discovered via explicit requests.
		///If no entities are known to this entity then the empty instance of 
		///<see cref="DiscoveryItems"/> is returned.
		///<note type="inheritinfo">Override!</note>
		///</summary>
		///<remarks>
		///This is allowable because some entities may provide indexes for others.
		///</remarks>
		///<returns>A <see cref="DiscoveryItems"/> object representing the
		/// items discovered by this entity or an empty instance of it.</returns>
		public override DiscoveryItems ItemsQuery(
			DiscoveryItemsRequest p,
			object state) {
			if (p.Node.Equals (String.Empty)) {
				switch (DiscoHelper.GetDiscoType (p.ToPacket)) {
					case DiscoAddressType.Chatroom:
						return Room.GetDiscoItems (p.To);
					case DiscoAddressType.Service:
						// Get the root Domain, we don't want to include
						// subdomains that the server aggregates.
						bool isGlobalOwner = MUCPolicies.IsGlobalOwner (
							p.From, SessionManager.GetRootDomainName (p.To.Server), SessionManager);
						return DiscoHelper.GetServiceItems (p.To, !isGlobalOwner);
				}
			}
			return new DiscoveryItems ();
		} // End ItemsQuery

		///<summary>
		///Friendly descriptor of this <see cref="IInProcessGateway"/>.
		///<note type="inheritinfo">Override!</note>
		///</summary>
		public override string Name {
			get {
				if (Configuration == null) {
					return "Multi User Chat";
				}
				return Configuration.PrefixName + " - Multi User Chat";
			}
		}

		///<summary>
		///Extended Info Query supported namespaces should be returned here 
		///if supported
		///<note type="inheritinfo">Override!</note>
		///</summary>
		public override PacketExtensions InfoExtensions(DiscoveryInfoRequest p,
		object state) {
			if (p.Node.Equals (String.Empty)) {
				DiscoAddressType discoType = DiscoHelper.GetDiscoType (p);
				if (discoType == DiscoAddressType.Chatroom) {
					return Room.GetDiscoInfoExtensions (p.To);
				}
			}
			// Null means the reply carries no extensions. Service and occupant addresses never get
			// any.
			return null;
		}

		///<summary>
		///Method to determine if node string is used by this gateway
		///</summary>
		///<note type="inheritinfo">Override!</note>
		public override bool CanHandleNode(String nodeName) {
			return base.NodeName.Equals (nodeName) || 
				nodeName.Equals (DiscoHelper.TrafficNode) ||
				nodeName.Equals (DiscoHelper.RegistrationNode);
		}
		#endregion
		#region Event Handles
		/// <summary>
		/// This runs on a thread-pool thread. Exceptions are logged and swallowed so the repeating
		/// timer keeps running.
		/// </summary>
		private void _cleanupTimer_Elapsed(object sender, ElapsedEventArgs e) {
			try {
				RoomDictionary rooms = RoomFactory.GetAllRooms ();
				// History is cleaned before the unused locks are purged, and both work from the
				// same snapshot of rooms.
				MessageHistory.Cleanup (rooms);
				Room.PurgeUnusedLocks (rooms);
			} catch (Exception x) {
				if (WTrace.TraceEnabled) {
					WTrace.TraceError ("MUC Cleanup", _myType, 
						"Error occurred during MUC cleanup: {0}", x);
				}
			}
		}
		#endregion
	}

	#region Feature Response Helpers
	/// <summary>
	/// Holds only static members, so it is never instantiated.
	/// </summary>
	public class DiscoHelper {
		/// <summary>
		/// The category of the identity of the service.
		/// </summary>
		public const string ServiceIdentityCategory = "conference";
		/// <summary>
		/// The type of the identity of the service.
		/// </summary>
		public const string ServiceIdentityType = "text";
		/// <summary>
		/// The category of the identity of an occupant.
		/// </summary>
		public const string OccupantIdentityCategory = "client";
		/// <summary>
		/// The type of the identity of an occupant.
		/// </summary>
		public const string OccupantIdentityType = "pc";
		/// <summary>
		/// The traffic node
		/// </summary>
		public const string TrafficNode = "http://jabber.org/protocol/muc#traffic";
		/// <summary>
		/// The registration node
		/// </summary>
		public const string RegistrationNode = "x-roomuser-item";
		/// <summary>
		/// The category of the identity of a member.
		/// </summary>
		public const string MemberIdentityType = "member";
		/// <summary>
		/// Contains the instance of the features response.
		/// </summary>
		private static DiscoveryInfoFeatures _serviceFeatures;
		
		// Can't instantiate
		private DiscoHelper() {}

		/// <summary>
		/// Returns a non-null list of discovery items that represent public rooms.
		/// </summary>
		/// <remarks>
		/// This method ensures the discovery items returned are always non-null. However, 
		/// this method does not provide protection to the collection until the first
		/// call is made.
		/// </remarks>
		/// <returns></returns>
		public static DiscoveryItems GetServiceItems (JabberID serviceJID, bool publicOnly) {
			RoomDictionary rooms = null;
			if (publicOnly) {
				rooms = RoomFactory.GetPublicRooms (serviceJID);
			} else {
				rooms = RoomFactory.GetAllRooms (serviceJID);
			}
			// A null from the factory becomes an empty result, so callers never get null back.
			if (rooms == null) {
				return new DiscoveryItems ();
			}
			return rooms.GetDiscoItems ();
		}


		/// <summary>
		/// Returns the identies of the service.
		/// </summary>
		/// <param name="serviceName"></param>
		/// <returns></returns>
		public static DiscoveryInfoIdentities GetServiceIdentities (string serviceName) {
			DiscoveryInfoIdentities rtn = new DiscoveryInfoIdentities ();
		
			rtn = new DiscoveryInfoIdentities ();
			rtn.Add (ServiceIdentityCategory, ServiceIdentityType, serviceName);

			return rtn;
		}

		/// <summary>
		/// Gets an instance of the disco response. This method will always return
		/// the same instance.
		/// </summary>
		/// <returns></returns>
		public static DiscoveryInfoFeatures GetServiceFeatures () {
			// The first call builds the list once, and after that the same instance is shared. The
			// check is not locked, so two early calls can race to build it.
			if (_serviceFeatures == null) {
				_serviceFeatures = new DiscoveryInfoFeatures ();
				_serviceFeatures.Add ("http://jabber.org/protocol/muc");
				_serviceFeatures.Add ("http://jabber.org/protocol/disco#items");
				_serviceFeatures.Add ("http://jabber.org/protocol/disco#info");
				_serviceFeatures.Add ("http://jabber.org/protocol/commands");
			}
			return _serviceFeatures;
		}

		/// <summary>
		/// Gets the Disco Address Type of the given packet. packet can not be null.
		/// </summary>
		/// <param name="req"></param>
		/// <returns></returns>
		public static DiscoAddressType GetDiscoType (Packet req) {
			// The checks run in order from most specific to least. For example, room/nick is an
			// occupant and room@service is a chatroom. An address that is neither, such as a bare
			// domain, counts as the service.
			if (req.To.IsEmpty) {
				return DiscoAddressType.None;
			} else if (req.To.IsFullJID ()) {
				return DiscoAddressType.Occupant;
			} else if (req.To.IsBareJID ()) {
				return DiscoAddressType.Chatroom;
			}
			return DiscoAddressType.Service;
		}
	}
	#endregion

	[Traceable(TraceLevel.HighDebug)]
	public class MessageErrorHandler : ErrorPacketHandlerBase {
		public MessageErrorHandler(MultiUserChatGateway g) : base(g) {
		}
		[HandlesPacketOfTypeAttribute(typeof (Raldatro.DrareTro.Core.Message.MessageErrorPacket))]
		public void MessageErrorPacketHandler(PacketTransaction pt) {
			// Error replies addressed to the gateway are passed to the shared base handling.
			HandleErrorPacket (pt);
		}
	}
} // End Namespace
