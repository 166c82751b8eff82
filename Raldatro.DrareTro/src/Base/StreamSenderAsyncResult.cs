using System;
using System.Net.Sockets;
using System.Threading;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	#region Classes used to handle send operations
	/// <summary>
	/// This class provides the user state for the IAsyncResult that is returned when a packet is sent asynchronously.
	/// </summary>
	public class StreamSenderAsyncResult : System.IAsyncResult
	{
		/// <summary>
		/// Internal.  The state of the async operation.
		/// </summary>
		private PacketSendData _state;
		/// <summary>
		/// Internal.  Sync object for this instance.
		/// </summary>
		private ManualResetEvent _wait = new ManualResetEvent(false);

		/// <summary>
		/// The wait event starts unsignalled, so IsCompleted stays false until SetComplete runs.
		/// </summary>
		internal StreamSenderAsyncResult(PacketSendData customState)
		{
			this._state = customState;
		}

		/// <summary>
		/// Resets globals to be used again.
		/// </summary>
		internal void ResetEvents()
		{
			// Unsignals the event so this instance can track another send.
			this._wait.Reset();
		}

		/// <summary>
		/// Sets the result of this operation.
		/// </summary>
		/// <param name="ar"></param>
		/// <returns></returns>
		internal void SetComplete(IAsyncResult ar)
		{
			// The socket result is stored before the event is set, so a waiter released by the
			// event can read it. The callback runs after the event, on the thread that calls
			// SetComplete.
			this._state.SetSocketAsyncResult(ar);
			this._wait.Set();

			// do a callback if one is defined..
			if (this.PacketSendState.Callback != null)
				this.PacketSendState.Callback(this);
		}

		/// <summary>
		/// Gets the state of the asynchronous sending operation.
		/// </summary>
		public Object AsyncState
		{
			get { return this._state.State; }
		}

		/// <summary>
		/// Gets a WaitHandle that is used to wait for an asynchronous operation to complete.
		/// </summary>
		public WaitHandle AsyncWaitHandle
		{
			get { return this._wait; }
		}

		/// <summary>
		/// Gets a value indicating whether the asynchronous operation completed synchronously.
		/// </summary>
		public Boolean CompletedSynchronously
		{ 
			// Always false, even when the socket finished inline.
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether the asynchronous operation has completed.
		/// </summary>
		public Boolean IsCompleted 
		{ 
			// A zero timeout polls the event without blocking.
			get { return this._wait.WaitOne(0, false); }
		}

		/// <summary>
		/// Internal.
		/// </summary>
		internal PacketSendData PacketSendState
		{
			get { return _state; }
		}
	}
	#endregion
}
