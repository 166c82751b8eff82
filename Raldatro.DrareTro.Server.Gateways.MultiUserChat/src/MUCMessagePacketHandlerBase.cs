/*
 * Base for MUC message handlers. ProcessMessage counts and times each message, then routes it by
 * its To address. A bare JID means a room: the room's lock is taken, the room is loaded, and
 * ProcessMUCMessage(p, rm) checks that the sender is an occupant. It then calls the three-argument
 * overload that derived handlers override. A full JID or any other address is turned away with a
 * packet error. Exceptions become packet errors too, and the finally block always marks the
 * transaction handled and stops the timer.
 */
using System;
using System.Threading;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.MultiUserChat;


namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	#region MUCMessagePacketHandlerBase class
	[Traceable(TraceLevel.High)]
	public abstract class MUCMessagePacketHandlerBase : PacketHandlerBase
	{
		#region Constants (1) 

		/// <summary>
		/// Trace category for this handler's messages. It is an instance field, not a const, so
		/// each handler could set its own.
		/// </summary>
		protected string TRACE_CATEGORY = "MUC Message";

		#endregion 

		#region Instance Variables (1) 

		protected MultiUserChatGateway _gw;

		#endregion 

		#region Constructors (1) 

		protected MUCMessagePacketHandlerBase(MultiUserChatGateway g)
			: base(g)
		{
		}

		#endregion 

		#region Methods (3) 

		// Protected Methods (3) 

		/// <summary>
		/// Used to actually process a Message
		/// </summary>
		protected virtual void ProcessMUCMessage( Packet p, Room rm, Occupant sendingOccupant)
		{
			//implement stuff in derivitives.
		}


		/// <summary>
		/// Used to actually process a Message
		/// </summary>
		protected virtual void ProcessMUCMessage(Packet p, Room rm)
		{
			// The sender must be an occupant matched by full JID. Anyone else gets a Forbidden
			// error with CancelUnbindSession.
			if(rm.Occupants.ContainsByFullJID(p.From))
			{
				Occupant sendingOccupant = rm.Occupants.GetItemByFullJID(p.From);
				ProcessMUCMessage(p, rm, sendingOccupant);
			}
			else
			{				
				if(WTrace.TraceEnabled) {WTrace.TraceVerbose(TRACE_CATEGORY, MyType,"User {0} is not an occupant and attempted to send it a message packet {1}", p.From, p.To);}

				SessionManager.Server.HandleException(new ForbiddenPacketException( "You are not an occupant of this room", p, PacketExceptionActionTypeEnum.CancelUnbindSession));

				return;
			}
		}

		/// <summary>
		/// Handles standard processing of messages.
		/// </summary>
		protected void ProcessMessage(PacketTransaction pt, Boolean needWriteLock)
		{
			Packet p = pt.Packet;
			MUCPerformanceMonitors.Instance.GroupchatMessagesReceivedIncrement();
			// The start value t is handed back in the finally block, so the time is recorded on
			// every path, early returns included.
			long t = MUCPerformanceMonitors.Instance.StartProcessingGroupchatMessage();
			try
			{
				if(p.To.IsBareJID())
				{
					#region Room is BareJID, so this is a group message.
					//Do we already have a room in our list?
					ReaderWriterLock l = Room.GetLock(p.To);
					// The lock is per room JID. Handlers that change the room ask for the writer
					// lock, others share the reader lock. Timeout.Infinite waits with no limit.
					if(needWriteLock) l.AcquireWriterLock(Timeout.Infinite);
					else l.AcquireReaderLock(Timeout.Infinite);
					try
					{
						Room rm = RoomFactory.GetRoom(p.To, true, false);						
						
						// A room that can't be found gives an ItemNotFound error, and the packet
						// is filtered.
						if (rm == null)
						{
							if (WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "User {0} attempted to send message to non existant room {1}", p.From, p.To); }
							
							SessionManager.Server.HandleException(new ItemNotFoundPacketException("This room does not exist", p, PacketExceptionActionTypeEnum.FilterPacket));
							return;
						}
						
						this.ProcessMUCMessage(p, rm);
					}
					finally
					{
						// The release must match the lock taken above. Both branches test the same
						// needWriteLock value, so they always pair.
						if(needWriteLock) l.ReleaseWriterLock();
						else l.ReleaseReaderLock();
					}
					#endregion
				}//message to the room from occupant
				else if(p.To.IsFullJID())
				{
					//Cant send a message directly to an individual occupant right now.
					if(WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "User {0} attempted to send groupchat message to occupant {1}", p.From, p.To); }

					// Group messages sent straight to one occupant's full JID are refused as a bad
					// request.
					SessionManager.Server.HandleException(new BadRequestPacketException("You are not allowed to send groupchat messages to occupants", p, PacketExceptionActionTypeEnum.FilterPacket));
					return;
				}
				else
				{
					if(WTrace.TraceEnabled) { WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "User {0} attempted to send message to the service {1}", p.From, p.To); }

					// Any address that is neither a bare nor a full JID is treated as the service
					// itself, and the message is refused.
					SessionManager.Server.HandleException(new ForbiddenPacketException("You are not allowed to send messages to the service", p, PacketExceptionActionTypeEnum.FilterPacket));
					return;
				}
			}
			catch(Exception ex)
			{
				// A ParameterOverflowException becomes a BadRequest carrying its own message, and
				// the packet is cancelled. Any other exception becomes an internal server error
				// that is cancelled and logged.
				if(ex is ParameterOverflowException)
				{
					if(WTrace.TraceEnabled) {WTrace.TraceVerbose(TRACE_CATEGORY, MyType,"Overflow error while processing {0} packet: {1}", p.GetType() , ex);}
					SessionManager.Server.HandleException(new BadRequestPacketException(ex.Message, p, PacketExceptionActionTypeEnum.CancelPacket));
				}
				else
				{
					if(WTrace.TraceEnabled) {WTrace.TraceError(TRACE_CATEGORY, MyType, "Error while processing {0} packet: {1}", p.GetType() , ex);}
					SessionManager.Server.HandleException(new InternalServerErrorPacketException("Error processing packet", p, PacketExceptionActionTypeEnum.CancelPacketAndLog));
				}
			}
			finally
			{
				// This runs on every path, returns and caught exceptions included, so the
				// transaction is always marked handled.
				pt.SetHandledTrueAllowFalse();
				MUCPerformanceMonitors.Instance.StopProcessingGroupchatMessage(t);
			}
		}
		#endregion 
	}//class MUCMessagePacketHandlerBase
	#endregion
}
