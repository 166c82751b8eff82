using System;
using System.Collections.Generic;
using System.Linq;
using QUAREVIA.Framework.Core.TimeContract;
using QUAREVIA.Market.Client.ImsConnection;
using QUAREVIA.Market.Domain.Metadata.Protocol;
using QUAREVIA.Market.Domain.Metadata.Protocol.Enums;
using ResolutionMode = QUAREVIA.Metadata.Domain.Metadata.Instrument.Enums.InstrumentResolutionMode;

namespace QUAREVIA.MetadataProvider
{
	/// <summary>
	/// Pools symbol-resolution requests and, on a server time tick, sends them together once the
	/// oldest queued one has waited the consolidation interval.
	/// </summary>
	internal sealed class BatchInstrumentResolutionRequestAggregator
	{
		private sealed class Entry
		{
			public string[] Symbols;
			public ResolutionMode Mode;
			public Action<MetadataResponse, string> OnResponse;
		}

		private readonly ITimeProvider _timeProvider;
		private readonly IImsDataAccess _imsDataAccess;
		private readonly TimeSpan _imsRequestTimeout;
		private readonly TimeSpan _consolidationInterval;
		private readonly int _batchSize;
		private readonly List<Entry> _queue = new List<Entry>();
		private DateTime _firstQueuedUtc;

		public BatchInstrumentResolutionRequestAggregator(ITimeProvider timeProvider, IImsDataAccess imsDataAccess,
			TimeSpan imsRequestTimeout, TimeSpan consolidationInterval, int defaultBatchSize)
		{
			_timeProvider = timeProvider;
			_imsDataAccess = imsDataAccess;
			_imsRequestTimeout = imsRequestTimeout;
			_consolidationInterval = consolidationInterval;
			_batchSize = defaultBatchSize;
		}

		public void Subscribe() => _timeProvider.ServerUtcTimeChanged += onTimeChanged;

		public void Unsubscribe() => _timeProvider.ServerUtcTimeChanged -= onTimeChanged;

		public void Enqueue(string[] symbols, ResolutionMode mode, Action<MetadataResponse, string> onResponse)
		{
			lock (_queue)
			{
				// The time is taken only for the first entry, so the interval counts from the
				// oldest waiting request.
				if (_queue.Count == 0)
					_firstQueuedUtc = _timeProvider.GetUTCTime();
				_queue.Add(new Entry { Symbols = symbols, Mode = mode, OnResponse = onResponse });
			}
		}

		private void onTimeChanged(object sender, DateTime utcTime)
		{
			List<Entry> entries;
			lock (_queue)
			{
				if (_queue.Count == 0 || utcTime - _firstQueuedUtc < _consolidationInterval)
					return;
				// The queue is copied and cleared under the lock, so the server requests and
				// callbacks run outside it.
				entries = _queue.ToList();
				_queue.Clear();
			}

			foreach (var modeEntries in entries.GroupBy(e => e.Mode))
			{
				// Symbols are merged per resolution mode with duplicates removed, then cut into
				// batches. For example, 250 symbols with a batch size of 100 give requests of 100,
				// 100 and 50. The batch size must be positive for the loop to advance.
				string[] symbols = modeEntries.SelectMany(e => e.Symbols).Distinct().ToArray();
				for (int start = 0; start < symbols.Length; start += _batchSize)
				{
					string[] batch = symbols.Skip(start).Take(_batchSize).ToArray();
					// An entry whose symbols span several batches is called once per batch, each
					// time with that batch's response only.
					var requesters = modeEntries.Where(e => e.Symbols.Intersect(batch).Any()).ToList();
					_imsDataAccess.RequestMetadata(
						new MetadataRequest { Type = MetadataRequestType.SymbolResolution, Symbols = batch, ResolutionMode = modeEntries.Key },
						(response, error) => requesters.ForEach(e => e.OnResponse(response, error)),
						_imsRequestTimeout);
				}
			}
		}
	}
}
