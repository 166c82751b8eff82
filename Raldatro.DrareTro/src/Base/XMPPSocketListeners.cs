/*
 * A registry of XMPPSocketListener objects keyed by ListenerID in a Hashtable, guarded by a
 * ReaderWriterLock. Adding a listener subscribes this collection to its NewSocketAccepted and
 * AllowSocketToBeProcessed events and re-raises them through its own events, so callers can
 * subscribe once for all listeners; Clear and Remove(XMPPSocketListener) unsubscribe again. Start,
 * Stop, Pause and Resume pass the call on to every listener under a reader lock, and Start, Stop
 * and Resume record the collective ManageableState. NextListenerID hands out IDs from a static
 * counter shared by all instances.
 */
using System;
using System.Collections;
using System.Net;
using System.Threading;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Base
{
  public class XMPPSocketListeners : IManageable
  {
    #region Methods

    #region Public Methods

    /// <summary>
    /// The listener must already have an ID, and that ID must not be registered yet; both checks
    /// run before the writer lock is taken, and Hashtable.Add itself throws ArgumentException on an
    /// existing key.
    /// </summary>
    public void Add( XMPPSocketListener item ) {
      if( item.ListenerID == XMPPSocketListener.ListenerIDNotAssignedValue ) {
        throw new ListenerIDRequiredException( item.ListenerID );
      }

      if( _innerHashtable.Contains( item.ListenerID ) ) {
        throw new DuplicateListenerIDException( item.ListenerID );
      }

      // A timeout of -1 waits without limit for the lock.
      Lock.AcquireWriterLock(-1);
      try {
        _innerHashtable.Add( item.ListenerID, item );
        item.NewSocketAccepted += new XMPPSocketListener.NewSocketAcceptedEventHandler( this.OnNewSocketAccepted );
        item.AllowSocketToBeProcessed += new XMPPSocketListener.AllowSocketToBeProcessedEventHandler( this.OnAllowSocketToBeProcessed );
      }
      finally {
        Lock.ReleaseWriterLock();
      }
    }

    public void Clear() {
      Lock.AcquireWriterLock(-1);
      try {
        foreach( XMPPSocketListener item in _innerHashtable.Values ) {
          // Unsubscribing with a new delegate works because delegate equality compares target and
          // method, not the instance.
          item.NewSocketAccepted -= new XMPPSocketListener.NewSocketAcceptedEventHandler( this.OnNewSocketAccepted );
          item.AllowSocketToBeProcessed -= new XMPPSocketListener.AllowSocketToBeProcessedEventHandler( this.OnAllowSocketToBeProcessed );
        }
        _innerHashtable.Clear();
      }
      finally {
        Lock.ReleaseWriterLock();
      }
    }

    [System.Diagnostics.DebuggerStepThrough]
    public bool Contains( XMPPSocketListener item ) {
      return _innerHashtable.Contains( item.ListenerID );
    }

    [System.Diagnostics.DebuggerStepThrough]
    public bool Contains( IPEndPoint localEndPoint ) {
      // Goes through the endpoint indexer, so this is a linear scan over all listeners.
      return this[localEndPoint] != null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    public bool Contains( long listenerID ) {
      return _innerHashtable.Contains( listenerID );
    }

    public void Pause() {
      Lock.AcquireReaderLock(-1);
      try {
        foreach( XMPPSocketListener item in _innerHashtable.Values ) {
          item.Pause();
        }
      }
      finally {
        Lock.ReleaseReaderLock();
      }
    }

    public void Remove( XMPPSocketListener item ) {
      // Removes by ID first, then detaches the handlers; Remove(long) alone leaves the handlers
      // attached, so a listener removed that way still raises events through this collection.
      this.Remove( item.ListenerID );

      item.NewSocketAccepted -= new XMPPSocketListener.NewSocketAcceptedEventHandler( this.OnNewSocketAccepted );
      item.AllowSocketToBeProcessed -= new XMPPSocketListener.AllowSocketToBeProcessedEventHandler( this.OnAllowSocketToBeProcessed );
    }

    public void Remove( long listenerID ) {
      Lock.AcquireWriterLock(-1);
      try {
        // A missing ID is simply ignored.
        if( _innerHashtable.Contains( listenerID ) ) {
          _innerHashtable.Remove( listenerID );
        }
      }
      finally {
        Lock.ReleaseWriterLock();
      }
    }

    public void Resume() {
      Lock.AcquireReaderLock(-1);
      try {
        // State reads Stopped while listeners resume; if any Resume throws, it stays Stopped and
        // later listeners are not resumed.
        _state = ManageableState.Stopped;
        foreach( XMPPSocketListener item in _innerHashtable.Values ) {
          item.Resume();
        }
        _state = ManageableState.Started;
      }
      finally {
        Lock.ReleaseReaderLock();
      }
    }

    public void Start() {
      Lock.AcquireReaderLock(-1);
      try {
        // If one listener's Start throws, the remaining listeners are not started and the state is
        // left unchanged.
        foreach( XMPPSocketListener item in _innerHashtable.Values ) {
          item.Start();
        }
        _state = ManageableState.Started;
      }
      finally {
        Lock.ReleaseReaderLock();
      }
    }

    public void Stop() {
      Lock.AcquireReaderLock(-1);
      try {
        foreach( XMPPSocketListener item in _innerHashtable.Values ) {
          item.Stop();
        }
        _state = ManageableState.Stopped;
      }
      finally {
        Lock.ReleaseReaderLock();
      }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// AllowProcessing is passed by ref so any subscriber can change the decision; with no
    /// subscribers the listener's own value is left as it was.
    /// </summary>
    private void OnAllowSocketToBeProcessed( XMPPSocket sckt, XMPPSocketListener originatingListener, ref bool AllowProcessing ) {
      if( AllowSocketToBeProcessed != null ) {
        AllowSocketToBeProcessed( sckt, originatingListener, ref AllowProcessing );
      }
    }//OnAllowSocketToBeProcessed

    private void OnNewSocketAccepted( XMPPSocket sckt, XMPPSocketListener originatingListener ) {
      if( NewSocketAccepted != null ) {
        NewSocketAccepted( sckt, originatingListener );
      }
    }//OnNewSocketAccepted
    #endregion

    #endregion

    #region Events
    
    public event XMPPSocketListener.AllowSocketToBeProcessedEventHandler AllowSocketToBeProcessed;
    public event XMPPSocketListener.NewSocketAcceptedEventHandler NewSocketAccepted;

    #endregion

    #region Properties


    public int Count {
      get {
        Lock.AcquireReaderLock(-1);
        try {
          return _innerHashtable.Count;
        }
        finally {
          Lock.ReleaseReaderLock();
        }
      }
    }

    public XMPPSocketListener this[IPEndPoint localEndPoint] {
      [System.Diagnostics.DebuggerStepThrough]
      get {
        Lock.AcquireReaderLock(-1);
        try {
          foreach( XMPPSocketListener socketListener in _innerHashtable.Values ) {
            if( socketListener.LocalEndPoint.ToString().Equals( localEndPoint.ToString() ) ) {
              return socketListener;
            }
          }
          return null;
        }
        finally {
          Lock.ReleaseReaderLock();
        }
      }
      set {
        Lock.AcquireWriterLock(-1);
        try {
          // Ignores the endpoint argument and stores under the value's own ListenerID; unlike Add,
          // it attaches no event handlers.
          _innerHashtable[value.ListenerID] = value;
        }
        finally {
          Lock.ReleaseWriterLock();
        }
      }
    }

    public XMPPSocketListener this[long listenerID] {
      [System.Diagnostics.DebuggerStepThrough]
      get {
        Lock.AcquireReaderLock(-1);
        try {
          // A Hashtable returns null for a missing key, so an unknown ID yields null; the catch
          // turns any other failure into null too.
          return (XMPPSocketListener)_innerHashtable[listenerID];
        }
        catch {
          return null;
        }
        finally {
          Lock.ReleaseReaderLock();
        }
      }
      set {
        Lock.AcquireWriterLock(-1);
        try {
          // Replaces or adds without checks and without attaching event handlers.
          _innerHashtable[listenerID] = value;
        }
        finally {
          Lock.ReleaseWriterLock();
        }
      }
    }

    public ReaderWriterLock Lock {
      get {
        return _readerWriterLock;
      }
    }

    public ManageableState ManageableState {
      get {
        return _state;
      }
    }

    public long NextListenerID {
      get {
        // The counter starts at -1, so the first ID handed out is 0, then 1, and so on; the
        // increment is atomic and the counter is static, so IDs are unique across all instances.
        return Interlocked.Increment( ref _lastListenerID );
      }
    }

    public ICollection Values {
      get {
        Lock.AcquireReaderLock(-1);
        try {
          // Returns the live values collection; the lock is released on return, so callers that
          // enumerate it can hold Lock themselves while they do.
          return _innerHashtable.Values;
        }
        finally {
          Lock.ReleaseReaderLock();
        }
      }
    }
    #endregion
    #region Constructors

    public XMPPSocketListeners(){}

    #endregion

    #region Private Data Members

    Hashtable _innerHashtable = new Hashtable();//This is thread-safe!
    static long _lastListenerID = -1;
    private ReaderWriterLock _readerWriterLock = new ReaderWriterLock();
    ManageableState _state = ManageableState.Stopped;

    #endregion

  }
}
