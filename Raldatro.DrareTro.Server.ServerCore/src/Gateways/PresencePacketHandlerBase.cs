using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways
{
  public abstract class PresencePacketHandlerBase : PacketHandlerBase
  {
    #region Constructor
    public PresencePacketHandlerBase(InProcessGatewayBase g) : base(g) { }
    #endregion

    /// <summary>
    /// Adds presence information for the directed presence recipient.  Informs the user that
    /// peer has available/unavailable presence status updates.
    /// </summary>
    /// <param name="p"></param>
    protected void ReceivedDirectedPresence(AvailableRequest p)
    {
      // we don't track directed presence for S2S connections
      if (S2SGateway.IsPacketFromS2SConnection(p, SessionManager) == false) {
        // register the directed presence request to this user!
        SessionManager.AddDirectedPresenceToNonRosterUsers(p.SocketID, p.To);
      }
    }
  }
}
