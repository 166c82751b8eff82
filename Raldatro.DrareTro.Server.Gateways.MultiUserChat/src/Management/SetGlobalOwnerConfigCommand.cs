/*
 * Ad-hoc command that replaces the default room configuration form of the multi-user chat domain
 * it is addressed to. A request without a data form gets an executing response and changes
 * nothing. A request with one stores that form as the domain's DefaultConfig, writes the
 * configuration to disk and answers completed.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.MultiUserChat;
using Raldatro.DrareTro.Core.MultiUserChat.IQ;
using Raldatro.Trace;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Management
{
	public class SetGlobalOwnerConfigCommand : MultiUserChatCommand
	{
		public SetGlobalOwnerConfigCommand(MultiUserChatGateway gw) : base(gw)
		{
		}

		#region AdHocCommand Abstract Properties

		public override System.String Name
		{
			get {return "Set Global Owner Configuration";}
		}

		public override System.String NodeName
		{
			get {return "administration.configuration.setglobalowner";}
		}


		#endregion

		public override Raldatro.DrareTro.Core.IQ.Commands.ExecuteCommandResponse SecureProcessCommand(Raldatro.DrareTro.Core.IQ.Commands.ExecuteCommandRequest p)
		{
			if (p.Extensions.Contains(DataForm.SharedType))
			{
				ExecuteCommandResponse retVal = new ExecuteCommandResponse(p, CommandStatusAttributeEnum.completed);

				DataForm f = (DataForm) p.Extensions[DataForm.SharedType];
				// The submitted form is stored as given, without field checks, and replaces the
				// previous default for that domain only.
				_mucGW.GetDomainConfiguration(p.To.ServerJID).DefaultConfig = f;
				// Writing after the assignment makes the saved configuration include the new form.
				_mucGW.SessionManager.WriteConfigurationToDisk();
				return retVal;
			}
			else
			{
				return new ExecuteCommandResponse(p, CommandStatusAttributeEnum.executing);
			}


		}
	}
}
