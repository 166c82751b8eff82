/*
 * Abstract base for IQ handlers that need admin rights: the constructor hands the base class Admin
 * as the required affiliation and Moderator as the role. The ProcessAsRequiredAffiliation override
 * passes the transaction and room to ProcessAsAdmin, where each subclass puts its own logic.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	#region IQMUCAdminBaseAdminHandler class
	[Traceable(TraceLevel.High)]
	public abstract class IQMUCBaseAdminHandler : IQMUCBaseHandler
	{
		#region Constructors (1) 

		public IQMUCBaseAdminHandler(MultiUserChatGateway g)
			: base(g, MUCAffiliationEnum.Admin, MUCRoleEnum.Moderator)
		{
		}

		#endregion 

		#region Methods (2) 

		// Protected Methods (2) 

		protected override void ProcessAsRequiredAffiliation(PacketTransaction pt, Room rm)
		{
			ProcessAsAdmin(pt, rm);
		}

		/// <summary>
		/// Subclasses implement the admin-only work here. It is reached through
		/// ProcessAsRequiredAffiliation.
		/// </summary>
		protected abstract void ProcessAsAdmin(PacketTransaction pt, Room rm);

		#endregion 
	}//class IQMUCBaseAdminHandler
	#endregion
}
