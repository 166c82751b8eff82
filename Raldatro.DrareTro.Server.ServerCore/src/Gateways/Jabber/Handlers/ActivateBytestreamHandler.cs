/*
 * Registers a handler for activate-bytestream IQ requests on the Jabber gateway and passes each
 * such request to the shared basic IQ request handling of its base class.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Bytestreams;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
    public class ActivateBytestreamHandler: IQPacketHandlerBase
    {
         public ActivateBytestreamHandler(JabberGateway g)
            : base(g)
        {
        }

        [HandlesPacketOfType(typeof(ActivateBytestreamRequest))]
        public void ActivateBytestreamRequestHandler(PacketTransaction pt)
        {
            BasicIQRequestHandler(pt);
        }
    }
}
