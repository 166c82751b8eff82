/*
 * Answers service-discovery item requests for the multicast gateway. The HandlesPacketOfType
 * attributes mark which methods handle which packet types when the extension scans this object.
 * Incoming requests and responses are passed to the base class's basic IQ handlers.
 * InboundIQRequest converts the packet to an items request and returns a response built from it,
 * with no items added here.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers;
using Raldatro.Trace;
using WConvert = Raldatro.DrareTro.Server.ServerCore.WConvert;


namespace Raldatro.Server.Multicast.PacketHandlers
{
	[Traceable( TraceLevel.Info )]
	public class DiscoItemHandler : IQDiscoItemsHandlers
	{
		private const string TRACE_CATEGORY = "Multicast Disco";

		public DiscoItemHandler( InProcessGatewayBase g ) : base( g )
		{
		}



		/// <summary>
		/// Item requests go through BasicIQRequestHandler, which works with the InboundIQRequest
		/// override below.
		/// </summary>
		[HandlesPacketOfType( typeof( DiscoveryItemsRequest ) )]
		protected void MulticastDiscoInfoHandler( PacketTransaction pt )
		{
			BasicIQRequestHandler( pt ); 
		}



		[HandlesPacketOfType( typeof( DiscoveryItemsResponse ) )]
		protected void MulticastDiscoInfoResponseHandler( PacketTransaction pt )
		{
			BasicIQResponseHandler( pt ); 
		}



		protected override IQResultPacket InboundIQRequest( IQPacket p )
		{
			DiscoveryItemsRequest request = WConvert.ToDiscoItemsRequest( p );
			string domain = request.To.Server;

			// The response is built only from the request, so every caller gets the same reply
			// without items.
			return new DiscoveryItemsResponse( request );
		}

	}
}
