/*
 * Gives MUC error handlers one shared routine. When an error packet comes from a full JID and is
 * addressed to a bare or full JID, each room occupancy found for the sender is ended with an
 * unavailable presence through the gateway's presence handler, wherever the room still lists it.
 * Each room is handled while its writer lock is held, and the transaction is marked handled on
 * every path.
 */
#region Using Directives
using System;
using System.Threading;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;

using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.Presence;
#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
    [Traceable(TraceLevel.Verbose)]
    public abstract class ErrorPacketHandlerBase : PacketHandlerBase
	{
        #region Member Declaration
        protected MultiUserChatGateway _gw;
        protected string TRACE_CATEGORY = "MUC Message Errors";
        #endregion
        #region Constructors

        #region Documentation
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorPacketHandlerBase"/>
        /// class.
        /// </summary>
        #endregion
        public ErrorPacketHandlerBase(MultiUserChatGateway g) : base(g)
		{
			_gw = g;
		}

		#endregion

        /// <summary>
        /// Non-error packets return early but still pass through the finally block, so their
        /// transaction is marked handled as well.
        /// </summary>
        protected void HandleErrorPacket(PacketTransaction pt)
        {
            Packet packet = pt.Packet;
            try
            {
                if (!(packet is IErrorPacket))
                    return;

                if (packet.From.IsFullJID())//only modify an originating user
                {
                    if (packet.To.IsBareJID() || packet.To.IsFullJID())
                    {
                        if (WTrace.TraceEnabled)
                        {
                            WTrace.TraceVerbose(TRACE_CATEGORY, MyType,
                                "Error received from '{0}' to '{1}: {2}'.  Booting user from applicable MUC rooms.",
                                packet.From, packet.To, packet);
                        }
                        //User is sending from a FullJID and the server had trouble with the To.

                        JabberIDDictionary occupants = OccupantFactory.GetOccupantsByFullJID(packet.From);
                        foreach (Occupant o in occupants.Values)
                        {
                            // The per-room lock is taken before the room is loaded, so the lookup,
                            // the membership check and LeaveRoom all run while that room's writer
                            // lock is held.
                            ReaderWriterLock l = Room.GetLock(o.OccupantJID.BareJID);
                            l.AcquireWriterLock(Timeout.Infinite);
                            try
                            {
                                Room r = RoomFactory.GetRoom(o.OccupantJID.BareJID, true, true);
                                
                                if (r != null && r.Occupants.ContainsByFullJID(o.OccupantJID))
                                {
                                    // The unavailable request carries the failing sender as From
                                    // and uses a fixed reason text.
                                    UnavailableRequest up = new UnavailableRequest(o.OccupantJID, "Connection Lost");
                                    up.From = packet.From;
                                    _gw.PresenceHandler.LeaveRoom(r, o, up);
                                }
                            }
                            catch (Exception)
                            {
                            }
                            finally
                            {
                                // Released in finally, so an exception from one room, which the
                                // catch above swallows, neither leaves the lock held nor stops the
                                // loop over later rooms.
                                l.ReleaseWriterLock();
                            }
                        }
                    }
                }
            }
            finally
            {
                //Work was done, someone else should not do any extra work(no worries about ID doing any extra work)
                pt.SetHandledTrueAllowFalse();
            }
        }

	}
}
