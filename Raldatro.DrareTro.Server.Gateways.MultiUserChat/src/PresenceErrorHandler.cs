/*
 * Routes presence error responses, which it selects through the HandlesPacketOfType attribute on
 * its method, into the shared error routine of its base class, which boots the sender from rooms.
 */
#region Using Directives
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Server.ServerCore;
#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	[Traceable(TraceLevel.Verbose)]
	public class PresenceErrorHandler : ErrorPacketHandlerBase
	{
		public PresenceErrorHandler(MultiUserChatGateway g) : base(g){}

		[HandlesPacketOfType(typeof(ErrorResponse))]
			public void PresenceErrorPacketHandler(PacketTransaction pt)
		{
            HandleErrorPacket(pt);
		}
	}
}
