/*
 * Handles disco-info traffic for the multicast gateway. The two packet-type handlers pass each
 * transaction to the base class's generic IQ request or response handling. The overridden
 * inbound-request method converts the raw IQ packet to a typed disco-info request so it can check
 * the target and node before returning the base class's result.
 */
using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers;
using Raldatro.Trace;
using WConvert = Raldatro.DrareTro.Server.ServerCore.WConvert;

namespace Raldatro.Server.Multicast.PacketHandlers
{
    [Traceable(TraceLevel.High)]
    public class DiscoInfoHandler : IQDiscoInfoHandlers
    {
        #region Class Constants
        private const string TRACE_CATEGORY = "Multicast Disco";
        #endregion Class Constants

        #region Constructors and Finalizers
        public DiscoInfoHandler(InProcessGatewayBase g) : base(g){}
        #endregion Constructors and Finalizers

        #region Packet Handlers
        [HandlesPacketOfType(typeof (DiscoveryInfoRequest), false, false, false)]
        protected void MulticastDiscoInfoHandler(PacketTransaction pt)
        {
            this.BasicIQRequestHandler(pt);
        }

        [HandlesPacketOfType(typeof(DiscoveryInfoResponse), false, false, false)]
        protected void MulticastDiscoInfoResponseHandler(PacketTransaction pt)
        {
            BasicIQResponseHandler(pt);
        }
        #endregion Packet Handlers

        #region IQ Handlers (Request/Response)
        protected override IQResultPacket InboundIQRequest(IQPacket p)
        {
            // The typed request exposes To and Node, which the checks below read.
            DiscoveryInfoRequest disco = WConvert.ToDiscoInfoRequest(p);
            // Requests sent to the server itself are further split by node. In every branch, the
            // original packet p, not the converted request, goes to the base class.
            if(disco.To.IsServerJID())
            {
                // A null node and an empty string are treated alike, as a query that names no
                // node.
                if(disco.Node == null || disco.Node.Equals(String.Empty))
                {
                    return base.InboundIQRequest(p);
                }
                else
                {
                    return base.InboundIQRequest(p);
                }
            }
            else return base.InboundIQRequest(p);
        }
        #endregion IQ Handlers (Request/Response)
    }
}
