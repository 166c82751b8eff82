/*
 * Passes MUC IQ error packets to the shared error handling in the base class.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	public class IQErrorHandler : ErrorPacketHandlerBase
	{
		public IQErrorHandler(MultiUserChatGateway g) : base(g)
		{
		}

		/// <summary>
		/// Attribute-based routing sends every IQ error response here.
		/// </summary>
		[ HandlesPacketOfType(typeof(IQErrorResponse)) ]
		public void IQErrorPacketHandler(PacketTransaction pt) {HandleErrorPacket(pt);}
	}
}
