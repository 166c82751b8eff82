using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Search;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
	/// <summary>
	/// Handles all of the IQ traffic related to query a server to determine what 
	/// searchable databases are there on the 
	/// public server and what their data entry requirements are.
	/// </summary>
    [Traceable(TraceLevel.Verbose)]
    public class IQSearchHandlers : IQPacketHandlerBase {

        public IQSearchHandlers(InProcessGatewayBase g)
            : base(g) {
        }

		#region --- inbound ---


		/// <summary>
		/// This method handles incoming search requests from the client
		/// </summary>
		[HandlesPacketOfType(typeof(SearchRequest))]
        protected void SearchRequestHandler(PacketTransaction pt) {
            // Search requests go to the shared base request handling; this class adds no
            // search-specific logic.
            BasicIQRequestHandler(pt);
        }

        /// <summary>
        /// This method handles incoming search responses from the client
        /// </summary>
        [HandlesPacketOfType(typeof(SearchResponse))]
        protected void SearchResponseHandler(PacketTransaction pt) {
            // Search responses likewise go to the shared base response handling unchanged.
            BasicIQResponseHandler(pt);
        }


		#endregion
	}
}
