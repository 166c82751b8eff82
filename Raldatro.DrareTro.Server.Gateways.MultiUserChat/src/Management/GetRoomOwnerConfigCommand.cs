/*
 * Admin command that returns the default room-owner configuration form for the domain a request is
 * addressed to. The response has status Executing and carries the form as an extension.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Commands;



namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Management
{
	public class GetRoomOwnerConfigCommand : MultiUserChatCommand
	{
		public GetRoomOwnerConfigCommand( MultiUserChatGateway gw ) : base( gw ) { }

		public override string Name
		{
			get
			{
				return "Get Room Owner Configuration";
			}
		}

		public override string NodeName
		{
			get
			{
				return "administration.configuration.getroomowner";
			}
		}

		public override ExecuteCommandResponse SecureProcessCommand( ExecuteCommandRequest p)
		{
			ExecuteCommandResponse response = new ExecuteCommandResponse( p, CommandStatusAttributeEnum.Executing );
			
			// The domain configuration is looked up by the server part of the request's To
			// address.
			Core.Extensions.Data.Forms.DataForm defForm = _mucGW.GetDomainConfiguration( p.To.ServerJID ).DefaultOwnerForm;
			
			response.AddExtension( defForm );

			return response;
		}
	}
}
