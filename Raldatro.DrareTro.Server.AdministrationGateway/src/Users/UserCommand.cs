/*
 * Abstract base for user administration commands. It adds nothing beyond passing the in-process
 * gateway to SecureCommand's constructor.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore.AdHocCommands;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Administration;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Users {
    public abstract class UserCommand : SecureCommand {
        public UserCommand(InProcessGatewayBase gw) : base(gw) { }
    }
}
