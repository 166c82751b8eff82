using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Server.ServerCore.Discovery;
using Raldatro.Trace;
namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers {
    /// <summary>
    /// Handles Time JEP implementations for IQ Packets
    /// </summary>
    [Feature("jabber:iq:time")]
    [Traceable(TraceLevel.All)]
    public class IQTimeHandlers : IQPacketHandlerBase {
        /// <summary>
        /// Initializes a new instance of the IQTimeHandlers class.
        /// </summary>
        /// <param name="g">The Jabber Gateway that handles IQ Time Packets</param>
        public IQTimeHandlers(InProcessGatewayBase g)
            : base(g) {
        }

        /// <summary>
        /// Responds to IQ Time Requests
        /// </summary>
        /// <param name="pt">The IQ Time Request Packet</param>
        [HandlesPacketOfType(typeof(Core.IQ.Time.TimeRequest))]
        protected void TimeRequestHandler(PacketTransaction pt) {
            BasicIQRequestHandler(pt);
        }

        /// <summary>
        /// Handle an IQ Time response.
        /// </summary>
        /// <param name="pt">the IQ Packet</param>
        [HandlesPacketOfType(typeof(Core.IQ.Time.TimeResponse))]
        protected void TimeResponseHandler(PacketTransaction pt) {
            BasicIQResponseHandler(pt);
        }

        /// <summary>
        /// Inbound IQ time request
        /// </summary>
        /// <param name="originalPacket">the IQ packet</param>
        /// <returns>An IQTime Response</returns>
        protected override IQResultPacket InboundIQRequestToServer(IQPacket originalPacket) {
            // Only the server-addressed case is overridden, so time queries to users fall back to
            // the base errors or routing.
            return new
              Core.IQ.Time.TimeResponse(
                  Core.WConvert.ToTimeRequest(originalPacket)
                 );
        }
    }
}
