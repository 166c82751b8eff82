using Raldatro.DrareTro.Core.IQ.Translation;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Translation
{
    [Traceable(TraceLevel.Low)]
    public class TranslationHandlers : IQPacketHandlerBase
	{
        public TranslationHandlers(InProcessGatewayBase g) : base(g)
		{
		}


        [HandlesPacketOfType(typeof(TranslationRequest))]
        protected void LanguageSupportRequestHandler(PacketTransaction pt)
        {
            BasicIQRequestHandler(pt);
        }

        /// <summary>
        /// The packet must be a TranslationRequest, otherwise tr is null and the loop throws. Items
        /// are filled in place and moved to the response, with one synchronous Translate call per
        /// item.
        /// </summary>
        protected override Core.IQ.IQResultPacket InboundIQRequestToServer(Core.IQ.IQPacket originalPacket)
        {
            TranslationRequest tr = originalPacket as TranslationRequest;
            
            TranslationResponse t = new TranslationResponse(tr);

            foreach (TranslationItem i in tr.Items)
            {
                // The owning gateway must be a TranslationGateway for this cast to yield a
                // service.
                i.TranslatedText = (Gateway as TranslationGateway).TranslationService.Translate(i.FromLanguage, i.ToLanguage, i.OriginalText);
                t.Items.Add(i);
            }

            return t;
        }

    }
}
