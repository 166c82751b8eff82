/*
 * Holds the registered IncomingDataConnector objects, rejects duplicates, and answers which
 * connectors subscribe to a given packet type. Subset answers are cached per packet-type string.
 * Every insert, remove, replace and clear runs under the writer lock, empties that cache and
 * increments a version counter. BuildSubsetCollectionByPacketType scans under the reader lock,
 * then upgrades to the writer lock to cache its result only if the version has not moved, and
 * downgrades again before the final release.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
    /// Collection of IncomingDataConnector objects
	/// </summary>
    [Traceable( TraceLevel.Verbose )]
    internal class ConnectorCollection : Collection<IncomingDataConnector>
	{
		#region Private Fields
		/// <summary>
		/// Type passed to every trace call as the source.
		/// </summary>
		private Type _mytype;
        /// <summary>
        /// Maps a packet-type string to the subset built for it. Callers receive these cached
        /// instances directly.
        /// </summary>
        private Dictionary<string, ConnectorCollection> _packetCollectionCache = new Dictionary<string, ConnectorCollection>();
        private ReaderWriterLock _rwLock = new ReaderWriterLock();
        /// <summary>
        /// Incremented whenever the subset cache is cleared.
        /// </summary>
        private int _cacheVersion;
		#endregion

        /// <summary>
        /// Public Constructor
        /// </summary>
        public ConnectorCollection()
		{
			_mytype = this.GetType();
		}

		#region Public Methods
        public ConnectorCollection BuildSubsetCollectionByPacketType(string PacketType)
        {
            // A timeout of -1 waits indefinitely for the lock.
            _rwLock.AcquireReaderLock(-1);
            try
            {
                if (_packetCollectionCache.ContainsKey(PacketType))
                {
                    // Repeated calls for the same packet type return the same collection instance
                    // until a membership change clears the cache.
                    return _packetCollectionCache[PacketType];
                }

                ConnectorCollection returnValue = new ConnectorCollection();
                // The version is captured while the reader lock is held, so it matches the
                // membership being scanned.
                int version = _cacheVersion;

                if (WTrace.TraceEnabled)
                    WTrace.TraceInfo(_mytype, "Determining Observers for PacketType: {0}", PacketType);

                foreach (IncomingDataConnector connector in this)
                {
                    if (connector.IsSubscribedToPacketType(PacketType))
                        returnValue.Add(connector);
                }

                // UpgradeToWriterLock may let other writers run before it returns, so the
                // collection can change between the scan and this point.
                LockCookie lc = _rwLock.UpgradeToWriterLock(-1);
                try
                {
                    // If a writer ran in the meantime, the fresh subset may be stale, so it is
                    // returned but not cached. ContainsKey also covers another reader that cached
                    // the same type first, which would otherwise make Add throw.
                    if (version == _cacheVersion && !_packetCollectionCache.ContainsKey(PacketType))
                    {
                        _packetCollectionCache.Add(PacketType, returnValue);
                    }
                }
                finally
                {
                    // Downgrading restores the reader lock, so the outer ReleaseReaderLock stays
                    // balanced.
                    _rwLock.DowngradeFromWriterLock(ref lc);
                }

                return returnValue;
            }
            finally
            {
                _rwLock.ReleaseReaderLock();
            }
        }
		#endregion

		#region CollectionBase Overrides
		protected override void ClearItems()
		{
            if (WTrace.TraceEnabled)
                WTrace.TraceInfo(_mytype, "Clearing Connector Collection");

            _rwLock.AcquireWriterLock(-1);
            try
            {
                base.ClearItems();

                _packetCollectionCache.Clear();
                _cacheVersion++;
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
		}

		protected override void InsertItem(int index, IncomingDataConnector item)
		{
            if (WTrace.TraceEnabled)
                WTrace.TraceVerbose(_mytype, "Adding {0} to Observer List", item.GetType().Name);

            _rwLock.AcquireWriterLock(-1);
            try
            {
                // A duplicate throws before anything changes, leaving both the list and the cache
                // as they were.
                if (this.Contains(item))
                {
                    throw new InvalidOperationException("Specified Connector is already registered");
                }
                base.InsertItem(index, item);

                // Any change to membership can alter every subset, so the whole cache is dropped
                // and the version is incremented.
                _packetCollectionCache.Clear();
                _cacheVersion++;
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
		}

		protected override void RemoveItem(int index)
		{
            _rwLock.AcquireWriterLock(-1);
            try
            {
                if (WTrace.TraceEnabled)
                {
                    // The connector is read before base.RemoveItem takes it out of the list.
                    IncomingDataConnector connector = this[index];
                    WTrace.TraceInfo(_mytype, "Removing {0} from Connector Collection", connector.GetType().Name);
                }
                base.RemoveItem(index);

                _packetCollectionCache.Clear();
                _cacheVersion++;
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
		}

		/// <summary>
		/// Replacing an item clears the subset cache, so no cached subset holds the old connector.
		/// </summary>
		protected override void SetItem(int index, IncomingDataConnector item)
		{
            _rwLock.AcquireWriterLock(-1);
            try
            {
                base.SetItem(index, item);

                _packetCollectionCache.Clear();
                _cacheVersion++;
            }
            finally
            {
                _rwLock.ReleaseWriterLock();
            }
		}
		#endregion
	}
}
