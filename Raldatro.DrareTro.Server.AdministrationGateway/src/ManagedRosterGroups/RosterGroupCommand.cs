/*
 * Abstract base for managed roster group commands. It adds no members and only passes the
 * in-process gateway to SecureCommand's constructor.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.Trace;
using Raldatro.DrareTro.Administration;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ManagedRosterGroups {
    [Traceable(TraceLevel.Verbose)]
    public abstract class RosterGroupCommand : SecureCommand {
        public RosterGroupCommand(InProcessGatewayBase gw) : base(gw) {}
    }
}
