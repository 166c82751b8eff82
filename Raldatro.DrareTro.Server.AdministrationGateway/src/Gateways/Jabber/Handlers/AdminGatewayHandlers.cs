/*
 * Answers service-discovery item requests sent to the admin gateway. The node name is compared
 * without regard to case: "gateways" yields one item, the admin address built from the requested
 * JID's server, and any other node, or none, yields an empty item list. Either way the reply comes
 * from the JID the request was addressed to and goes back to the sender through SendAndForget. Any
 * exception is traced, and an internal-server-error packet exception that carries the original
 * request is handed to the server's exception handling.
 */
using System;

using Raldatro.Trace;

using Raldatro.DrareTro.Base;

using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP;
using Raldatro.DrareTro.Server.ServerCore.Security;

using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Auth;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Core.IQ.Register;

using Raldatro.DrareTro;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Gateways.Jabber.Handlers
{
	/// <summary>
	/// Defines a class that contains all of the IQ packet handlers supported by the Admin gateway.
	/// </summary>
    [Traceable(TraceLevel.High)]
    public class AdminGatewayHandlers : PacketHandlerBase
    {
        //=================================================================
        // AdminGatewayHandlers
        //-----------------------------------------------------------------
        public AdminGatewayHandlers( AdminGateway g ) : base(g)
        {
        }

        //=================================================================
        // DiscoveryItemsRequestHandler
        //-----------------------------------------------------------------
        [HandlesPacketOfType(typeof(DiscoveryItemsRequest))]
        protected void DiscoveryItemsRequestHandler(DiscoveryItemsRequest p)
        {
            IQPacket response;
            DiscoveryItemsResponse ditr;

            try
            {
                // The trace call is guarded so that no formatting work is done while tracing is
                // off.
                if (Raldatro.Trace.WTrace.TraceEnabled)
                {
                    WTrace.TraceInfo("Server", MyType, "Performing discovery items request for JID {0} and Node {1}", p.To, p.Node);
                }

                // Each switch branch assigns the response, so it is never null when it reaches
                // SendAndForget.
                response = null;

                // ToLower makes the node match case-insensitive. Only "gateways" lists an item;
                // any other node, or no node, gets an empty answer.
                switch ((p.Node ?? string.Empty).ToLower())
                {
                    case "gateways":
                        // The response is built from the requested JID and then readdressed to
                        // p.From, which makes the reply look as if it came from whatever the
                        // client queried.
                        ditr = new DiscoveryItemsResponse(p.To);
                        ditr.To = p.From;
                        // The item JID is "admin." followed by the server part of p.To; a request
                        // to server S with node "Gateways" lists "admin.S", named "Administrative
                        // Gateway".
                        ditr.Items.Add("admin." + p.To.Server, "Administrative Gateway");
                        response = ditr;
                        break;
                    default:
                        // An unknown node still gets a valid, empty answer rather than an error.
                        ditr = new DiscoveryItemsResponse(p.To);
                        ditr.To = p.From;
                        response = ditr;
                        break;
                }

                SendAndForget(response);
            }

            catch (Exception e)
            {
                if (Raldatro.Trace.WTrace.TraceEnabled)
                {
                    WTrace.TraceError("Server", MyType, "Exception in Disco Items Request Handler: {0}", e);
                }

                // Only the request packet travels with the error, and the caught exception e is
                // recorded only by the trace above, so the client never sees its details.
                SessionManager.Server.HandleException(new InternalServerErrorPacketException("Unable to process Diso request", p));
            }
        }
    }
}
