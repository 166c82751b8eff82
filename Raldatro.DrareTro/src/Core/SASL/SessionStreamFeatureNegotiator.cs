/*
 * Negotiates the session stream feature for a connection. OnBeginNegotiate sends a SessionRequest
 * asynchronously, and the negotiation finishes in the send callback. That callback calls Complete
 * on an IQ result, or Complete(ex) on any failure.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Session;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.Trace;
using System;

namespace Raldatro.DrareTro.Core.SASL
{
    [Traceable(TraceLevel.Verbose)]
    public class SessionStreamFeatureNegotiator : StreamFeatureNegotiatorBase<SessionStreamFeature>
    {
        public SessionStreamFeatureNegotiator(SessionStreamFeature localFeature)
            : base(localFeature)
        {
        }

        /// <summary>
        /// Returns a new negotiator for the given feature instead of reusing this one.
        /// </summary>
        public override IStreamFeatureNegotiator CreateInstance(SessionStreamFeature localFeature)
        {
            return new SessionStreamFeatureNegotiator(localFeature);
        }

        public override void OnBeginNegotiate()
        {
            // The request is addressed to the server's XMPP domain, parsed as a JabberID.
            SessionRequest request = new SessionRequest(JabberID.Parse(Connection.ServerInformation.XMPPDomain));
            this.Connection.BeginSend(request, SessionEstablishedAsyncCallback);
        }

        /// <summary>
        /// Nothing to do here, because completion is signalled from the send callback.
        /// </summary>
        public override void OnEndNegotiate()
        {
        }

        /// <summary>
        /// Runs when the asynchronous send finishes. Errors from EndSend or the response check end
        /// the negotiation through Complete(ex) and do not escape the callback. The closing trace
        /// is written on both paths.
        /// </summary>
        private void SessionEstablishedAsyncCallback(IAsyncResult ar)
        {
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose("Client Auth",
                        typeof(SessionStreamFeatureNegotiator),
                        "Begin handling session response packet.");

            try
            {
                Packet response = Connection.EndSend(ar);

                // Any response other than an IQ result is treated as a failure, with its XML
                // carried in the exception.
                if (!(response is IQResultResponse))
                    throw new InvalidResourceBindingResponseReceivedException(response.GetXML());

                Complete();
            }
            catch (Exception ex)
            {
                Complete(ex);
            }
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose("Client Auth",
                        typeof(SessionStreamFeatureNegotiator),
                        "End handling session response packet.");
        }
    }
}
