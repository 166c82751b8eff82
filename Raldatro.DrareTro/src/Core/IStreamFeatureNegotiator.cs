/*
 * Asynchronous negotiation of one stream feature. CreateInstance gives a negotiator for a local
 * feature. BeginNegotiate runs against the server's features with a millisecond timeout, and
 * EndNegotiate completes it.
 */
using System;

namespace Raldatro.DrareTro.Core
{
	public interface IStreamFeatureNegotiator
	{
		IAsyncResult BeginNegotiate(Session connection, int msTimeout, Stream.StreamFeaturesResponse serverStreamFeatures, AsyncCallback callback, Object state);
		IStreamFeatureNegotiator CreateInstance(Stream.StreamFeature localFeature);
		void EndNegotiate(IAsyncResult ar);
		Stream.StreamFeature Feature { get;}
	}
}
