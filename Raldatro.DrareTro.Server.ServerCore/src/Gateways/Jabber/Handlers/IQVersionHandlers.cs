using System;
using System.Diagnostics;

using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Version;
using Raldatro.DrareTro.Server.ServerCore.Discovery;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
    /// <summary>
    /// Handles all of the IQ traffic related to query a server to determine what version of software it is using.
    /// </summary>
    [Feature( "jabber:iq:version" ), Traceable]
    public class IQVersionHandlers : IQPacketHandlerBase {
        private readonly string _version;

        public IQVersionHandlers(InProcessGatewayBase g)
            : base(g) {
            _version = FileVersionInfo.GetVersionInfo(
                g.GetType().Assembly.Location
            ).ProductVersion;
        }

        public IQVersionHandlers(InProcessGatewayBase g, string versionString) : base( g ) {
            _version = versionString;
        }

        #region --- inbound ---

        /// <summary>
        /// This method handles incoming version requests from the client
        /// </summary>
        /// <param name="pt">The transaction holding the packet</param>
        [HandlesPacketOfType(typeof(VersionRequest))]
        protected void VersionRequestHandler(PacketTransaction pt) {
            BasicIQRequestHandler(pt);
        }

        [HandlesPacketOfType(typeof(VersionResponse))]
        protected void VersionResponseHandler(PacketTransaction pt) {
            BasicIQResponseHandler(pt);
        }

        protected override IQResultPacket InboundIQRequestToServer(IQPacket originalPacket) {
            VersionRequest request = originalPacket as VersionRequest;
            return new VersionResponse(
                request,
                SessionManager.Server.Configuration.ServerDescription,
                _version,
                Environment.OSVersion.ToString()
            );
        }

        #endregion
    }
}
