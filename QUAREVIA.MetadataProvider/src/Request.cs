/*
 * Provides the base COM request lifecycle: subclasses report data availability, and this class
 * turns it into readiness, error state, timestamps and notifications to one client callback. A
 * request is ready once data is available or an error has been recorded, and only the first error
 * is kept. Timestamps and packed data throw the pending-call COMException until that point.
 */
using System;
using System.Diagnostics;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data;
using DotNetComponentsLib;

namespace QUAREVIA.MetadataProvider
{
	public abstract class Request : IRequest
	{
		private IRequestCallback _callback;
		private long _requestSentTime;
		private long _responseReceivedTime;
		private readonly int _requestId;

		protected Request(int requestId)
		{
			_requestId = requestId;
		}

		public string GetError()
		{
			return Error;
		}

		/// <summary>
		/// An error also counts as ready, so clients waiting for OnReady stop polling after a
		/// failure.
		/// </summary>
		public bool IsReady()
		{
			return Ready || Error != null;
		}

		public void SetCallback(IRequestCallback callback)
		{
			_callback = callback.EnsureArgumentNotNull("callback");
		}

		/// <summary>
		/// Releases the COM reference to the callback before dropping it, then lets subclasses
		/// react through OnCallbackReset.
		/// </summary>
		public void ResetCallback()
		{
			if (_callback != null)
			{
				RcwProxy.Release(_callback);
				_callback = null;
			}

			OnCallbackReset();
		}

		public virtual void GetProgressState(out int availableChunksCount, out int totalChunksCount)
		{
			// The default is a single chunk: 0 of 1 until ready, then 1 of 1.
			availableChunksCount = Ready ? 1 : 0;
			totalChunksCount = 1;
		}

		public void GetTimestamps(out long requestSentTime, out long responseReceivedTime)
		{
			if(!IsReady())
			{
				throw MetadataUtils.GetPendingCallException();
			}

			requestSentTime = _requestSentTime;
			responseReceivedTime = _responseReceivedTime;
		}

		public override string ToString()
		{
			return new ToStringUtility(typeof(Request))
				.Append("RequestId", _requestId)
				.ToString();
		}

		public void OnError(string errorDescription)
		{
			// Only the first error is recorded. A null description is stored as an empty string so
			// that Error != null, and with it IsReady, still becomes true.
			if (Error == null)
			{
				Error = errorDescription ?? string.Empty;
				if (_callback != null)
				{
					_callback.OnReady();
				}
			}
		}

		public void SetRequestSentTime()
		{
			_requestSentTime = Stopwatch.GetTimestamp();
		}

		public void SetResponseReceivedTime()
		{
			_responseReceivedTime = Stopwatch.GetTimestamp();
		}

		public void ResetResponseReceivedTime()
		{
			_responseReceivedTime = 0;
		}

		/// <summary>
		/// Stamps both times with one reading, so the elapsed time is zero, as for a response
		/// served without a round trip.
		/// </summary>
		public void SetUpTimestamps()
		{
			var timestamp = Stopwatch.GetTimestamp();
			_requestSentTime = timestamp;
			_responseReceivedTime = timestamp;
		}

		public void OnResponse()
		{
			if (_callback != null)
			{
				_callback.OnReady();
			}
		}

		public void OnUpdate()
		{
			if (_callback != null)
			{
				_callback.OnUpdate();
			}
		}

		protected void OnProgress(int availableChunksCount, int totalChunksCount)
		{
			if (_callback != null)
			{
				_callback.OnProgress(availableChunksCount, totalChunksCount);
			}
		}

		protected virtual void OnCallbackReset()
		{
			if (!Ready)
			{
				Log.Info("Request {0} is closed incompleted.", _requestId);
			}
		}

		/// <summary>
		/// Throws the pending-call exception until the subclass reports data; the caller owns the
		/// returned unmanaged block.
		/// </summary>
		protected IntPtr PackData<TData>(TData[] data, out int count)
		{
			if (!IsDataAvailable)
			{
				throw MetadataUtils.GetPendingCallException();
			}

			count = data.Length;
			return MetadataUtils.PackArray(data);
		}

		protected virtual bool Ready
		{
			get
			{
				return IsDataAvailable;
			}
		}

		protected string Error { get; private set; }

		protected bool HasCallback
		{
			get
			{
				return _callback != null;
			}
		}

		public int RequestId
		{
			get
			{
				return _requestId;
			}
		}

		protected abstract bool IsDataAvailable { get; }
	}
}
