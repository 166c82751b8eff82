/*
 * Narrows the base MUC IQ handler to room owners: the affiliation hook forwards to ProcessAsOwner,
 * which subclasses implement.
 */
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.Trace;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;
using Raldatro.DrareTro.Core.MultiUserChat.Message;
using Raldatro.DrareTro.Core.MultiUserChat.Presence;


namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	[Traceable(TraceLevel.Developer)]
	public abstract class IQMUCBaseOwnerHandler : IQMUCBaseHandler{
		/// <summary>
		/// Owner is the only requirement and the role stays Undefined, so ProcessRoom never takes
		/// the role branch.
		/// </summary>
		public IQMUCBaseOwnerHandler(MultiUserChatGateway g) : base(g, MUCAffiliationEnum.Owner){}

		protected override void ProcessAsRequiredAffiliation(PacketTransaction pt, Room rm) {
			ProcessAsOwner(pt, rm);
		}

		protected abstract void ProcessAsOwner(PacketTransaction pt, Room rm);
	}
}
