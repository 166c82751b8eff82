using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways
{
	/// <summary>
	/// The root class for gateway MessagePacket handlers, including but not limited to:
	/// 1. Subscription packets
	/// 2. Presence packets
	/// 3. Roster packets
	/// 4. Private Message packets
	/// 5. Group Chat packets
	/// 6. Managed Group packets (multicasting with scaling to # of participants)
	/// </summary>
	/// <remarks>All derivatives of this object must be invoked via reflection
	/// by the inheriting InProcessGatewayBase object</remarks>
    public abstract class MessagePacketHandlerBase : PacketHandlerBase
    {

		/// <summary>
		/// Generic constructor for the message packet handlers that is the basis for 
		/// most of the message packet handlers.
		/// </summary>
		/// <param name="g">The gateway to which the handler belongs.</param>
        public MessagePacketHandlerBase(InProcessGatewayBase g)
            : base(g) { }
    }
}
