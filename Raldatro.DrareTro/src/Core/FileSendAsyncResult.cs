/*
 * Reports a file send through IAsyncResult. AsyncState exposes the wrapped FileSendAsyncState's
 * UserState, and a manual-reset event signalled by SetComplete serves as the wait handle.
 * Completion is never reported as synchronous.
 */
using System;
using System.Threading;
using Raldatro.DrareTro.Base;
using Raldatro.Threading;
using Raldatro.Trace;
using Raldatro.DrareTro.Core.Bytestreams;

namespace Raldatro.DrareTro.Core
{
	public class FileSendAsyncResult:IAsyncResult
	{
		private FileSendAsyncState _fileSendState = null;
		private ManualResetEvent _completeEvent = new ManualResetEvent(false);

		internal FileSendAsyncResult(FileSendAsyncState fileSendState)
		{
			this._fileSendState = fileSendState;
		}
	
		internal void SetComplete()
		{
			_completeEvent.Set();
		}

		#region IAsyncResult Members

		public object AsyncState
		{
			get
			{
				return this._fileSendState.UserState;
			}
		}

		public WaitHandle AsyncWaitHandle
		{
			get
			{
				return this._completeEvent;
			}
		}

		public bool CompletedSynchronously
		{
			get
			{
				return false;
			}
		}

		public FileSendAsyncState FileSendState
		{
			get
			{
				return this._fileSendState;
			}
		}

		public bool IsCompleted
		{
			get
			{
				// A zero timeout polls without blocking; because the event is manual-reset it
				// stays set, so this stays true after SetComplete.
				return _completeEvent.WaitOne(0, false);
			}
		}

		#endregion


	}
}
