/*
 * Handles message packets sent to the multi-user chat service. A full-JID destination is a private
 * message between occupants. Under the room's reader lock, the sender must be an occupant by real
 * full JID and the target by occupant JID; the message is then readdressed and forwarded. A
 * bare-JID destination accepts only a registration approval form, which is processed under the
 * room's writer lock. Any other room message is refused, as are messages to the service itself.
 * All outcomes end in the finally block, which marks the transaction handled and stops the message
 * timer.
 */
using System;
using System.Threading;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.Trace;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.Presence;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	[Traceable( TraceLevel.Info )]
	public class MessagePacketHandler : MessagePacketHandlerBase
	{
		private MultiUserChatGateway _gw;
		private string TRACE_CATEGORY = "MUC Message";

		public MessagePacketHandler( MultiUserChatGateway gw ) : base( gw )
		{
			_gw = gw;
		}

 		[HandlesPacketOfType( typeof( MessagePacket ) )]
 		public void MessagePacketHandlerMethod( PacketTransaction pt )
 		{
			AbstractMessagePacket message = WConvert.ToAbstractMessagePacket(pt.Packet);

			// The key is closed in the finally block, so the timing ends on every path, including
			// the early returns and caught exceptions.
			long perfDataKey = MUCPerformanceMonitors.Instance.StartProcessingMessage();

			try
			{
				//Check the destination

				if ( message.To.IsFullJID() )
				{
					// The lock is per room, keyed by the room's bare JID; a reader lock is enough
					// because this path only reads the occupant list.
					System.Threading.ReaderWriterLock tmplock = Room.GetLock( message.To.BareJID );

					tmplock.AcquireReaderLock( Timeout.Infinite );

					try
					{
						Room rm = RoomFactory.GetRoom( message.To.BareJID, true, false );

						//Check if room exists

						if ( rm == null )
						{
							//*** Logging
							if ( WTrace.TraceEnabled )
								WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, "User {0} attempted to send message to non existant room {1}", message.From, message.To );

							SessionManager.Server.HandleException( new ItemNotFoundPacketException( "This room does not exist", message, PacketExceptionActionTypeEnum.Cancel ) );
						}
							//Check if occupant is in the room
						else
						{
							// The sender is matched by real full JID and the target by occupant
							// JID (the room address with a nick), the form a client uses to reach
							// another occupant.
							if ( rm.Occupants.ContainsByFullJID( message.From ) )
							{	
								if ( rm.Occupants.ContainsByOccupantJID( message.To ))
								{
									long perfDataPriv = MUCPerformanceMonitors.Instance.StartProcessingPrivateMessage();

									Occupant occTo = rm.Occupants[ message.To ];
									Occupant fromOcc = rm.Occupants.GetItemByFullJID( message.From );

									// The recipient gets the message at its real JID, while the
									// From address shows the sender's room JID rather than its
									// real one.
									message.To = occTo.FullJID;
									message.From = fromOcc.OccupantJID;

									message.SocketID = -1;
									SendAndForget( message );

									MUCPerformanceMonitors.Instance.StopProcessingPrivateMessage( perfDataPriv );

									MUCPerformanceMonitors.Instance.PrivateMessagesReceivedIncrement();
									MUCPerformanceMonitors.Instance.PrivateMessagesSentIncrement();

									//*** Logging
									if ( WTrace.TraceEnabled )
										WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType,"Occupant {0} sent private message to occupant {1}: ", fromOcc.OccupantJID, occTo.OccupantJID, message );
								}
								else //private message to non existant occupant
								{
									//*** Logging
									if ( WTrace.TraceEnabled )
										WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, "User {0} attempted to send private message to non existant occupant {1}", message.From, message.To );

									// The target nick is not in the room; this is reported with
									// the Auth action.
									SessionManager.Server.HandleException( new ItemNotFoundPacketException( string.Format( "The user {0} is not an occupant of this room", message.To ), message, PacketExceptionActionTypeEnum.Auth ) );
								}
							}
							else //Message from unknown occupant/occupant not in room
							{
								//*** Logging
								if ( WTrace.TraceEnabled )
									WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, "User {0} is not an occupant and attempted to send private message to occupant {1}", message.From, message.To );

								SessionManager.Server.HandleException( new ForbiddenPacketException( "You are not an occupant of this room", message, PacketExceptionActionTypeEnum.Auth ) );
							}
						}
					}
					finally
					{
						tmplock.ReleaseReaderLock();
					}
				}
				else if ( message.To.IsBareJID() ) //send to whole room
				{
					// Stays true unless the registration-approval branch runs; it is then cleared
					// so that no second error is sent.
					bool exceptionAllowed = true;

					//Is the message a registration approval?
					if ( message.Type.Equals( "" ) && message.Extensions.Contains( typeof( DataSubmit ) ) )
					{
						// Only a message with an empty Type that carries a DataSubmit counts as an
						// approval.
						DataSubmit dataSubForm = (DataSubmit) message.Extensions [ typeof( DataSubmit ) ];

						if ( !dataSubForm.Fields.Contains( "FORM_TYPE" ) )
						{
							SessionManager.Server.HandleException( new BadRequestPacketException( "Unknown submit form type", message, PacketExceptionActionTypeEnum.Modify ) );
							return;
						}	
	
						// The FORM_TYPE field must be exactly the muc#register namespace; any
						// other form is a bad request.
						if ( !dataSubForm.Fields[ "FORM_TYPE" ].Value.Equals( "http://jabber.org/protocol/muc#register" ) )
						{
							SessionManager.Server.HandleException( new BadRequestPacketException( "Unknown submit form type", message, PacketExceptionActionTypeEnum.Modify ) );
							return;
						}
	
						ReaderWriterLock tmplock = Room.GetLock( message.To.BareJID );
	
						// A writer lock is used because this path changes the affiliate's stored
						// nickname data and possibly its affiliation.
						tmplock.AcquireWriterLock( Timeout.Infinite );
	
						try
						{
							Room rm = RoomFactory.GetRoom( message.To.BareJID, true, false );
		
							//Check if room exists
		
							if ( rm == null )
							{
								//*** Logging
								if ( WTrace.TraceEnabled )
									WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, "User {0} attempted to send message to non existant room {1}", message.From, message.To );
				
								SessionManager.Server.HandleException( new ItemNotFoundPacketException( "This room does not exist", message, PacketExceptionActionTypeEnum.Cancel ) );
							}		
							else
							{
								// Approval requires registration to be enabled in the room and a
								// sender whose affiliation meets Admin.
								if ( rm.AllowRegistration && rm.GetAffiliation( message.From, this.SessionManager ).HasRequiredAffiliation( MUCAffiliationEnum.Admin ) )
								{
									ReservedNickName nickName = new ReservedNickName();
	
									IQRegisterHandler.ParseFormToNickName( dataSubForm, nickName, true );
			 				 						
									//Get affiliate
									Affiliate a = rm.Affiliates.GetByOccupantJIDWithPendingNickName( new JabberID( message.To.ToBareString(), nickName.NickName ) );
			
									//Check if the nick was reserved in this room
									if ( a == null )
									{
										// The affiliate is looked up by the room's bare JID with
										// the submitted nick, among nicknames still pending.
										SessionManager.Server.HandleException( new ItemNotFoundPacketException( "Nick name is not associated with this room", message, PacketExceptionActionTypeEnum.Cancel ) );
									}
									else
									{
										// The stored nickname info is written into the approval
										// form first and the submitted values after it, and the
										// merged form is then parsed back into the stored info.
										DataForm form = RoomRegistrationFields.BuildRegistrationApprovalForm();
			
										//Copy over other form fields
										IQRegisterHandler.ParseNickNameToForm( form, a.ReservedNickInfo );
			
										IQRegisterHandler.ParseNickNameToForm( form, nickName );
			
										//Create submit form
										DataSubmit resultSubmit = form.CreateSubmitForm();
										
										IQRegisterHandler.ParseFormToNickName( resultSubmit, a.ReservedNickInfo, true );
											
										// Pending is cleared whether the registration was allowed
										// or denied.
										a.ReservedNickInfo.Pending = false;
		
										if ( a.ReservedNickInfo.Allowed )
										{
											// Only an affiliate with no affiliation is promoted to
											// Member; affiliates that already have an affiliation
											// keep it.
											switch ( a.Affiliation )
											{
												case MUCAffiliationEnum.NoAffiliation:
													AffiliationChangeWorkflow.ChangeAffiliation( message, rm, a, MUCAffiliationEnum.Member, MUCAffiliationEnum.Owner, message.From.BareJID, "Registration", this );	
													break;
											}
										}
			
										// The affiliate is saved in both the allowed and denied
										// cases.
										a.Save();
									}
								}
								else
								{
									SessionManager.Server.HandleException( new NotAllowedPacketException( "You are not authorized to register a user.", message, PacketExceptionActionTypeEnum.Cancel ) );
								}
							}
						}
						finally
						{
							tmplock.ReleaseWriterLock();
						}	
		
						// Set even if an error was reported inside the branch, so the generic
						// forbidden error below is not sent as well.
						exceptionAllowed = false;
					}
	
					if ( exceptionAllowed )
					{
						//*** Logging
						if ( WTrace.TraceEnabled )
							WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, "User {0} attempted to send message of type {1} to room {2}", message.From, message.Type, message.To );
						
						// Any other message to the bare room address is refused, naming its type.
						SessionManager.Server.HandleException( new ForbiddenPacketException(string.Format("You are not allowed to send messages of type {0} to a room", message.Type ), message, PacketExceptionActionTypeEnum.Cancel ) );
					}
				}
				else //invalid destination
				{
					//*** Logging
					if ( WTrace.TraceEnabled )
						WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, "User {0} attempted to send message to the service {1}", message.From, message.To );
						
					// The destination is neither full nor bare, so it is the service address
					// itself.
					SessionManager.Server.HandleException( new ForbiddenPacketException( "You are not allowed to send messages to the service", message, PacketExceptionActionTypeEnum.Cancel ) );
				}
			}
			catch ( DataAccess.ParameterOverflowException e )
			{
				// An overflow is answered as a bad request with the Modify action and the
				// exception's message.
				if ( WTrace.TraceEnabled )
					WTrace.TraceVerbose( TRACE_CATEGORY, this.MyType, "Overflow error while processing {0} packet: {1}", message.GetType(), e );
		
				SessionManager.Server.HandleException( new BadRequestPacketException( e.Message, message, PacketExceptionActionTypeEnum.Modify ) );
			}
			catch ( Exception e )
			{
				// Any other failure is logged as an error and answered as an internal server error
				// with the Wait action.
				if ( WTrace.TraceEnabled )
					WTrace.TraceError( TRACE_CATEGORY, this.MyType, "Error while processing {0} packet: {1}", message.GetType(), e );
		
				SessionManager.Server.HandleException( new InternalServerErrorPacketException( "Error processing packet", message, PacketExceptionActionTypeEnum.Wait ) );
			}
			finally
			{		
				// Runs on every path, including the early returns, so the transaction is always
				// marked handled.
				pt.SetHandledTrueAllowFalse();
				MUCPerformanceMonitors.Instance.StopProcessingMessage( perfDataKey );
			}
		}
	}
}
