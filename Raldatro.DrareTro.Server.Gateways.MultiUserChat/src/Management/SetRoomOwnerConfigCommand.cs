/*
 * Management command that replaces a domain's default owner form with a submitted data form and
 * saves the server configuration. The domain is chosen by the request's target server JID.
 */
using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Management
{
	/// <summary>
	/// Processes commands for SOAP MUC management
	/// </summary>
	public class SetRoomOwnerConfigCommand : MultiUserChatCommand
	{
		public SetRoomOwnerConfigCommand(MultiUserChatGateway gw) : base(gw)
		{}

		public override string Name
		{
			get
			{
				return "Set Room Owner Configuration";
			}
		}

		public override string NodeName
		{
			get
			{
				return "administration.configuration.setroomowner";
			}
		}

		public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
		{
			ExecuteCommandResponse response;

			// Without a DataForm extension nothing is changed and an Error response is returned.
			if(p.Extensions.Contains(DataForm.SharedType))
			{
				response=new ExecuteCommandResponse(p, CommandStatusAttributeEnum.Completed);

				DataForm submittedData=(DataForm)p.Extensions[DataForm.SharedType];
				
				// The submitted form goes through the DefaultOwnerForm setter, which rejects null.
				_mucGW.GetDomainConfiguration(p.To.ServerJID).DefaultOwnerForm=submittedData;
				// The whole configuration is written to disk straight away, so the new owner form
				// survives a restart.
				_mucGW.SessionManager.WriteConfigurationToDisk();

				return response;
			}
			else
			{
				return new ExecuteCommandResponse(p, CommandStatusAttributeEnum.Error);
			}
		}
	}
}
