/*
 * Applies a multi-user chat admin set request to a room: each item can change the role of an
 * occupant who is present and the affiliation of a JID. The request enters through
 * AdminSetRequestHandler and goes to the base class's HandleMUCSetIQPacket. Both overrides that
 * the base class can call pass the packet to Process, which converts it and calls
 * ProcessAdminItems. Items are applied one at a time, and the first rejected change stops the
 * whole request.
 */
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	/// <summary>
	/// Packet handler for the processing of a <see cref="Raldatro.DrareTro.Core.MultiUserChat.IQ.AdminSetRequest"/>
	/// object.
	/// </summary>
    [Traceable(TraceLevel.Basic)]
    public class IQAdminSetPacketHandler : IQMUCBaseAdminHandler
    {
        public IQAdminSetPacketHandler(MultiUserChatGateway g)
            : base(g)
        { }

        /// <summary>
        /// Process an IQ &lt;admin/&gt;
        /// </summary>
        /// <param name="p">The IQ set packet being processed.</param>
        /// <param name="items"></param>
        /// <param name="rm"></param>
        /// <param name="ph">A PacketHandler instance.</param>
        public static void ProcessAdminItems(IQSetPacket p, AdminItemCollection items, Room rm, PacketHandlerBase ph)
        {
            // Items are applied in order, and nothing is rolled back, so changes accepted for
            // earlier items stay in place when a later item is rejected.
            foreach (AdminItem item in items)
            {
                Occupant occ = rm.Occupants.GetItemByAdminItem(item, rm);
                Affiliate affl = rm.Affiliates[item, occ];

                // A role change needs both a role on the item and an occupant currently in the
                // room, so an item naming someone who is absent gets no role change.
                if (item.Role != MUCRoleEnum.NONE && occ != null)
                {
                    if (!RoleChangeWorkflow.ChangeRole(p, rm, occ, item.Role,
                        p.From.BareJID, item.Reason,
                        ph)
                        )
                    {
                        // Returning here skips the remaining items and the result response below.
                        return;
                    }
                }

                if (item.Affiliation != MUCAffiliationEnum.NONE)
                {
                    JabberID jid = null;
                    if (affl != null)
                    {
                        jid = affl.BareJID;
                    }

                    // The occupant's bare JID takes precedence, and otherwise the item's own JID
                    // is used in bare form.
                    if (occ != null)
                    {
                        jid = occ.FullJID.BareJID;
                    }
                    else
                    {
                        jid = item.ItemJID.BareJID;
                    }

                    // An empty JID skips only this item's affiliation change, and the loop goes on
                    // to the next item.
                    if (!jid.IsEmpty)
                    {
                        // An affiliate record is created first when none exists, so the workflow
                        // always receives a non-null affiliate.
                        if (affl == null)
                        {
                            affl = rm.AddAffiliate(jid);
                        }
                        bool changeAccepted
                            = AffiliationChangeWorkflow.ChangeAffiliation(
                                p,
                                rm, affl, //required
                                item.Affiliation,
                                rm.GetAffiliation(p.From, ph.SessionManager),
                                p.From.BareJID,
                                item.Reason,
                                ph);

                        if (!changeAccepted)
                        {
                            return;
                        }
                    }
                }
            }
            //send a result
            ph.SendAndForget(new IQResultResponse(p));
        }

        #region IQAdminSetPacketHandlerImplementation

        [HandlesPacketOfType(typeof(AdminSetRequest))]
        public void AdminSetRequestHandler(PacketTransaction pt)
        {
            HandleMUCSetIQPacket(pt);
        }

        #region IQMUCBaseAdminHandler implementation

        protected override void ProcessAsAdmin(PacketTransaction pt, Room rm)
        {
            Process(pt, rm);
        }

        protected override void ProcessAsRequiredRole(PacketTransaction pt, Room rm, Occupant sendingOccupant)
        {
            Process(pt, rm);
        }

        /// <summary>
        /// The sending occupant is not used here, so an admin and a sender holding the required
        /// role are processed identically.
        /// </summary>
        private void Process(PacketTransaction pt, Room rm)
        {
            AdminSetRequest p = WConvert.ToAdminSetRequest(pt.Packet);
            ProcessAdminItems(p, p.Items, rm, this);
        }

        #endregion

        #endregion
    }
}
