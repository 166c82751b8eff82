/*
 * Answers an owner's request for a room's configuration options. The entry method goes through the
 * base HandleMUCGetIQPacket. ProcessAsOwner looks up the domain configuration by the target server
 * JID. When configuration is enabled, the room builds its owner options from the global-owner
 * flag, the gateway configuration and the domain configuration. Otherwise the request is rejected
 * as not acceptable.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;

using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;

using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Util=Raldatro.DrareTro.Base.Tools;

using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	[Traceable(TraceLevel.Verbose)]
	public class IQRoomConfigurationOptionsHandler : IQMUCBaseOwnerHandler
	{
		public IQRoomConfigurationOptionsHandler(MultiUserChatGateway gw) : base(gw)
		{
		}
		
		[HandlesPacketOfType(typeof(RoomConfigurationOptionsRequest))]
		public void RoomConfigurationOptionsRequestPacketHanlder(PacketTransaction pt)
		{
			HandleMUCGetIQPacket(pt);
		}

		protected override void ProcessAsOwner(PacketTransaction pt, Room rm)
		{
			RoomConfigurationOptionsRequest rcr=WConvert.ToRoomConfigurationOptionsRequest(pt.Packet);

			MultiUserChatDomainConfig domainConfig=_gw.GetDomainConfiguration(rcr.To.ServerJID);

			if(domainConfig.EnableConfiguration)										// does domain support multi user chat configuration
			{
				// The global-owner result is passed to the room, which builds the options from it.
				bool isGlobalOwner=MUCPolicies.IsGlobalOwner(rcr.From, rm, this.SessionManager);									// is sender a global room owner
			
				IQPacket sendConfig=rm.GetOwnerConfigurationOptions(isGlobalOwner, _gw.Configuration, _gw.GetDomainConfiguration(rcr.To.ServerJID));			// get this room's configuration options
				// The reply swaps From and To and copies the request ID so the requester can match
				// the response to its request.
				sendConfig.From=rcr.To;
				sendConfig.To=rcr.From;
				sendConfig.ID=rcr.ID;

				SendAndForget(sendConfig);
			}
			else
			{
				// This rejection uses CloseStream, which is stronger than the NoAction used for
				// refusals in the message handlers.
				this.SessionManager.Server.HandleException(new NotAcceptablePacketException("The room does not support configuration.", rcr, PacketExceptionActionTypeEnum.CloseStream));
			}
			
		}
	}
}
