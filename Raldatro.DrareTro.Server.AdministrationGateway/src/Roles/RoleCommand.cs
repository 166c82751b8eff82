/*
 * Abstract base for role administration commands. It adds nothing to SecureCommand except the
 * detail trace level, and passes the gateway straight to the base constructor.
 */
using Raldatro.DrareTro;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.Trace;
using Raldatro.DrareTro.Server.AdministrationGateway;
using Raldatro.DrareTro.Server.AdministrationGateway.ServerConfiguration;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Roles
{
    [Traceable(TraceLevel.Detail)]
    public abstract class RoleCommand : SecureCommand
    {
        public RoleCommand(InProcessGatewayBase gw) : base(gw) { }


    }
}
