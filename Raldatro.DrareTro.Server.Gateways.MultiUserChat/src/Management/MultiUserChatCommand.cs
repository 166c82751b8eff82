/*
 * Base for MUC ad hoc commands: it keeps the gateway typed as MultiUserChatGateway for subclasses
 * and reports GlobalOwner as the policy name unless a subclass overrides PolicyName.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Management {
	public abstract class MultiUserChatCommand : SecureCommand {
		protected MultiUserChatGateway _mucGW;
		public MultiUserChatCommand(MultiUserChatGateway gw) : base(gw) {
			_mucGW = gw;
		}

		public override string PolicyName() {
			return MUCPolicies.GlobalOwner;
		}
	}
}
