/*
 * Registers the Jabber gateway for bytestream stream-host IQs. Requests go to the base class's
 * BasicIQRequestHandler and responses to BasicIQResponseHandler; the class overrides neither.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Bytestreams;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Discovery;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.Trace;


namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
    public class StreamHostRequestHandler : IQPacketHandlerBase
	{
        public StreamHostRequestHandler(JabberGateway g) : base(g)
        {
        }
    

        [HandlesPacketOfType(typeof(StreamHostRequest))]
        public void StreamHostRequestHandlerMethod(PacketTransaction pt)
        {
            BasicIQRequestHandler(pt);
        }


        /// <summary>
        /// Responses are attributed here so they travel through the base response path rather than
        /// being treated as new requests.
        /// </summary>
        [HandlesPacketOfType(typeof(StreamHostResponse))]
        public void StreamHostResponseHandler(PacketTransaction pt)
        {
            BasicIQResponseHandler(pt);
        }
    }
}
