/*
 * Admin command that updates the gateway's ServiceMessages setting from the submitted package,
 * writes the configuration to disk and replies Completed. It reads only this one setting.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Data;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Management
{
	public class SetComponentSettingsCommand : MultiUserChatCommand
	{
		public SetComponentSettingsCommand( MultiUserChatGateway gw ) : base( gw ) { }

		public override string Name
		{
			get
			{
				return "Set Component Settings Command";
			}
		}

		public override string NodeName
		{
			get
			{
				return "administration.configuration.setcomponent";
			}
		}

		public override ExecuteCommandResponse SecureProcessCommand( ExecuteCommandRequest p)
		{
			// The current value is passed as the second argument of ItemByNameAsBoolean, so the
			// package value is read against the existing setting.
			_mucGW.Configuration.ServiceMessages = p.Package.ItemByNameAsBoolean( "ServiceMessages", _mucGW.Configuration.ServiceMessages );

			// Writing to disk right after the change persists the new setting along with the rest
			// of the configuration.
			_mucGW.SessionManager.WriteConfigurationToDisk();

			return new ExecuteCommandResponse( p, CommandStatusAttributeEnum.Completed );
		}
    }
}
