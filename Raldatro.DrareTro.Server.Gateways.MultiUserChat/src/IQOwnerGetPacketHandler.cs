using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	/// <summary>
	/// This class provides handling functions for the XEP-0045 owner packet as described in section 10.11
	/// </summary>
	[Traceable(TraceLevel.Info)]
	public class IQOwnerGetPacketHandler : IQMUCBaseOwnerHandler
	{
		/// <summary>
		/// Initializes a new instance of the IQOwnerGetPacketHandler class.
		/// </summary>
		/// <param name="g">Gateway this handler is part of.</param>
		public IQOwnerGetPacketHandler(MultiUserChatGateway g)
			:base(g)
		{
		}

		#region Property Associated PacketHandlers

		[HandlesPacketOfType(typeof(OwnerGetRequest))]
		public void OwnerGetRequestHandler(PacketTransaction pt)
		{
			HandleMUCGetIQPacket(pt);
		}

		#endregion

		/// <summary>
		/// Each request item must name either a role or an affiliation, never both and never
		/// neither; one bad item rejects the whole request.
		/// </summary>
		protected override void ProcessAsOwner(PacketTransaction pt, Room rm)
		{
			OwnerGetRequest orq = WConvert.ToOwnerGetRequest(pt.Packet);
			AdminItemCollection resultCollection = new AdminItemCollection();
			foreach (AdminItem a in orq.Items)
			{
				// The default affiliation means "not specified", so a role query has a default
				// affiliation and a role other than None.
				if (a.Affiliation.Equals(default(MUCAffiliationEnum)) && !a.Role.Equals(MUCRoleEnum.None))
				{ //Request is for ones with a given role...RESULTS are the occupants with that role.
					OccupantDictionary occupants = rm.Occupants.GetOccupants(a.Role);
					foreach (Occupant o in occupants.Values)
					{
						AdminItem ai = new AdminItem();
						// In anonymous rooms the occupant's room JID is returned in place of the
						// real full JID.
						if (!rm.Anonymous)
							ai.ItemJID = o.FullJID;
						else
							ai.ItemJID = o.OccupantJID;
						ai.Role = o.Role;
						ai.Reason = o.ReasonForRole;
						ai.NickName = o.NickName;
						ai.Affiliation = rm.GetAffiliation(o, SessionManager);
						resultCollection.Add(ai);
					}
				}
				else
				if (!a.Affiliation.Equals(default(MUCAffiliationEnum)) && a.Role.Equals(MUCRoleEnum.None))
				{ //Request is for ones with a given affiliation...RESULTS are the affiliates with those affilations.
					// Affiliation queries list stored affiliates, including ones not currently in
					// the room, with bare JIDs only.
					AffiliateDictionary affiliates = rm.Affiliates.GetAffiliates(a.Affiliation);
					foreach (Affiliate aff in affiliates.Values)
					{
						AdminItem ai = new AdminItem();
						ai.Affiliation = aff.Affiliation;
						ai.ItemJID = aff.BareJID;
						ai.Reason = aff.ReasonForAffiliation;
						resultCollection.Add(ai);
					}
				}
				else
				{
					this.SessionManager.Server.HandleException(new BadRequestPacketException("You must request only either a role or an affiliation in each item.", orq, PacketExceptionActionTypeEnum.Cancel));
					return;
				}
			}
			//If the items element is empty, we'll go ahead and return everyone in the room
			if (orq.Items.Count == 0)
			{
				foreach (Occupant o in rm.Occupants.Values)
				{
					AdminItem ai = new AdminItem();
					ai.ItemJID = o.FullJID;
					ai.Role = o.Role;
					ai.Affiliation = rm.GetAffiliation(o, SessionManager);
					ai.NickName = o.NickName;
					resultCollection.Add(ai);
				}
			}
			OwnerResultResponse orr = new OwnerResultResponse(orq, resultCollection);
			orr.SocketID = -1;
			SendAndForget(orr);
		}
	}
}
