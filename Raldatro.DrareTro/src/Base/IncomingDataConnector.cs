using System;
using System.Collections.Generic;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
  /// <summary>
  /// A descendant for this class must be used in order to interact with an instantiated packet processor.
  /// The associated handers of this class will go in and out of scope within the processor so these
  /// events must never be trusted to be valid except within the event handler code.
  /// </summary>
  [Traceable(TraceLevel.Debug)]
  public abstract class IncomingDataConnector
  {
    /// <summary>
    /// Gets or sets the packet processor this client connector is attached to.
    /// If the value is null, the client connector is already disconnected from the processor.
    /// </summary>
    public PacketProcessor PacketProcessor { get { return InternalPacketProcessor; } set { InternalPacketProcessor = value; } }
    /// <summary>
    /// The internal processor to use for interaction to this data connector.
    /// </summary>
    protected PacketProcessor InternalPacketProcessor;

    /// <summary>
    /// Returns true if this client connector wants the incoming data packet.
    /// </summary>
    /// <param name="packetType"></param>
    /// <returns>True if the connector would like this packet</returns>
    public abstract bool IsSubscribedToPacketType(string PacketType);

    /// <summary>
    /// Determines whether this connector is subscribed to packets from a given socketID.
    /// </summary>
    /// <param name="socketID"></param>
    /// <returns>True if subscribed to this socketID</returns>
    public virtual bool IsSubscribedToSocketID(long socketID)
    {
      // With subscribe-to-all on, the socket list is ignored.
      return _subscribeToAllSockets || _sockets.ContainsKey(socketID); 
    }


    /// <summary>
    /// Internal method used to forward asynchronous exception.  Used by the Processor object. (Usually due to threading issues) This
    ///   should be processed quickly.
    /// </summary>
    /// <param name="ex">The exception itself</param>
    /// <param name="socketID">The socket id associated with the exception</param>
    internal void OnAsynchronousException(Exception ex, long socketID)
    {
      try
      {
        // Errors thrown by the override are counted and traced, not passed on, so a faulty handler
        // cannot bring down the processor.
        AsynchronousException(ex, socketID);
      }
      catch (Exception)
      {
        DataConnectorExceptionCounter.Increment();
        if (WTrace.TraceEnabled)
        {
          // The trace records the exception being forwarded, not the exception the handler threw.
          WTrace.TraceError(TraceCategory, GetType(), "Exception in OnAsynchronousException: {0}", ex);
        }
      }
    }

    /// <summary>
    /// Internal method used to forward asynchronous exception.  Used by the Processor object.
    /// </summary>
    /// <param name="ex"></param>
    internal void OnAsynchronousException(Exception ex)
    {
      try
      {
        AsynchronousException(ex);
      }
      catch (Exception)
      {
        DataConnectorExceptionCounter.Increment();
        if (WTrace.TraceEnabled)
        {
          WTrace.TraceError(TraceCategory, GetType(), "Exception in OnAsynchronousException: {0}", ex);
        }
      }
    }

    /// <summary>
    /// Forwards the close of the stream on the given socket to StreamClose.
    /// </summary>
    internal void OnStreamClose(string XMLStream, long socketID)
    {
      try
      {
        // ObjectDisposedException is ignored because the sockets may already be closed; any other
        // error is counted, traced and rethrown.
        StreamClose(XMLStream, socketID);
      }
      /* Someone has told our sockets to close down and have pulled
       * the rug from us.
       */
      catch (ObjectDisposedException)
      {}
      catch (Exception ex)
      {
        DataConnectorExceptionCounter.Increment();
        if (WTrace.TraceEnabled)
        {
          WTrace.TraceError(TraceCategory, GetType(), "Exception in OnStreamClose: {0}, on Socket {1}", ex, socketID);
        }
        throw;

      }
    }

    /// <summary>
    /// identifies whether the calling processor had a bytestream
    ///   oriented data connector (set by processor)
    /// </summary>
    // Used by the PacketProcessor class to avoid multiple GetType() calls, just to determine 
    // if this is a byte stream based, or an XMPP packet based data processor.
    internal abstract bool IsByteStreamBased { get; }

    /// <summary>
    /// Identifies whether the calling processor had an xmpp oriented data connector (set by processor)
    /// </summary>
    // Used by the PacketProcessor class to avoid multiple GetType() calls, just to determine 
    // if this is a byte stream based, or an XMPP packet based data processor.
    internal abstract bool IsXMPPPacketBased { get; }

    /// <summary>
    /// When an aynchronous exception occurs, this method will receive the exception along with the id of the 
    /// socket which caused the exception.
    /// 
    /// Base method does nothing.
    /// </summary>
    /// <param name="ex"></param>
    /// <param name="socketID"></param>
    protected virtual void AsynchronousException(Exception ex, long socketID) { }

    /// <summary>
    /// When an aynchronous exception occurs, this method will receive the exception.
    /// 
    /// Base method does nothing.
    /// </summary>
    /// <param name="ex"></param>
    protected virtual void AsynchronousException(Exception ex) { }
    #region Constructors

    /// <summary>
    /// Standard constructor.  Will subscribe to all sockets.
    /// </summary>
    public IncomingDataConnector()
    {
      _sockets = new Dictionary<long, long>();
      _subscribeToAllSockets = true;
    }
    /// <summary>
    /// This connector can subscribe to a specific socket if it seems fit (when not using SubscribeToAllSockets )
    /// </summary>
    /// <param name="subscribeToAllSockets">True subscribes to all sockets which send information</param>
    public IncomingDataConnector(bool subscribeToAllSockets)
    {
      _sockets = new Dictionary<long, long>();
      // The line that follows overwrites this assignment; it only mirrors the other constructors.
      _subscribeToAllSockets = true;

      _subscribeToAllSockets = subscribeToAllSockets;
    }

    /// <summary>
    /// Subscribe to an array of socketIDs
    /// </summary>
    /// <param name="socketsToSubscribeTo">The socket IDs this connector should be subscribed to</param>
    public IncomingDataConnector(long[] socketsToSubscribeTo)
    {
      _sockets = new Dictionary<long, long>();
      _subscribeToAllSockets = true;

      _subscribeToAllSockets = false;

      // Duplicate IDs in the array make Dictionary.Add throw ArgumentException; a null array
      // throws NullReferenceException.
      foreach (long s in socketsToSubscribeTo)
      {
        _sockets.Add(s, 0);
      }
    }

    /// <summary>
    /// Subscribe to an individual socketID
    /// </summary>
    /// <param name="socketToSubscribeTo"></param>
    public IncomingDataConnector(long socketToSubscribeTo)
      : this(new long[] { socketToSubscribeTo })
    { }
    #endregion

    #region Sockets Methods To Subscribe
    /// <summary>
    /// Add a socket to the list of sockets we're subscribed to.
    /// </summary>
    /// <param name="socketID"></param>
    public void AddSocketSubscription(long socketID) { _sockets.Add(socketID, 0); }
    /// <summary>
    /// Stop receiving data from a specific socket
    /// </summary>
    /// <param name="socketID"></param>
    public void RemoveSocketSubscription(long socketID) { _sockets.Remove(socketID); }

    /// <summary>
    /// Subscribed to all sockets or no?
    /// </summary>
    public bool SubscribedToAllSockets { get { return _subscribeToAllSockets; } set { _subscribeToAllSockets = value; } }
    #endregion

    #region Fields

    /// <summary>
    /// Performance counter for data connector exceptions, either thrown or surpressed.
    /// </summary>
    protected static SafePerformanceCounter DataConnectorExceptionCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Exception Counter");

    /// <summary>
    /// List of sockets subscribed to, but only if not subscribed to all sockets.
    /// </summary>
    private Dictionary<long, long> _sockets;

    /// <summary>
    /// Subscribe to all sockets?  Default true.
    /// </summary>
    private bool _subscribeToAllSockets;
    #endregion

    /// <summary>
    /// Returns an empty category while the connector is not attached to a processor.
    /// </summary>
    public string TraceCategory
    {
      get
      {
        // Constructors call TraceCategory before a processor can be attached, so in that case it
        // gives string.Empty.
        return (InternalPacketProcessor == null) ? string.Empty : InternalPacketProcessor.TraceCategory;
      }
    }

    /// <summary>
    /// Called when the connection stream is closed.  Base method does nothing.
    /// </summary>
    /// <param name="XMLStream"></param>
    /// <param name="socketID"></param>
    protected virtual void StreamClose(string XMLStream, long socketID) { }
  }
}
