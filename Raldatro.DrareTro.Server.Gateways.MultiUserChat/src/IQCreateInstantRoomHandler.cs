/*
 * Applies a room's default configuration at an owner's request. It runs under the base handler's
 * bare-JID check, room write lock and Owner check. On a successful save the requester gets an IQ
 * result and, if service messages are enabled, the occupants get a notice.
 */
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.Trace;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;
using Raldatro.DrareTro.Core.MultiUserChat.Message;
using Raldatro.DrareTro.Core.MultiUserChat.Presence;


namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	[Traceable(TraceLevel.Developer)]
	public class IQCreateInstantRoomHandler : IQMUCBaseOwnerHandler{

		public IQCreateInstantRoomHandler(MultiUserChatGateway gw) : base(gw){}

		[HandlesPacketOfType(typeof(CreateInstantRoomRequest))]
		public void CreateInstantRoomRequestPacketHanlder(PacketTransaction pt) {
			// The one-argument overload does not create rooms, so a request to a missing room gets
			// item-not-found before ProcessAsOwner runs.
			HandleMUCSetIQPacket(pt);
		}

		protected override void ProcessAsOwner(PacketTransaction pt, Room rm) {
			CreateInstantRoomRequest p = WConvert.ToCreateInstantRoomRequest(pt.Packet);
			rm.SetDefaults(p, this._gw.Configuration, this._gw.GetDomainConfiguration(rm.ServiceJID), this);
			try {
				rm.Save();
			}
			catch (StoredProcedureArgumentException) {
				if (WTrace.TraceEnabled) {
					WTrace.TraceWarning(TRACE_CATEGORY, MyType, "Request from {0} to configure a non existant room {1}", p.From, p.To);
				}
				// A failed save is reported as a missing room, and the early return means no
				// result or broadcast is sent.
				SessionManager.Server.HandleException(new ItemNotFoundPacketException("The room does not exist.", p, PacketExceptionActionTypeEnum.AllowRetry));
				return;
			}
			SendAndForget(new IQResultResponse(p.From, p.To, p.ID, -1L));

			if (_gw.Configuration.ServiceMessages) {
				GroupChatMessage gcm = new GroupChatMessage(rm.JID, p.From, "The default room configuration has been applied.");
				gcm.StatusCode = MUCStatusEnum.Room_created_to_Create_instant_room;
				PacketSend.BroadcastToOccupants(rm, gcm, this);
			}
		}
	}
}
