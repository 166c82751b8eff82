/*
 * Ties asynchronous connect operations to AsyncResultBase typed with ConnectAsyncState, passing
 * the callback and caller state through unchanged.
 */
using System;
using System.Net.Sockets;
using Raldatro.DrareTro.Base;
using Raldatro.Threading;
using Raldatro.Trace;
using Raldatro.DrareTro.Core.Stream;

namespace Raldatro.DrareTro.Core
{
	class ConnectAsyncResult : AsyncResultBase<ConnectAsyncState>
	{
		public ConnectAsyncResult(AsyncCallback callback, object userState)
			: base (callback, userState)
		{
		}
	}
}
