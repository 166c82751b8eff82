/*
 * Applies a room configuration sent by the room's owner. The request is refused when the addressed
 * domain disables configuration; otherwise the submitted data elements are applied to the room and
 * the room is saved. A StoredProcedureArgumentException during the save is reported as
 * item-not-found. On success the owner gets an IQ result and, when service messages are on,
 * occupants are told the configuration changed.
 */
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.Message;
using Raldatro.DrareTro.Core.MultiUserChat.Presence;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	[Traceable(TraceLevel.Info)]
	public class IQRoomConfigurationHandler : IQMUCBaseOwnerHandler
	{
		public IQRoomConfigurationHandler(MultiUserChatGateway gw)
			:base(gw)
		{
		}

		#region Packet Handler Methods

		[HandlesPacketOfType(typeof(RoomConfigurationRequest))]
		public void RoomConfigurationRequestPacketHanlder(PacketTransaction pt)
		{
			HandleMUCSetIQPacket(pt, true);
		}

		#endregion

		protected override void ProcessAsOwner(PacketTransaction pt, Room rm)
		{
			RoomConfigurationRequest rcr = WConvert.ToRoomConfigurationRequest(pt.Packet);
			// Configuration is looked up by the server part of the room's address, so it can be
			// enabled on one MUC domain and disabled on another.
			MultiUserChatDomainConfig dConfig = _gw.GetDomainConfiguration(rcr.To.ServerJID);
			if (!dConfig.EnableConfiguration)
			{
				this.SessionManager.Server.HandleException(new NotAcceptablePacketException("The room does not support configuration.", rcr, PacketExceptionActionTypeEnum.Modify));
				return;
			}
			rm.SetConfiguration(rcr, rcr.From, _gw.Configuration, dConfig, rcr.DataElements, this);
			try
			{
					rm.Save();
			}
			catch (StoredProcedureArgumentException)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceWarning(TRACE_CATEGORY, this.MyType, "Request from {0} to configure a non existant room {1}", rcr.From, rcr.To);
				this.SessionManager.Server.HandleException(new ItemNotFoundPacketException("The room does not exist.", rcr, PacketExceptionActionTypeEnum.Modify));
				return;
			}
			// The result is not sent after the item-not-found error, as the catch block
			// returns.
			SendAndForget(new IQResultResponse(rcr.From, rcr.To, rcr.ID, -1));
			// The notice goes out only after the IQ result; status code 104 marks the broadcast as
			// a configuration change.
			if (_gw.Configuration.ServiceMessages)
			{
				Raldatro.DrareTro.Core.MultiUserChat.Message.GroupChatMessage gcm = new Raldatro.DrareTro.Core.MultiUserChat.Message.GroupChatMessage(rm.JID, rcr.From, "Room configuration updated.");
				gcm.StatusCode = MUCStatusEnum.Status_104;
				PacketSend.BroadcastToOccupants(rm, gcm, this);
			}
		}

	}
}
