/*
 * Ad hoc command that returns the default room configuration form of the addressed domain,
 * attached to a Pending response. It inherits GlobalOwner as its policy name.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Management {
  public class GetGlobalOwnerConfigCommand : MultiUserChatCommand {
    public GetGlobalOwnerConfigCommand(MultiUserChatGateway gw)
      : base(gw) {
    }

    public override string Name {
      get { return "Get Global Owner Configuration"; }
    }

    public override string NodeName {
      get { return "administration.configuration.getglobalowner"; }
    }
    public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p) {
      ExecuteCommandResponse resp = new ExecuteCommandResponse(p, CommandStatusAttributeEnum.Pending);

      // The server part of the command's To address selects the domain configuration.
      DataForm cfg = this._mucGW.GetDomainConfiguration(p.To.ServerJID).DefaultConfig;
      resp.AddExtension(cfg);
      return resp;
    }
  }
}
