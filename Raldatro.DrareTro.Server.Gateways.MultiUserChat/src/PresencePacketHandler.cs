using System;
using System.Threading;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.Presence;
using Raldatro.DrareTro.Core.MultiUserChat.Message;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	/// <summary>
	/// Handles presence packets sent to multi-user chat rooms.
	/// </summary>
	[Traceable( TraceLevel.Development2 )]
    public class PresencePacketHandler : PresencePacketHandlerBase
	{
		/// <summary>
		/// Kept as the gateway type for domain configuration, and cast to base types where
		/// configuration and the session manager are needed.
		/// </summary>
		MultiUserChatGateway _gw;
		private string TRACE_CATEGORY = "MUC Presence";

		public PresencePacketHandler(MultiUserChatGateway gw) : base(gw)
		{
			_gw = gw;
		}

		
        #region Presence

        [HandlesPacketOfType( typeof( AvailableRequest ) )]
		public void AvailableRequestHandler(PacketTransaction pt)
		{
			// Pull specific packet type out of transaction
			AvailableRequest request = WConvert.ToAvailableRequest( pt.Packet );

			// Be sure to mark handled or a leak will occur
			// and you can have exceptions reprocessed, perhaps
			// to the point of causing performance issues in
			// your entire app, so take this seriously!!
			try
			{
				if( request.To.IsFullJID() || request.To.IsBareJID() )
				{
					ReceivedDirectedPresence( request );

					// Use lock passed by reference instead of room 
					// so that lock can be released on room destruction.
					ReaderWriterLock rrl = Room.GetLock( request.To.BareJID );
					// Every handler takes the per-room writer lock, so joins, leaves and nick
					// changes for one room run one at a time. The wait has no limit.
					rrl.AcquireWriterLock( Timeout.Infinite );
					try 
					{
						Room rm = RoomFactory.GetRoom( request.To.BareJID, true, true );

						if( rm != null )
						{
							if( rm.Occupants.ContainsByFullJID( request.From ) )
							{		
								// The client is already in the room.  Change presence and/or change nick name.
								// Specific change messages will only be sent for public rooms.
								// Change Nickname
								
								// DataAccesssExceptions will be thrown from within this method
								// to be handled by this excepion handler
								Occupant o = rm.Occupants.GetItemByFullJID( request.From );
								// A presence to the bare room JID, or to the occupant's own
								// current room JID, carries no nick change. Only the presence is
								// updated and broadcast.
								if( request.To.IsBareJID() || o.OccupantJID.Equals( request.To) )
								{
									// If nick name wasn't changed, then just send out presence
									OccupantAvailableResponse pckt = o.ChangePresence( request );
									PacketSend.BroadcastToOccupants( rm, o, pckt, this );
								}
								else if( rm.Occupants.ContainsByOccupantJID(request.To ) )
								{
									SessionManager.Server.HandleException( 
										new ConflictPacketException( "The nick name you requested is in use.", 
										request, PacketExceptionActionTypeEnum.MUC ) );
								}
								else
								{
									// If they wanted a nick name change
									ChangeNickName( rm, o, request.To.Resource, request );
								}

							}
							else if( rm.Occupants.ContainsByOccupantJID( request.To ) )
							{
								SessionManager.Server.HandleException( 
									new ConflictPacketException( "The nick name you requested is in use.", 
									request, PacketExceptionActionTypeEnum.MUC ) );
							}
							else
							{
								// Join Room
								JoinRoom( ref rm, false, JoinRoomRequest.Create( request ) );
							}
						}
						else if( request.To.IsBareJID() )
						{
							SessionManager.Server.HandleException( 
								new JIDMalformedPacketException( "Presence packets must be send to a Full JID", 
								request, PacketExceptionActionTypeEnum.MUC ) );
						}
						else 
						{
							// Create Room and Join
							CreateRoom( request.To, false, JoinRoomRequest.Create( request ) );
						}
					}
					finally
					{
						// Released in finally so that an exception during join or create cannot
						// leave the room locked.
						rrl.ReleaseWriterLock();
					}
				}
				else
				{
					SessionManager.Server.HandleException( 
						new JIDMalformedPacketException( "Presence packets must be send to a Full JID", 
						request, PacketExceptionActionTypeEnum.MUC ) );
				}
			}
			catch( ParameterOverflowException ix )
			{
				if( WTrace.TraceEnabled )
					WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, 
						"Overflow error while processing {0} packet: {1}",
						request.GetType(), ix );

				SessionManager.Server.HandleException( 
					new BadRequestPacketException( ix.Message, 
					request, PacketExceptionActionTypeEnum.MUC ) );
			}
			finally
			{
				// Runs on every path, including exceptions other than the overflow case that
				// propagate out of the handler.
				pt.SetHandledTrueAllowFalse();
			}

		}

		[HandlesPacketOfType( typeof( JoinRoomRequest ) )]
		public void JoinRoomRequestHandler(PacketTransaction pt)
		{
			JoinRoomRequest request = WConvert.ToJoinRoomRequest( pt.Packet );

            // Be sure to mark handled or a leak will occur
            // and you can have exceptions reprocessed, perhaps
            // to the point of causing performance issues in
            // your entire app, so take this seriously!!
            try
            {
                if( request.To.IsFullJID() )
                {
                    ReceivedDirectedPresence(request);

					// Set inside the lock and acted on after it is released, so a presence from a
					// current occupant is rerouted to the available-request path.
					bool processAsAvailRequest = false;
					ReaderWriterLock rrl = Room.GetLock( request.To.BareJID );
					rrl.AcquireWriterLock( Timeout.Infinite );
					try 
					{
						Room rm = RoomFactory.GetRoom( request.To.BareJID, true, true );

						if( rm == null )
						{
							CreateRoom( request.To, true, request );
						}
						else if( rm.Occupants.ContainsByFullJID( request.From ) )
						{
							// This is an available/presence request
							processAsAvailRequest = true;
						}
						else if( rm.Occupants.ContainsByOccupantJID( request.To ) )
						{
							SessionManager.Server.HandleException( 
								new ConflictPacketException( "The nick name you requested is in use.", 
								request, PacketExceptionActionTypeEnum.MUC ) );
						}
						else
						{
							// Join room
							JoinRoom( ref rm, true, request );
						}
					}
					finally
					{
						rrl.ReleaseWriterLock();
					}

					// Runs only after this method's writer lock is released, so the
					// available-request path takes the room lock itself. The transaction is then
					// marked handled both there and in this method's finally.
					if( processAsAvailRequest )
					{
						// this is an available/presence request, so we'll reuse it
						AvailableRequestHandler( pt );
					}
                }
                else
                {
                    SessionManager.Server.HandleException( 
                        new JIDMalformedPacketException( "Presence packets must be sent to a Full JID", 
                        request, PacketExceptionActionTypeEnum.MUC ) );
                }
            }
            catch( ParameterOverflowException ix )
            {
				if( WTrace.TraceEnabled )
					WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, 
						"Overflow error while processing {0} packet: {1}",
						request.GetType(), ix );

				SessionManager.Server.HandleException( 
					new BadRequestPacketException( ix.Message, 
					request, PacketExceptionActionTypeEnum.MUC ) );
            }
            finally
            {
                pt.SetHandledTrueAllowFalse();
            }
		}

		[HandlesPacketOfType( typeof( UnavailableRequest ) )]
		public void UnavailableRequestHandler(PacketTransaction pt)
		{
			// Pull specific packet type out of transaction
			UnavailableRequest request = WConvert.ToUnavailableRequest( pt.Packet );

			// Be sure to mark handled or a leak will occur
			// and you can have exceptions reprocessed, perhaps
			// to the point of causing performance issues in
			// your entire app, so take this seriously!!

			try
			{
				if( request.To.IsFullJID() || request.To.IsBareJID() )
				{
					ReaderWriterLock rrl = Room.GetLock( request.To.BareJID );
					rrl.AcquireWriterLock( Timeout.Infinite );
					try 
					{
						// Leaving looks up the room with a different last argument than joining
						// does.
						Room rm = RoomFactory.GetRoom( request.To.BareJID, true, false );

						if( rm == null )
						{
							SessionManager.Server.HandleException( 
								new BadRequestPacketException( 
								string.Format( "The room {0} does not exist.", request.To ),
								request, PacketExceptionActionTypeEnum.RoomNotFound ) );
						}
						else if( rm.Occupants.ContainsByFullJID( request.From ) )
						{
							Occupant o = rm.Occupants.GetItemByFullJID( request.From );
							LeaveRoom( rm, o, request );
						}
						else
						{
							SessionManager.Server.HandleException( 
								new NotAllowedPacketException( 
								string.Format( "You are not in the {0} room .", request.To ),
								request, PacketExceptionActionTypeEnum.RoomNotFound ) );
						}
					}
					finally
					{
						rrl.ReleaseWriterLock();
					}
				}
				else
				{
					SessionManager.Server.HandleException( 
						new JIDMalformedPacketException( "Presence packets must be send to a Full JID", 
						request, PacketExceptionActionTypeEnum.MUC ) );
				}
			}
			catch( ParameterOverflowException ix )
			{
				if( WTrace.TraceEnabled )
					WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, 
						"Overflow error while processing {0} packet: {1}",
						request.GetType(), ix );

				SessionManager.Server.HandleException( 
					new BadRequestPacketException( ix.Message, 
					request, PacketExceptionActionTypeEnum.MUC ) );
			}

			finally
			{
				pt.SetHandledTrueAllowFalse();
			}

		}

        #endregion

        #region Common/Reused Methods

        /// <summary>
        /// This method is used for exiting a room
        /// </summary>
        /// <param name="rm"></param>
        /// <param name="o"></param>
        /// <param name="leaveRequest"></param>
        public void LeaveRoom(Room rm, Occupant o, UnavailableRequest leaveRequest)
        {
			try
			{
				OccupantUnavailableResponse pckt = o.GetUnavailablePresenceAsPacket(leaveRequest);
				// Broadcast while the occupant is still listed in the room, and only then removed.
				PacketSend.BroadcastToOccupants( rm, o, pckt, this );
				rm.OccupantParted( o );

				// Uses the same local-or-remote test as the join, so each decrement pairs with the
				// matching increment counter.
				if( _gw.SessionManager.IsJIDLocallyOnline( o.FullJID ) )
					MUCPerformanceMonitors.Instance.LocalOccupantDecrement();
				else
					MUCPerformanceMonitors.Instance.RemoteOccupantDecrement();
			}
			catch( StoredProcedureArgumentException )
			{				
                // A leave for a room that no longer exists is only traced. No error goes back to
                // the sender.
                if( WTrace.TraceEnabled )
					WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, 
					"Room {0} does not exist.  Leave request for {1} was ignored.",
					rm.JID, o.OccupantJID);
			}
        }

        /// <summary>
        /// This method allows changing the nick name.  The the following conditions fail
        /// the method will throw a Data Access Layer exception
        /// <ul>
        /// <li>The room does not exist</li>
        /// <li>The occupant does not exist in the room</li>
        /// <li>The new nickname already exists in the room</li>
        /// </ul>
        /// </summary>
        /// <param name="rm">Room that the occupant is in</param>
        /// <param name="o">Occupant</param>
        /// <param name="newNickName">The new nick name that the occupant wants change to</param>
        private void ChangeNickName(Room rm, Occupant o, string newNickName, AvailableRequest originalPacket)
        {
			try
			{
                // Clone jid for unavailable thread
                JabberID oldOccupantJID = WConvert.ToJabberID( o.OccupantJID.Clone() );
                NickNameChangePackets nccp = o.ChangeNickName( newNickName, rm );

                JabberID newOccupantJID = WConvert.ToJabberID( o.OccupantJID.Clone() );
                // The occupant's JID is briefly set back to the old nick so the unavailable
                // presence goes out under the name others knew. Then it is restored so the
                // available presence carries the new nick. This order must hold, or occupants see
                // the wrong name leave or arrive.
                o.OccupantJID = oldOccupantJID;
                PacketSend.BroadcastToOccupants( rm, o, nccp.Unavailable, this );

                o.OccupantJID = newOccupantJID;
				PacketSend.BroadcastToOccupants( rm, o, nccp.Available, this );
			}
            catch( DuplicateKeyException )
            {
                // Occupant tried to changed nick name to one in use
                if( WTrace.TraceEnabled )
					WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, 
					"User {0} in room {1} requested to change to nick name {2} but it was already in use",
					o.FullJID, o.OccupantJID.BareJID, newNickName);

                SessionManager.Server.HandleException( 
                    new ConflictPacketException( "Nick name is already in use.", 
                    originalPacket, PacketExceptionActionTypeEnum.MUC ) );
            }
			catch( StoredProcedureArgumentException )
			{				
  
                if( WTrace.TraceEnabled )
					WTrace.TraceWarning( TRACE_CATEGORY, this.MyType, 
					"Room {0} does not exist.  Occupant {1} unable to change nick name.",
					rm.JID, o.OccupantJID);

			}
            catch( NickNameExistsException )
            {
                // Occupant tried to changed nick name to one in use
                if( WTrace.TraceEnabled )
					WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, 
					"User {0} in room {1} requested to change to nick name {2} but it was already in use",
					o.FullJID, o.OccupantJID.BareJID, newNickName);

                SessionManager.Server.HandleException( 
                    new ConflictPacketException( "Nick name is already in use.", 
                    originalPacket, PacketExceptionActionTypeEnum.MUC ) );
            }
        }

        /// <summary>
        /// Lets a user join a room
        /// The the following conditions fail
        /// the method will throw a Data Access Layer exception
        /// <ul>
        /// <li>The room does not exist</li>
        /// <li>The room is full (someInt == roomMaxOccupants)</li>
        /// <li>The nick name already exists in the room</li>
        /// </ul>
        /// </summary>
        private Occupant JoinRoom(ref Room rm, bool isMUCUser, JoinRoomRequest joinRequest)
        {
			// The token pairs this start with the EndRoomJoin call in finally.
			long traceToken = MUCPerformanceMonitors.Instance.StartRoomJoin();
			try
			{
				// A locked room admits only its owners until configuration is complete. Everyone
				// else gets item-not-found.
				if( rm.Locked && rm.GetAffiliation(
					joinRequest.From, SessionManager ) != MUCAffiliationEnum.Owner )
				{
					if( WTrace.TraceEnabled )
						WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, 
						"User {0} tried to enter room {1} but it is locked and they are not an owner.",
						joinRequest.From, rm.JID );

					SessionManager.Server.HandleException( 
						new ItemNotFoundPacketException( "Room is locked until configuration is completed", 
						joinRequest, PacketExceptionActionTypeEnum.Locked ) );
					return null;
				}

				// The policy check is by sender and the room's root domain, and runs before any
				// occupant record is made.
				if( !MUCPolicies.CanUserJoinRoom( joinRequest.From, 
					SessionManager.GetRootDomainName( joinRequest.To.Server ), this.SessionManager ) )
				{
					if( WTrace.TraceEnabled )
						WTrace.TraceWarning( TRACE_CATEGORY, this.MyType, 
						"Unauthorized user {0} tried to join room {1}",joinRequest.From, joinRequest.To );

					SessionManager.Server.HandleException( 
						new ForbiddenPacketException( "You are not authorized to join the room.", 
						joinRequest, PacketExceptionActionTypeEnum.Unspecified ) );
					return null;
				}
	
				// Occupant.JoinRoom throws for password, affiliation, capacity and nick clashes.
				// These are turned into error packets by the catches below.
				Occupant o = Occupant.JoinRoom( rm, isMUCUser, joinRequest, SessionManager );

				OccupantAvailableResponse pckt = o.GetAvailablePresenceAsPacket();
				// Others are told of the new arrival first. Then the newcomer gets the existing
				// occupants' presence.
				PacketSend.BroadcastToOccupants( rm, o, pckt, this );

				// The availability packet will only be funneled
				// sent if there are now two or more occupants in the MUC
				if( rm.Occupants.Count > 1 )
				{
					// With only the new occupant in the room, there is no presence to pass back.
					PacketSend.FunnelPresence( rm, o, this );
				}
				
				// Service notices are sent only when the gateway configuration enables them. Each
				// notice is sent separately to the joining occupant.
				if( this._gw.Configuration.ServiceMessages )
				{
					if( rm.Locked )
					{
						GroupChatMessage lockedNotice = 
							new GroupChatMessage(rm.JID, o.FullJID, 
							"The room is locked until configuration is complete.");
						base.SendAndForget( lockedNotice );
					}
					if( rm.Public )
					{
						GroupChatMessage publicNotice = 
							new GroupChatMessage(rm.JID, o.FullJID, 
							"This room is public.  It can be seen by anyone with access to this service.");
						base.SendAndForget( publicNotice );
					}
					if( !rm.Anonymous )
					{
						GroupChatMessage notAnonymousNotice = 
							new GroupChatMessage(rm.JID, o.FullJID, "This room is not anonymous.");
						notAnonymousNotice.StatusCode = MUCStatusEnum.RoomNotAnonymous;
						base.SendAndForget( notAnonymousNotice );
					}
				}

				// Only send the subject to the occupant
				// if the subject isn't set to String.Empty
				if( !rm.Subject.Equals( String.Empty ) )
				{
					ChangeSubjectMessage csm = new ChangeSubjectMessage( 
						rm.SubjectChangedBy, o.FullJID, rm.Subject, rm.Culture );
					base.SendAndForget( csm );
				}

				// The history limits come from the join request, so a plain available request
				// turned into a join uses whatever that request carries.
				MessageHistory.Send( rm, o, joinRequest.MessageHistory.MaxStanzas, 
					joinRequest.MessageHistory.MaxChars, joinRequest.MessageHistory.Seconds, 
					joinRequest.MessageHistory.SinceLocalTime, joinRequest.MessageHistory.UseSinceValue, this );

				// Counted only after a successful join. Failed joins return early or throw before
				// this.
				if( _gw.SessionManager.IsJIDLocallyOnline( o.FullJID ) )
					MUCPerformanceMonitors.Instance.LocalOccupantIncrement();
				else
					MUCPerformanceMonitors.Instance.RemoteOccupantIncrement();

				return o;
			}			
			catch( StoredProcedureArgumentException )
			{				
				// Refresh the room from the DB.
				rm.RefreshOccupants();
				rm.RefreshAffiliates();

				if( rm.Occupants.ContainsByOccupantJID( joinRequest.To ) )
				{
					if( WTrace.TraceEnabled )
						WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, 
						"User {0} tried to join room as {1} but the nick name was already in use",
						joinRequest.From, joinRequest.To );

					SessionManager.Server.HandleException( 
						new ConflictPacketException( "Nick name is already in use.", joinRequest, 
						PacketExceptionActionTypeEnum.MUC ) );

				}
				else
				{						
					if( WTrace.TraceEnabled )
						WTrace.TraceWarning( TRACE_CATEGORY, this.MyType, 
						"User {0} tried to join room as {1} but an error occurred.  Attempting to create room.",
						joinRequest.From, joinRequest.To );

					// Try to create the room now, because an exception was
					// thrown trying to get the room.  This is good
					// in the case of a server crash, because we 
					// want to eliminate instances where a user can not
					// join a valid room that exists on disk.
					rm = CreateRoom( joinRequest.To.BareJID, isMUCUser, joinRequest );

					// CreateRoom has already joined the room with the same request, so return that occupant.
					return ( rm != null && rm.Occupants.ContainsByFullJID( joinRequest.From ) ) ?
						rm.Occupants.GetItemByFullJID( joinRequest.From ) : null;
				}
			}
            catch( NickNameExistsException )
            {
                // The nickname is already in use by another occupant
                if( WTrace.TraceEnabled )
					WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, 
					"User {0} tried to join room as {1} but the nick name was already in use",
					joinRequest.From, joinRequest.To );

                SessionManager.Server.HandleException( 
                    new ConflictPacketException( "Nick name is already in use.", joinRequest, 
                    PacketExceptionActionTypeEnum.MUC ) );
            }
			catch( InsufficientAffiliationException )
			{
				// The user does not have enough affiliation (permissions) to
				// join the room, so let them know that.
				if( WTrace.TraceEnabled )
					WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, 
						"User {0} tried to join room as {1} but they do not have permission",
						joinRequest.From, joinRequest.To );

				SessionManager.Server.HandleException( 
					new ForbiddenPacketException( "You do not have permission to join this room.", 
					joinRequest, PacketExceptionActionTypeEnum.Unspecified ) );
			}
            catch( InvalidPasswordException )
            {
                // The password is not valid, so let the user know that.
                if( WTrace.TraceEnabled )
					WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, 
						"User {0} tried to join room as {1} but they did not supply the correct password",
						joinRequest.From, joinRequest.To );

                SessionManager.Server.HandleException( 
                    new NotAuthorizedPacketException( "Invalid password.", 
                    joinRequest, PacketExceptionActionTypeEnum.Unspecified ) );
            }
			catch( MaxOccupantsReachedException ex )
			{
				// The room was full and could not be joined.
				if( WTrace.TraceEnabled )
					WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, 
						"User {0} tried to join room as {1} but they did not supply the correct password",
						joinRequest.From, joinRequest.To );

				SessionManager.Server.HandleException( 
					new NotAllowedPacketException( ex.Message, 
					joinRequest, PacketExceptionActionTypeEnum.Locked ) );
			}
            catch( DuplicateKeyException )
            {
                // The nickname is already in use by another occupant
                if( WTrace.TraceEnabled )
					WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, 
					"User {0} tried to join room as {1} but the nick name was already in use",
					joinRequest.From, joinRequest.To );

                SessionManager.Server.HandleException( 
                    new ConflictPacketException( "Nick name is already in use.", joinRequest, 
                    PacketExceptionActionTypeEnum.MUC ) );
            }
			finally
			{
				// Ends the join timing on every path, including early returns and handled
				// exceptions.
				MUCPerformanceMonitors.Instance.EndRoomJoin( traceToken );
			}

			// Reached only after a caught exception. A null result means the join did not happen
			// and the sender has already been sent an error.
			return null;
		}

		/// <summary>
		/// Allows users to create rooms if they have permission to
		/// </summary>
		/// <param name="ownerOccupantJID"></param>
		/// <param name="isMUCUser"></param>
		/// <param name="joinRequest"></param>
		private Room CreateRoom( JabberID ownerOccupantJID, bool isMUCUser, 
			JoinRoomRequest joinRequest )
		{

			// Track room creation
			long traceToken = MUCPerformanceMonitors.Instance.StartRoomCreation();
			// Creation timing covers the join that follows, so it includes join time.
			try
			{
				// Sanity Check - really shouldn't get here.
				if( !MUCPolicies.CanUserJoinRoom( joinRequest.From, 
					SessionManager.GetRootDomainName( joinRequest.To.Server ), this.SessionManager ) )
				{
					if( WTrace.TraceEnabled )
						WTrace.TraceWarning( TRACE_CATEGORY, this.MyType, 
							"Unauthorized user {0} tried to join room {1}",joinRequest.From, joinRequest.To );

					SessionManager.Server.HandleException( 
						new ForbiddenPacketException( "You are not authorized to join the room.", 
						joinRequest, PacketExceptionActionTypeEnum.Unspecified ) );
					return null;
				}
	
				// Create room could raise an exception.  It is expected
				// that it will not, but in the case that it does we want
				// to have a plan to recover.
				Room rm = Room.CreateRoom( _gw.Configuration, 
					_gw.GetDomainConfiguration( ownerOccupantJID.ServerJID ), 
					isMUCUser,	joinRequest, this );
				// The join's result is not checked. The room is returned even if the creator was
				// refused.
				JoinRoom( ref rm, isMUCUser, joinRequest );

				return rm;
			}
			catch( StoredProcedureArgumentException )
			{				
				// There was a problem creating the room because
				// it already existed.  This is not a big deal
				Room rm = RoomFactory.GetRoom( ownerOccupantJID.BareJID, true, true );
				JoinRoom( ref rm, isMUCUser, joinRequest );

				return rm;
			}
			finally
			{
				MUCPerformanceMonitors.Instance.EndRoomCreation( traceToken );
			}
		}
        #endregion
    }
}
