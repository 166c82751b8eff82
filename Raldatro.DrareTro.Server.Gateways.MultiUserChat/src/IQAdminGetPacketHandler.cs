/*
 * Answers MUC admin get requests by listing occupants by role or affiliates by affiliation. The
 * admin path and the role-qualified path both call Process, differing only in the isAdmin flag.
 * Each requested item must name exactly one of a role or an affiliation. A violation or a
 * permission failure reports an error and returns without sending any result. Items that pass are
 * gathered into one collection and sent back in a single result response.
 */
using System;

using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.Trace;

using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	[ Traceable(TraceLevel.Finest) ]
	public class IQAdminGetPacketHandler : IQMUCBaseAdminHandler
	{
		public IQAdminGetPacketHandler(MultiUserChatGateway g) : base(g)
		{
		}

		/// <summary>
		/// Routes admin get packets through the base handler, which decides which of the two
		/// overrides runs.
		/// </summary>
		[ HandlesPacketOfType(typeof(AdminGetRequest)) ]
		public void AdminGetRequestHandler(PacketTransaction pt) {HandleMUCGetIQPacket(pt);}


		protected override void ProcessAsAdmin(PacketTransaction pt, Room rm)
		{
			Process(pt, rm, true); 
		}

		protected override void ProcessAsRequiredRole(PacketTransaction pt, Room rm, Occupant sendingOccupant)
		{
			Process(pt, rm, false); 
		}

		private void Process(PacketTransaction pt, Room rm, bool isAdmin)
		{
	
			AdminGetRequest			p		= WConvert.ToAdminGetRequest(pt.Packet);
			AdminItemCollection		c		= new AdminItemCollection();
			

			foreach(AdminItem itm in p.Items)
			{
				//
				// We are talking about roles, not affiliations
				// So get list of occupants
				//
				if(itm.Affiliation == default(MUCAffiliationEnum) && itm.Role != default(MUCRoleEnum))
				{
				
					// Only admin-path callers may list moderators. Any earlier item's results are
					// dropped, because no response is sent.
					if(!isAdmin && itm.Role == MUCRoleEnum.Moderator)
					{
						SessionManager.Server.HandleException
							(
							new ForbiddenPacketException
							(
							String.Format("Only an owner or admin may request the list of {0} items", itm.Role), 
							p, PacketExceptionActionTypeEnum.SendErrorAndKillConnection
							)
							);

						
						return;
					}


					OccupantDictionary	occs = rm.Occupants.GetOccupants(itm.Role);

					foreach(Occupant o in occs.Values)
					{
						AdminItem		resultItem;

						// Full real JIDs appear only in non-anonymous rooms; otherwise only the
						// room address is revealed.
						resultItem				= new AdminItem();

						//
						// If this room is NON-Anonymous, then senders may see full jids
						//
						if(!rm.Anonymous)
							resultItem.ItemJID	= o.FullJID; 
						else
							resultItem.ItemJID	= o.OccupantJID;

						resultItem.Role			= o.Role;
						resultItem.Reason			= o.ReasonForRole;
						resultItem.NickName		= o.NickName;
						// Affiliation is resolved by the room at request time, not read from the
						// occupant.
						resultItem.Affiliation	= rm.GetAffiliation(o, SessionManager);

						c.Add(resultItem); 
					}
					
					continue; 
				}
				else if(itm.Affiliation != default(MUCAffiliationEnum) && itm.Role == default(MUCRoleEnum))
				{
					// Member or outcast lists need no extra check; admin and owner lists require
					// the requester to hold Owner affiliation.
					if(itm.Affiliation == MUCAffiliationEnum.Admin || itm.Affiliation == MUCAffiliationEnum.Owner)
					{
						MUCAffiliationEnum requesterAffiliation = rm.GetAffiliation(pt.Packet.From, SessionManager);
						
						if(!(requesterAffiliation.HasRequiredAffiliation(MUCAffiliationEnum.Owner)))
						{
							SessionManager.Server.HandleException
								(
								new ForbiddenPacketException
								(
								String.Format("Only an owner may request the list of {0} items", itm.Affiliation), 
								p, PacketExceptionActionTypeEnum.SendErrorAndKillConnection
								)
								);

						
							return;
						}
					}
					

					AffiliateDictionary	affs = rm.Affiliates.GetAffiliates(itm.Affiliation);
					foreach(Affiliate a in affs.Values)
					{
						AdminItem	resultItem;

						resultItem			= new AdminItem(); 
						resultItem.Affiliation	= a.Affiliation;
						resultItem.ItemJID	= a.BareJID;
						resultItem.Reason		= a.ReasonForAffiliation;

						c.Add(resultItem); 
					}
					
					continue; 
				}
				else
				{
					// An item naming both a role and an affiliation, or neither, ends the stream.
					SessionManager.Server.HandleException
					(
					new BadRequestPacketException
					(
					"You must request only either a role or an affiliation in each item.", 
					p, PacketExceptionActionTypeEnum.SendEndStreamAndKillConnection
					)
					);

					return;
				}
			}


			if(p.Items.Count == 0)
			{
				//
				// They want the entire list!
				// 
				// Loop through all occupants
				//
				foreach(Occupant o in rm.Occupants.Values)
				{
					AdminItem itm; 

					itm				= new AdminItem();
					itm.ItemJID		= o.FullJID; 
					itm.Role		= o.Role;
					itm.Affiliation = rm.GetAffiliation(o, SessionManager);
					itm.NickName	= o.NickName;
				}
			}


			//
			// Build a response packet holding
			// the requested items
			//
			AdminResultResponse resp;

			resp				= new AdminResultResponse(p, c);
			resp.SocketID		= -1; 

			// The result is sent only after every item has passed its checks.
			SendAndForget(resp);
		}
	}
}
