/*
 * Serves translation IQ requests. The handler method goes through the base request path, and the
 * override refuses with an unexpected-request error unless the gateway is a TranslationGateway
 * that has a translation service. Otherwise it translates each item in request order and returns
 * them in a response built from the request.
 */
using Raldatro.DrareTro.Base;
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

        protected override Core.IQ.IQResultPacket InboundIQRequestToServer(Core.IQ.IQPacket originalPacket)
        {
            TranslationRequest tr = originalPacket as TranslationRequest;
            // The jabber gateway registers these handlers too, and a translation gateway whose
            // translator is not configured or failed to load has none; both are refused.
            TranslationGateway g = Gateway as TranslationGateway;
            if (g == null || g.TranslationService == null)
            {
                SessionManager.Server.HandleException(
                    new UnexpectedRequestPacketException("No Automated Translation Service is Configured.", tr));
                return null;
            }
            
            TranslationResponse t = new TranslationResponse(tr);

            // Each request item is changed in place and that same object is added to the response,
            // so both share the items. An exception from Translate is not caught here.
            foreach (TranslationItem i in tr.Items)
            {
                i.TranslatedText = g.TranslationService.Translate(i.FromLanguage, i.ToLanguage, i.OriginalText);
                t.Items.Add(i);
            }

            return t;
        }

    }
}
