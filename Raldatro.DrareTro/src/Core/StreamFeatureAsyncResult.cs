/*
 * Async result for stream feature negotiation. It stores the session, the current negotiator and
 * the timeout in its typed state, and it exposes that state and its completion methods through
 * IOpenStreamAsyncResult, so open-stream code can finish it without knowing this type.
 */
using System;
using Raldatro.Threading;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Summary description for StreamFeatureAsyncResult.
	/// </summary>
	internal class StreamFeatureAsyncResult:
		Raldatro.Threading.AsyncResultBase<StreamFeatureAsyncState>, IOpenStreamAsyncResult
	{
		public StreamFeatureAsyncResult(Session connection, IStreamFeatureNegotiator negotiator, int msTimeout, AsyncCallback callback, Object userState):
			base(callback, userState)
		{
            MyAsyncState.Connection = connection;
            MyAsyncState.CurrentNegotiator = negotiator;
            MyAsyncState.MsTimeout = msTimeout;
		}

		void IOpenStreamAsyncResult.SetComplete()
		{
			SetComplete();
		}
		void IOpenStreamAsyncResult.SetComplete(Exception ex)
		{
			SetComplete(ex);
		}

		OpenStreamAsyncState IOpenStreamAsyncResult.OpenStreamState
		{
			get { return MyAsyncState; }
		}
	}
}
