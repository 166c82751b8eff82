/*
 * Answers service discovery info requests for publish-subscribe nodes. Request and response
 * stanzas reach attribute-tagged methods that hand them to the base class's generic IQ handling.
 * The InboundIQRequest override builds the reply. A request to the bare server with no node gets
 * the base's generic answer. A request naming a node gets that node's identity and metadata form,
 * and an unknown node raises item-not-found instead of a result.
 */
using System;

using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.PublishSubscribe.IQ;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers;
using WConvert = Raldatro.DrareTro.Server.ServerCore.WConvert;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.PacketHandlers
{
	/// <summary>
	/// Handles Disco Info request and response stanzas.
	/// Will be reponsible to capture stanzas to the NodeManagerJid (Pubsub.xxx.com)
	/// </summary>
	[TraceableAttribute(TraceLevel.High)]
	public class DiscoInfoHandler : IQDiscoInfoHandlers
	{
        private const string TRACE_CATEGORY = "PubSub Disco";

        public DiscoInfoHandler(InProcessGatewayBase g)
            : base(g)
        {
        }

        [HandlesPacketOfType(typeof(DiscoveryInfoRequest), false, false, false)]
        protected void PubSubDiscoInfoHandler(PacketTransaction pt)
        {
            BasicIQRequestHandler(pt);
        }

        [HandlesPacketOfType(typeof(DiscoveryInfoResponse), false, false, false)]
        protected void PubSubDiscoInfoResponseHandler(PacketTransaction pt)
        {
            base.BasicIQResponseHandler(pt);
        }

        protected override IQResultPacket InboundIQRequest(IQPacket p)
        {
            DiscoveryInfoRequest dis = WConvert.ToDiscoInfoRequest(p);

            // If the packet was directed at the server, not a node
            if (dis.To.IsServerJID())
                if (dis.Node == null || dis.Node.Equals(string.Empty))
                    return base.InboundIQRequest(p); // Generic response. The general DiscoHandler deals with this

            // Reached when the target is not the server JID, or is the server JID but names a
            // non-empty node; for example, a request to the server naming a node falls through to
            // here.
            DiscoverNodeMetadataResponse response = new DiscoverNodeMetadataResponse(dis);
            string serviceDomain = dis.To.Server; // Figure out which service was requested:

            Node n = NodeFactory.LoadNode(dis.Node, serviceDomain);

            // A null node means the identifier was not found for the addressed domain.
            if (n == null)
            {
                if (WTrace.TraceEnabled)
                    WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Disco Info Request for Unknown Node Identifier '{0}' from '{1}'", dis.Node, p.From);

                // The failure is reported through the server's exception handling rather than
                // thrown, and null is returned in place of a result.
                SessionManager.Server.HandleException(new ItemNotFoundPacketException("Unknown Node Identifier", p, PacketExceptionActionTypeEnum.ThrowExceptionWithoutStanzaResult));
                return null;
            }
            else
            {
                response.Identities.Add(n.NodeDiscoIdentity);
                PubSubGateway g = (PubSubGateway)Gateway;
                // The form uses the domain configuration looked up by the recipient's server JID,
                // while the node itself was loaded by the recipient's server name.
                DataResult nodeInfoForm = n.BuildNodeInfoForm(g.GetDomainConfiguration(p.To.ServerJID));
                response.PubSubNodeMetadata = nodeInfoForm;

                return response;
            }
        }
    }
}
