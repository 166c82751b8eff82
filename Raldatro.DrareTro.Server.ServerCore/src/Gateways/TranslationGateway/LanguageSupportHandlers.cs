using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Translation;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Translation;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.TranslationGateway
{
    /// <summary>
    /// Handles all of the IQ traffic related to query a server to determine what languages it supports.
    /// </summary>
    [Traceable(TraceLevel.Verbose)]
    public class LanguageSupportHandlers : IQPacketHandlerBase {

        public LanguageSupportHandlers(InProcessGatewayBase g)
            : base(g) {
        }

        #region --- inbound ---

        /// <summary>
        /// This method handles incoming language support requests from the client
        /// </summary>
        /// <param name="pt">The transaction holding the packet</param>
        [HandlesPacketOfType(typeof(LanguageSupportRequest))]
        protected void LanguageSupportRequestHandler(PacketTransaction pt) {
            BasicIQRequestHandler(pt);
        }
        /// <summary>
        /// Answers a language support request from the translation service's pairs.
        /// </summary>
        protected override IQResultPacket InboundIQRequestToServer(IQPacket originalPacket) {
            LanguageSupportRequest request = originalPacket as LanguageSupportRequest;
            // Without a translation service, the exception is reported and null is returned, so no
            // language support response is built.
            if((Gateway as Translation.TranslationGateway).TranslationService == null) {
                SessionManager.Server.HandleException(
                    new UnexpectedRequestPacketException(
                        "No Automated Translation Service is Configured.", 
                        request
                    )
                );
                return null;
            }
            LanguageSupportResponse response = new LanguageSupportResponse(request);
            // Every translation pair becomes one response item, in service order. An empty pair
            // list still yields a response, just with no items.
            foreach( LanguageQueryItem item in (Gateway as Translation.TranslationGateway).TranslationService.TranslationPairs() ) {
                response.Items.Add( item );
            }
            return response;
        }

        #endregion
    }
}
