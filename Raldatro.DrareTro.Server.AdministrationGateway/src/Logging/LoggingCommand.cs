/*
 * Base for logging admin commands that run after the SecureCommand checks. It builds a "completed"
 * response addressed back to the sender and hands it to the subclass to fill in.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Auth;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;
using Raldatro.DrareTro.Administration;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Logging
{
    public abstract class LoggingCommand:SecureCommand
	{
        public LoggingCommand(InProcessGatewayBase gw) : base(gw) {}
		public override DatasetEnabledCommandResponse SecureProcessDatasetEnabledCommand(DatasetEnabledCommandRequest p)
        {
            DatasetEnabledCommandResponse response = new DatasetEnabledCommandResponse(this.NodeName,
																						p.From,
																						p.To,
																						CommandStatusAttributeEnum.completed);
            // Subclasses get the response already marked completed, so they only need to change
            // its status if something goes wrong.
            return SecureProcessLoggingCommand(p, response);
        }
        public abstract DatasetEnabledCommandResponse SecureProcessLoggingCommand(DatasetEnabledCommandRequest p, DatasetEnabledCommandResponse responsePacket);
	}
}
