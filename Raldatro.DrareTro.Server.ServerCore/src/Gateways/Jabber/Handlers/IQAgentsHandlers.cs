/*
 * Answers agents IQ queries addressed to the server with the global agents configured for the
 * queried domain. Request and response packets are routed by their packet-type attributes to the
 * base class's generic IQ handling, and the two overrides build and send the server's own reply.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Agents;
using Raldatro.DrareTro.Core.IQ.Browse;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
	/// <summary>
	/// Handles agents requests.
	/// </summary>
    [Traceable(TraceLevel.Info)]
	public class IQAgentsHandlers : IQPacketHandlerBase
	{
        public IQAgentsHandlers(InProcessGatewayBase g) : base(g)
        {
        }

        [HandlesPacketOfType(typeof(AgentsRequest))]
        protected void BrowseRequestHandler(PacketTransaction pt)
        {
            BasicIQRequestHandler(pt);
        }

        [HandlesPacketOfType(typeof(AgentsResponse))]
        protected void BrowseResponseHandler(PacketTransaction pt)
        {
            BasicIQResponseHandler(pt);
        }

        protected override IQResultPacket InboundIQRequestToServer(IQPacket p)
        {
            var properties = SessionManager.GetDomainProperties(p.To.Server);
            // The reply is built from the request cast to AgentsRequest, which throws if p is
            // another packet type. Its agent list comes from the properties of the domain named by
            // the request's To server. It is sent here, so null is returned instead of a result
            // packet.
            var answer = new AgentsResponse((AgentsRequest)p)
                                       {
                                           Agents = properties.GlobalAgents
                                       };
            SendAndForget(answer);
            return null;
        }

        protected override IQResultPacket InboundIQRequestToServerWithResource(IQPacket p)
        {
            // A request to the server with a resource gets the same agents reply as one to the
            // bare server.
            InboundIQRequestToServer(p);
            return null;
        }
	}
}
