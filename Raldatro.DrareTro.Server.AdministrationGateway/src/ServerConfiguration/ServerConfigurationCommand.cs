/*
 * Base for server configuration commands. Once SecureCommand has checked access, it builds a
 * "completed" response to the sender under this command's node name. Subclasses then fill it in
 * through ProcessConfigurationCommand and return it.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Auth;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ServerConfiguration
{
    public abstract class ServerConfigurationCommand:SecureCommand
	{
        public abstract DatasetEnabledCommandResponse ProcessConfigurationCommand(DatasetEnabledCommandRequest p, DatasetEnabledCommandResponse responsePacket);
		public ServerConfigurationCommand(InProcessGatewayBase gw) : base(gw) {}
		public override DatasetEnabledCommandResponse SecureProcessDatasetEnabledCommand(DatasetEnabledCommandRequest p)
        {
			// The From and To of the request are passed in that same order. Subclasses fill the
			// package and may change the status.
			DatasetEnabledCommandResponse response = new DatasetEnabledCommandResponse( this.NodeName,
																						p.From,
																						p.To,
																						CommandStatusAttributeEnum.completed);
            return ProcessConfigurationCommand(p, response);
        }
	}
}
