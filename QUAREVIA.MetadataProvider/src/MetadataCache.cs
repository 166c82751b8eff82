using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using QUAREVIA.Framework.Core.TimeContract;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Market.Domain.Metadata.Protocol;

namespace QUAREVIA.MetadataProvider
{
	/// <summary>
	/// Holds merged metadata and the symbol-to-id map. Everything is dropped once the content is
	/// older than the expiration timeout. The content can also be saved to and loaded from a file
	/// in the temp directory.
	/// </summary>
	internal sealed class MetadataCache
	{
		[Serializable]
		private sealed class Content
		{
			public DateTime CreatedUtc;
			public MetadataContainer Metadata = new MetadataContainer();
			public Dictionary<string, int> ResolvedSymbols = new Dictionary<string, int>();
		}

		private static readonly string FilePath = Path.Combine(Path.GetTempPath(), "QUAREVIA.MetadataCache.bin");
		private readonly ITimeProvider _timeProvider;
		private readonly TimeSpan _expirationTimeout;
		private readonly object _sync = new object();
		private Content _content;

		public MetadataCache(ITimeProvider timeProvider, TimeSpan expirationTimeout)
		{
			_timeProvider = timeProvider;
			_expirationTimeout = expirationTimeout;
			_content = new Content { CreatedUtc = timeProvider.GetUTCTime() };
			// Age is measured from when the content was created, not from the last update, so
			// frequent updates do not postpone expiry.
			_timeProvider.ServerUtcTimeChanged += (sender, utcTime) =>
			{
				if (utcTime - _content.CreatedUtc > _expirationTimeout)
					Reset();
			};
		}

		/// <summary>
		/// Read without the lock. A reference taken before Reset keeps pointing to the old
		/// container.
		/// </summary>
		public MetadataContainer Metadata => _content.Metadata;

		public void Update(MetadataResponse response)
		{
			lock (_sync)
			{
				_content.Metadata.Merge(response.Metadata);
				foreach (var pair in response.ResolvedSymbols)
					_content.ResolvedSymbols[pair.Key] = pair.Value;
			}
		}

		public bool TryResolve(string symbol, out int instrumentId)
		{
			lock (_sync)
				return _content.ResolvedSymbols.TryGetValue(symbol, out instrumentId);
		}

		public void Reset()
		{
			lock (_sync)
				_content = new Content { CreatedUtc = _timeProvider.GetUTCTime() };
		}

		public void RemoveInstrumentIds(int[] instrumentIds)
		{
			lock (_sync)
			{
				foreach (int instrumentId in instrumentIds)
					_content.Metadata.Instruments.Remove(instrumentId);
				// The keys are collected first, because a dictionary cannot be changed while it is
				// being enumerated.
				foreach (var symbol in _content.ResolvedSymbols.Where(p => instrumentIds.Contains(p.Value)).Select(p => p.Key).ToList())
					_content.ResolvedSymbols.Remove(symbol);
			}
		}

		public void Serialize()
		{
			lock (_sync)
			{
				// File.Create overwrites any existing cache file.
				using (var stream = File.Create(FilePath))
					new BinaryFormatter().Serialize(stream, _content);
			}
		}

		public void Deserialize()
		{
			// A missing file leaves the current content as it is. Read or format errors are logged
			// and also leave it unchanged.
			if (!File.Exists(FilePath))
				return;
			try
			{
				using (var stream = File.OpenRead(FilePath))
				{
					var content = (Content)new BinaryFormatter().Deserialize(stream);
					// File content older than the expiration timeout is discarded, so a stale
					// cache never replaces fresh content.
					if (_timeProvider.GetUTCTime() - content.CreatedUtc <= _expirationTimeout)
						lock (_sync)
							_content = content;
				}
			}
			catch (Exception e)
			{
				Log.Warn(e, "[MetadataCache.Deserialize] Cache file {0} is not read.", FilePath);
			}
		}
	}
}
