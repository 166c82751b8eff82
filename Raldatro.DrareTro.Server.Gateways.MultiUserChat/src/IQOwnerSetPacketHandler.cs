/*
 * Handles owner set IQ requests. The entry method routes the transaction through the base
 * HandleMUCSetIQPacket, and ProcessAsOwner converts the packet and applies its items to the room.
 */
using Raldatro.Trace;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;

using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	/// <summary>
	/// Process IQ owner set requests
	/// </summary>
	[Traceable(TraceLevel.Verbose)]
	public class IQOwnerSetPacketHandler : IQMUCBaseOwnerHandler
	{
		public IQOwnerSetPacketHandler(MultiUserChatGateway g):base(g)
		{
		}
		
		[HandlesPacketOfType(typeof(OwnerSetRequest))]	
		public void OwnerSetRequestHandler(PacketTransaction pt)
		{
			HandleMUCSetIQPacket(pt);
		}


		protected override void ProcessAsOwner(PacketTransaction pt, Room rm)
		{
			OwnerSetRequest setReq=WConvert.ToOwnerSetRequest(pt.Packet);
			// Item handling is shared with the admin set handler's static ProcessAdminItems, so
			// any change there also changes what owners can set.
			IQAdminSetPacketHandler.ProcessAdminItems(setReq, setReq.Items, rm, this);
		}
	}

}
