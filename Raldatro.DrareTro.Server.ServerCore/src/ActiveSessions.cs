/*
 * Keeps the table of live XMPP streams and indexes each StreamInfo twice, by socket ID and by
 * session key, so a caller holding either handle reaches the same culture, domain, TLS flag and
 * retry counter. AddSession writes one StreamInfo into both maps. RemoveActiveSession finds the
 * entry through the socket map and uses its stored SessionKey to delete it from the session-key
 * map as well. Every member takes the shared ReaderWriterLock with no timeout: the writer lock for
 * add and remove, the reader lock for lookups.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.ServerCore
{
	internal class ActiveSessions
	{
		#region Member Variables

		/// <summary>
		/// Server-wide connection counter, fetched from the performance monitor singleton when the
		/// instance is created.
		/// </summary>
		private Raldatro.DrareTro.Base.SafePerformanceCounter _activeXMPPSessions = Raldatro.DrareTro.Server.ServerCore.ServerPerformanceMonitors.Instance.GetPerformanceCounter("XMPP Connections");
		/// <summary>
		/// Primary index. Count and FirstItem read this map only.
		/// </summary>
		private Dictionary<long, StreamInfo> _socketIDToStreamInfo = new Dictionary<long, StreamInfo>();
		/// <summary>
		/// Secondary index holding the same StreamInfo objects as the socket map, so a change made
		/// through one index is seen through the other.
		/// </summary>
		private Dictionary<string, StreamInfo> _sessionKeyToStreamInfo = new Dictionary<string, StreamInfo>();
		private System.Threading.ReaderWriterLock _rwLock = new System.Threading.ReaderWriterLock();

		#endregion

		#region Construction

		public ActiveSessions()
		{
		}

		#endregion

		#region Methods

		public StreamInfo FirstItem
		{
			get
			{
				// A timeout of -1 means wait indefinitely. The same value is used for every lock
				// call in this class.
				_rwLock.AcquireReaderLock(-1);
				try
				{
					// An empty map yields null. Otherwise the first value the dictionary
					// enumerates is returned, which is not tied to insertion order. Returning from
					// inside the foreach still runs the finally, so the lock is released.
					if (this._socketIDToStreamInfo.Values.Count > 0)
					{
						foreach (StreamInfo si in this._socketIDToStreamInfo.Values)
							return si;
					}
				}
				finally
				{
					_rwLock.ReleaseReaderLock();
				}
				return null;
			}
		}

		public void AddSession(string sessionKey, long SocketID, string domainName, CultureInfo culture, bool tlsRequired)
		{
			// Dictionary.Add throws ArgumentException on a duplicate socket ID or session key, and
			// finally still releases the lock. If the socket insert succeeds and the key insert
			// throws, the socket entry remains.
			_rwLock.AcquireWriterLock(-1);
			try
			{
				StreamInfo si = new StreamInfo(culture, domainName, SocketID, sessionKey, tlsRequired);
				_socketIDToStreamInfo.Add(SocketID, si);
				_sessionKeyToStreamInfo.Add(sessionKey, si);
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}

		}


		public int IncrementAuthRetries(long socketID)
		{
			_rwLock.AcquireReaderLock(-1);
			try
			{
				// An unknown socket ID throws KeyNotFoundException from the indexer, not the
				// ArgumentException the other socket lookups raise. The result is whatever
				// StreamInfo.IncrementRetries returns.
				return _socketIDToStreamInfo[socketID].IncrementRetries();
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		public long GetSocketIDByStreamKey(string streamKey)
		{
			_rwLock.AcquireReaderLock(-1);
			try
			{
				// An unknown key throws KeyNotFoundException from the indexer.
				return _sessionKeyToStreamInfo[streamKey].SocketID;
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		public bool SocketIDExists(long SocketID)
		{
			_rwLock.AcquireReaderLock(-1);
			try
			{
				return _socketIDToStreamInfo.ContainsKey(SocketID);
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		public bool SessionExists(string sessionKey)
		{
			_rwLock.AcquireReaderLock(-1);
			try
			{
				return _sessionKeyToStreamInfo.ContainsKey(sessionKey);
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		public bool GetTLSRequiredBySocket(long socketID)
		{

			_rwLock.AcquireReaderLock(-1);
			try
			{
				// The explicit check turns a missing socket into an ArgumentException naming the
				// ID. GetDomainNameBySocket and GetSessionIDBySocket follow the same pattern.
				if (!_socketIDToStreamInfo.ContainsKey(socketID))
					throw new ArgumentException(string.Format("Unknown Socket ID {0}", socketID));
				StreamInfo si = _socketIDToStreamInfo[socketID];
				return si.TLSRequired;
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}

		}

		public CultureInfo GetCultureBySocket(long socketID)
		{
			_rwLock.AcquireReaderLock(-1);
			try
			{
				// Unlike the other socket lookups, an unknown socket does not throw. It falls back
				// to the invariant culture and logs a warning only when tracing is on.
				if (!_socketIDToStreamInfo.ContainsKey(socketID))
				{
					if (Trace.WTrace.TraceEnabled)
						Trace.WTrace.TraceWarning("Active Session", this.GetType(), "Failed to find culture for from Socket ID '{0}'.  Using invariant culture.", socketID);
					return CultureInfo.InvariantCulture;
				}
				StreamInfo si = _socketIDToStreamInfo[socketID];
				return si.Culture;
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		public CultureInfo GetCultureByStreamID(string streamID)
		{
			_rwLock.AcquireReaderLock(-1);
			try
			{
				if (!_sessionKeyToStreamInfo.ContainsKey(streamID))
					throw new ArgumentException(string.Format("Unknown Stream ID {0}", streamID));
				StreamInfo si = _sessionKeyToStreamInfo[streamID];
				return si.Culture;
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		public string GetDomainNameBySocket(long socketID)
		{
			_rwLock.AcquireReaderLock(-1);
			try
			{
				if (!_socketIDToStreamInfo.ContainsKey(socketID))
					throw new ArgumentException(string.Format("Unknown Socket ID {0}", socketID));
				StreamInfo si = _socketIDToStreamInfo[socketID];
				return si.DomainName;
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		public string GetSessionIDBySocket(long socketID)
		{
			_rwLock.AcquireReaderLock(-1);
			try
			{
				if (!_socketIDToStreamInfo.ContainsKey(socketID))
					throw new ArgumentException(string.Format("Unknown Socket ID {0}", socketID));
				StreamInfo si = _socketIDToStreamInfo[socketID];
				return si.SessionKey;
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}


		public void RemoveActiveSession(long socketID)
		{
			_rwLock.AcquireWriterLock(-1);
			try
			{
				// Unknown socket IDs are rejected before anything is removed.
				if (!_socketIDToStreamInfo.ContainsKey(socketID))
					throw new ArgumentException(string.Format("Unknown Socket ID {0}", socketID));
				StreamInfo si = _socketIDToStreamInfo[socketID];
				_socketIDToStreamInfo.Remove(socketID);
				// The session key comes from the removed StreamInfo itself, so the caller needs
				// only the socket ID.
				_sessionKeyToStreamInfo.Remove(si.SessionKey);
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
				_activeXMPPSessions.Decrement();
			}
		}


		#endregion

		#region Properties


		public int Count
		{
			get
			{
				_rwLock.AcquireReaderLock(-1);
				try
				{
					// Both maps are filled together, but only the socket map is counted.
					return _socketIDToStreamInfo.Count;
				}
				finally
				{
					_rwLock.ReleaseReaderLock();
				}
			}
		}


		#endregion

	}
}
