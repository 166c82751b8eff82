/*
 * Answers XMPP ping IQs for an in-process gateway and advertises the urn:xmpp:ping feature.
 * Requests and responses each go through the base class's generic IQ handling, and the override
 * supplies the result packet when a request is answered here.
 */
#region Using Directives
	
	using Raldatro.DrareTro.Administration;
	using Raldatro.DrareTro.Base;
	using Raldatro.DrareTro.Core;
	using Raldatro.DrareTro.Core.IQ;
	using Raldatro.DrareTro.Core.IQ.Ping;
	using Raldatro.DrareTro.Core.IQ.Roster;
	using Raldatro.DrareTro.Core.Presence;
	using Raldatro.DrareTro.Core.Stream;
	using Raldatro.DrareTro.Server.ServerCore.Configuration;
	using Raldatro.DrareTro.Server.ServerCore.Data;
	using Raldatro.DrareTro.Server.ServerCore.Discovery;
	using Raldatro.DrareTro.Server.ServerCore.ManagedRosters;
	using Raldatro.DrareTro.Server.ServerCore.Security;
	using Raldatro.Trace;
#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
	[Traceable(TraceLevel.Low)]
	[Discovery.Feature("urn:xmpp:ping")]
	public class IQPingHandlers : IQPacketHandlerBase
	{
		public IQPingHandlers(InProcessGatewayBase g) : base(g)
		{
		}

		[HandlesPacketOfTypeAttribute(typeof(PingRequest))]
		protected void TimeRequestHandler(PacketTransaction pt)
		{
			BasicIQRequestHandler(pt);
		}

		[HandlesPacketOfTypeAttribute(typeof(PingResponse))]
		protected void TimeResponseHandler(PacketTransaction pt)
		{
			BasicIQResponseHandler(pt);
		}


		/// <summary>
		/// Builds the reply from the incoming packet; the as-cast yields null if the packet is not
		/// a PingRequest.
		/// </summary>
		protected override IQResultPacket InboundIQRequestToServer(IQPacket originalPacket)
		{
			return new PingResponse(originalPacket as PingRequest);
		}
	}

}
