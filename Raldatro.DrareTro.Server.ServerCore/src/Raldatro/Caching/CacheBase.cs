/*
 * Abstract keyed caches of CacheItemBase entries, with every access guarded by one
 * ReaderWriterLock. Adds stamp each entry's CreateTime. Maintain, when its interval has passed,
 * sweeps out entries whose own msTimeout in milliseconds has run out; entries with msTimeout -1
 * use the cache-wide span, two minutes by default. Removal runs OnRemovedCallback or
 * OnExpiredCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Threading;

using Raldatro.DrareTro.Server.ServerCore;

namespace Raldatro.Caching {
  public abstract class CacheBase {
    /// <summary>
    /// Zero means unset; ExpirationTimeSpan replaces it with two minutes on first read.
    /// </summary>
    private TimeSpan _expiration = TimeSpan.Zero;
    
    private ReaderWriterLock _rwLock;

    public abstract bool Maintain(CacheManager.CacheMaintenanceOptions options, System.DateTime maintenanceTime);

    /// <summary>
    /// Created on first use and shared by every member of the cache; every wait passes -1, which
    /// means no timeout.
    /// </summary>
    protected ReaderWriterLock RWLock {
      get {
        if (_rwLock == null) { _rwLock = new ReaderWriterLock(); }
        return _rwLock;
      }
    }

    public TimeSpan ExpirationTimeSpan {
      get {
        if(_expiration == TimeSpan.Zero){
          _expiration = new TimeSpan(0,2,0);
        }
        return _expiration;
      }
    }
  }

  /// <summary>
  /// T must derive from CacheItemBase so that Key, CreateTime and msTimeout are available for
  /// storage and expiry.
  /// </summary>
  public abstract class CacheBase<T>:CacheBase where T:CacheItemBase {
    
    public delegate void CacheItemRemovedCallback(string key, T value);
    public delegate void CacheItemExpiredCallback(string key, T value);

    private Dictionary<string, T > _cache;
    
    public CacheItemExpiredCallback OnExpiredCallback;
    public CacheItemRemovedCallback OnRemovedCallback;
    
    #region Constructors
    public CacheBase():this(new Dictionary<string, T >()){}

    public CacheBase(Dictionary<string, T > cache) {
      _cache = cache;
    }

    #endregion

    #region Properties by Index
    public int Count {
      get {
        RWLock.AcquireReaderLock(-1);
        try { return _cache.Count; }
        finally { RWLock.ReleaseReaderLock(); }
      }
    }
    /// <summary>
    /// The getter returns default(T) for a missing key. The setter stores the value without
    /// stamping CreateTime, unlike Add.
    /// </summary>
    public T this[string key] {
      get {
        T val; val = default(T);
        RWLock.AcquireReaderLock(-1);
        try { _cache.TryGetValue(key, out val); }
        catch(Exception){
          // ignored
        }
        finally { RWLock.ReleaseReaderLock(); }
        return val;
      }
      set {
        RWLock.AcquireWriterLock(-1);
        try { _cache[key] = value; }
        finally { RWLock.ReleaseWriterLock(); }
      }
    }
    #endregion

    public IEnumerable<T> Items {
      get { 
        RWLock.AcquireReaderLock(-1);
        // Hands out a copy of the values taken under the read lock, so iterating later does not
        // see concurrent changes.
        try { return new List<T>(_cache.Values); }
        finally { RWLock.ReleaseReaderLock(); }
      }
    }

    public IEnumerable<string> Keys {
      get { 
        RWLock.AcquireReaderLock(-1);
        try { return new List<string>(_cache.Keys); }
        finally { RWLock.ReleaseReaderLock(); }
      }
    }
    
    /// <summary>
    /// Stamps CreateTime with the time read before taking the lock, stores or replaces the entry,
    /// and returns the same object.
    /// </summary>
    public virtual T Add(string key, T value) {
      DateTime time = System.DateTime.Now;

      RWLock.AcquireWriterLock(-1);
      try { 
        value.CreateTime = time;
        if (_cache.ContainsKey(key)) {
          _cache[key] = value;
        }
        else {
          _cache.Add(key, value);
        }
      }
      finally { RWLock.ReleaseWriterLock(); }
      return value;
    }

    /// <summary>
    /// All items share one timestamp and are keyed by their own Key. Dictionary.Add throws on a key
    /// already present, and the items added before it stay.
    /// </summary>
    public void Add(IEnumerable<T> items) {
      DateTime time = System.DateTime.Now;

      RWLock.AcquireWriterLock(-1);
      try {
        foreach (T val in items) {
          val.CreateTime = time;
          _cache.Add(val.Key, val);
        }
      }
      finally { RWLock.ReleaseWriterLock(); }
    }

    public void AddOrUpdate(IEnumerable<T> items) {
      foreach (T item in items) {
        // Add stamps CreateTime and replaces an entry already present, so new and existing keys
        // are stored alike.
        Add(item.Key, item);
      }
    }

    public bool Contains(string key) {
      RWLock.AcquireReaderLock(-1);
      try { return _cache.ContainsKey(key); }
      finally { RWLock.ReleaseReaderLock(); }
    }

    /// <summary>
    /// Throws KeyNotFoundException for a missing key, unlike the indexer.
    /// </summary>
    public T Get(string key) {
      T val; val = default(T);
      RWLock.AcquireReaderLock(-1);
      try { val = _cache[key]; }      
      finally { RWLock.ReleaseReaderLock(); }
      return val;
    }

    public bool Exists(string key) {
      RWLock.AcquireReaderLock(-1);
      try { return _cache.ContainsKey(key); }
      finally { RWLock.ReleaseReaderLock(); }
    }

    public IDictionaryEnumerator GetEnumerator() {
      return (IDictionaryEnumerator)_cache.GetEnumerator();
    }

    public virtual bool Remove(string key) { return Remove(key, false); }
    /// <summary>
    /// Looks the key up under the read lock, then removes it under the write lock. A missing or
    /// null entry gives false and no callback. expired chooses OnExpiredCallback over
    /// OnRemovedCallback, and the callback runs after the lock is released.
    /// </summary>
    public virtual bool Remove(string key, bool expired) {
      bool success = false; T val; val = default(T);

      RWLock.AcquireReaderLock(-1);
      try { success = _cache.TryGetValue(key, out val); }
      finally { RWLock.ReleaseReaderLock(); }

      if (success && val != null) {
        RWLock.AcquireWriterLock(-1);
        try { success = _cache.Remove(key); }
        finally { RWLock.ReleaseWriterLock(); }

        if (!expired && OnRemovedCallback != null) {
          OnRemovedCallback(key, val);
        }

        else if(expired && OnExpiredCallback != null) {
          OnExpiredCallback(key, val);
        }        
      }
      return success;
    }

    /// <summary>
    /// The next run is due at LastMaintained plus MaintenanceFrequency. With a frequency of 5
    /// minutes, a call 4 minutes after the last run returns false, and one 6 minutes after sweeps
    /// and returns true.
    /// </summary>
    public override bool Maintain(CacheManager.CacheMaintenanceOptions options, System.DateTime maintenanceTime) {
      DateTime lastMaintenance = options.LastMaintained.Add(options.MaintenanceFrequency);
      if (lastMaintenance >= maintenanceTime) {return false;}
      this.RemoveItems();
      return true;
    }

    public virtual void RemoveItems() {
      this.RemoveExpiredItems();
    }

    /// <summary>
    /// Collects entries under the read lock, then removes them under the write lock. An item with
    /// msTimeout 30000 created at t goes on the first sweep at or after t+30 s. With msTimeout -1
    /// the two-minute span applies, so it goes at t+2 min. Removal here fires OnRemovedCallback,
    /// not OnExpiredCallback, while the write lock is held.
    /// </summary>
    public virtual void RemoveExpiredItems() {
      List<CacheItemBase> itemsToRemove = new List<CacheItemBase>();
      CacheItemBase itemBase; 
      DateTime wantedTime = DateTime.Now;
      wantedTime.Add(this.ExpirationTimeSpan);
      
      RWLock.AcquireReaderLock(-1);//lock the cache in read mode
      try {
        foreach (T item in Items) {
          itemBase = (CacheItemBase)item;
          if(itemBase.msTimeout != -1) {
            //there is an expiry time set here!
            DateTime expiryTime = itemBase.CreateTime;
            if (expiryTime.AddMilliseconds(itemBase.msTimeout) <= wantedTime) {
              itemsToRemove.Add(itemBase);
              continue;
            }
          }

          //check on a constant never expired items policy
          if(itemBase.msTimeout == -1) {
            if (itemBase.CreateTime.Add(this.ExpirationTimeSpan) <= wantedTime) {
              itemsToRemove.Add(itemBase);
            }
          }
        }
      }
      finally {
        RWLock.ReleaseReaderLock();
      }

      if (itemsToRemove.Count > 0) {
        RWLock.AcquireWriterLock(-1);
        try{
          foreach (CacheItemBase cacheItem in itemsToRemove) {
            _cache.Remove(cacheItem.Key);

            if(this.OnRemovedCallback != null){
              OnRemovedCallback(cacheItem.Key, cacheItem as T);
            }
          }
        }
        finally {
          RWLock.ReleaseWriterLock();
        }
      }
    }
  }
}
