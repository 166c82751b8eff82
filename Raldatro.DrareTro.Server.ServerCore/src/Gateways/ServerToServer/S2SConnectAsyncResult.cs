/*
 * Tracks one outgoing server-to-server connect attempt as an IAsyncResult. The caller's state and
 * callback are fixed at construction, while the socket, DNS timeout count, connection type and any
 * exception are filled in as the attempt goes on. SetComplete sets the manual-reset event before
 * it invokes the callback, so code inside the callback already sees IsCompleted as true.
 * CompletedSynchronously is always false.
 */
using System;
using System.Threading;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Administration.ServerToServer;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.ServerToServer
{
	public class S2SConnectAsyncResult : IAsyncResult
	{
		object				_state;
		AsyncCallback		_cb;
		ManualResetEvent	_complete;
		Exception			_ex;
		int					_dnsTimeouts;
		XMPPSocket			_socket;
		S2SOutgoingConnectionType _connectionType;

		internal S2SConnectAsyncResult(object userState, AsyncCallback cb, S2SOutgoingConnectionType ct)
		{
			_state = userState;
			_cb = cb;
			_complete = new ManualResetEvent(false);
			_connectionType = ct;
		}

		/// <summary>
		/// Leaves the connection type at its enum default until the ConnectionType setter assigns
		/// one.
		/// </summary>
		internal S2SConnectAsyncResult(object userState, AsyncCallback cb)
		{
			_state = userState;
			_cb = cb;
			_complete = new ManualResetEvent(false);
		}

		#region Properties
		public object AsyncState
		{
			get
			{
				return _state;
			}
		}

		public WaitHandle AsyncWaitHandle
		{
			get
			{
				return _complete;
			}
		}

		public bool CompletedSynchronously
		{
			get
			{
				return false;
			}
		}

		public bool IsCompleted
		{
			get
			{
				// A zero timeout polls the event without blocking.
				return _complete.WaitOne(0, true);
			}
		}

		internal AsyncCallback Callback
		{
			get
			{
				return _cb;
			}
		}

		internal Exception AsyncException
		{
			get
			{
				return _ex;
			}
			set
			{
				_ex = value;
			}
		}

		internal XMPPSocket Socket
		{
			get
			{
				return _socket;
			}
			set
			{
				_socket = value;
			}
		}

		internal int DnsTimeouts
		{
			get
			{
				return _dnsTimeouts;
			}
			set
			{
				_dnsTimeouts = value;
			}
		}

		internal S2SOutgoingConnectionType ConnectionType
		{
			get
			{
				return _connectionType;
			}
			set
			{
				_connectionType = value;
			}
		}
		#endregion

		internal void SetComplete()
		{
			_complete.Set();
			if (_cb != null)
			{
				_cb(this);
			}
		}
	}
}
