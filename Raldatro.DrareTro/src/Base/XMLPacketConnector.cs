using System;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
  /// <summary>
  /// Base class for a XML packet based Connector architecture.  The constructor loads up all the
  /// summaries.  Typically development will be an override of one or more of the
  /// result of IsSubscribedToPacketType, XMLPacketReceived, StreamOpen, XMLSent, 
  /// XMLReceived. All of these calls are one directional (unless being sent from one client connector
  /// to another client connector.) And thus do not have a return value.
  /// 
  /// To determine PacketTypes to subscribe to, please see Packet's class members.
  ///
  /// To actually send a packet across (providing intense low level gnawrings) you can do:
  /// 
  /// foreach (xmlpacketdataconnector client in connectorcollection)
  ///		client.subscribetoallpackets;
  /// </summary>
  [Traceable(TraceLevel.Debug)]
  public abstract class XMLPacketConnector : IncomingDataConnector, IDisposable
  {
    /// <summary>
    /// The collection stays null when subscribing to all packets; IsSubscribedToPacketType
    /// short-circuits before using it.
    /// </summary>
    private bool _subcribedToAllPackets;
    private PacketTypeCollection _subscribedPacketList;

    /// <summary>
    /// Constructor will setup stubs for the following method overriding: 
    /// XmlPacketConnectorInit, IsSubscribedToPacketType, StreamOpen, XMLSent
    /// 
    /// Use this constructor if subscribing to a select number of the packet types
    /// in the system.
    ///  
    /// </summary>
    /// <param name="PacketTypesForNotification">Defined types to receive for notifications</param>
    public XMLPacketConnector(string[] PacketTypesForNotification)
    {
      if (WTrace.TraceEnabled)
      {
        // GetType() gives the derived type's name, while _myType is always the base type used as
        // the trace source.
        WTrace.TraceInfo(TraceCategory, _myType, "Creating XML Packet Connector of type {0}", GetType().Name);
      }
      _subscribedPacketList = new PacketTypeCollection(PacketTypesForNotification);
      _subcribedToAllPackets = false;
    }

    /// <summary>
    /// Constructor will setup stubs for the following method overriding: 
    /// XmlPacketConnectorInit, IsSubscribedToPacketType, StreamOpen, XMLSent
    /// 
    /// You can subscribe to all packets but you can't choose not to subscribe to 
    /// any packet types.
    /// </summary>
    public XMLPacketConnector(bool SubscribeToAllPackets)
    {
      if (WTrace.TraceEnabled)
      {
        WTrace.TraceInfo(TraceCategory, _myType, "Creating XML Packet Connector of type {0}", GetType().Name);
      }
      // Passing false is rejected, since that would mean subscribing to no packet types at all.
      if (!SubscribeToAllPackets)
      {
        throw new InvalidSubscriptionTypeException();
      }

      _subcribedToAllPackets = true;
    }

    #region IDisposable Members
    /// <summary>
    /// Called on destruction of the connector.
    /// </summary>
    public virtual void Dispose()
    {}

    #endregion

    /// <summary>
    /// Returns true if this client connector wants the incoming data packet.  Derived classes must override this
    /// method.
    /// </summary>
    /// <param name="packetType"></param>
    /// <returns>True if the connector would like this packet</returns>
    public override bool IsSubscribedToPacketType(string PacketType)
    {
      // Contains is only reached in the list-based mode, where the collection is not null.
      return (_subcribedToAllPackets || _subscribedPacketList.Contains(PacketType));
    }

    /// <summary>
    /// Obtained by the xmlpacketconnector who has the saved _processorCommand variable.  Intended to be a raw xml stream
    /// with all the things intact.
    ///
    /// This should also be overridden, to allow this to actually do useful things.
    /// </summary>
    /// <param name="packet"></param>
    /// <param name="socketID"></param>
    internal void OnProcessorCommand(string XMLStream, long socketID)
    {
      // All the On* forwarders below count and trace an error, then rethrow it to the processor,
      // unlike the asynchronous-exception path, which swallows it.
      try
      {
        PreProcessorCommandReceived(XMLStream, socketID);
      }
      catch (Exception ex)
      {
        DataConnectorExceptionCounter.Increment();
        if (WTrace.TraceEnabled)
        {
          WTrace.TraceError(TraceCategory, _myType, "Exception in OnProcessorCommand: {0}, on Socket {1}", ex, socketID);
        }
        throw;
      }
    }

    /// <summary>
    /// Internal method subscribed to the data connectors StreamOpen event.  This then calls 
    /// the API exposed StreamOpen Method on all subscribed data connectors
    /// </summary>
    /// <param name="packet"></param>
    /// <param name="socketID"></param>
    internal void OnStreamOpen(string XMLStream, long socketID)
    {
      try
      {
        StreamOpen(XMLStream, socketID);
      }
      catch (Exception ex)
      {
        DataConnectorExceptionCounter.Increment();
        if (WTrace.TraceEnabled)
        {
          WTrace.TraceError(TraceCategory, _myType, "Exception in OnStreamOpen: {0}, on Socket {1}", ex, socketID);
        }
        throw;
      }
    }

    /// <summary>
    /// Internal method subscribed to the data connectors XMLPacketReceived event.  This then calls 
    /// the API exposed XMLPacketReceived Method on all subscribed data connectors
    /// </summary>
    /// <param name="packet"></param>
    /// <param name="socketID"></param>
    internal void OnXMLPacket(string XML, long socketID)
    {
      try
      {
        XMLPacketReceived(XML, socketID);
      }
      catch (Exception ex)
      {
        DataConnectorExceptionCounter.Increment();
        if (WTrace.TraceEnabled)
        {
          // Unlike the other forwarders, this failure is traced at info level, not as an error.
          WTrace.TraceInfo(TraceCategory, _myType, "Exception in OnXMLPacket: {0}, on Socket {1}", ex, socketID);
        }
        throw;
      }
    }

    /// <summary>
    /// Internal method subscribed to the data connectors XMLReceived event.  This then calls 
    /// the API exposed XMLReceived Method on all subscribed data connectors
    /// </summary>
    /// <param name="xml">The raw xml data as received from the client</param>
    /// <param name="socketID">The socketID on which this data was received.  Useful for channelling pertinent information
    /// and providing some type of security</param>
    internal void OnXMLReceived(string XML, long socketID)
    {
      try
      {
        XMLReceived(XML, socketID);
      }
      catch (Exception ex)
      {
        DataConnectorExceptionCounter.Increment();
        if (WTrace.TraceEnabled)
        {
          WTrace.TraceError(TraceCategory,  _myType, "Exception in OnXMLReceived: {0}, on Socket {1}", ex, socketID);
        }
        throw;
      }
    }

    /// <summary>
    /// Internal method subscribed to the data connectors XMLSent event.  This then calls 
    /// the API exposed XMLSent Method on all subscribed data connectors
    /// </summary>
    /// <param name="packet"></param>
    /// <param name="socketID"></param>
    internal void OnXMLSent(string XML, long socketID)
    {
      try
      {
        XMLSent(XML, socketID);
      }
      catch (Exception ex)
      {
        DataConnectorExceptionCounter.Increment();
        if (WTrace.TraceEnabled)
        {
          WTrace.TraceError(TraceCategory,  _myType, "Exception in OnXMLSent: {0}, on Socket {1}", ex, socketID);
        }
        throw;
      }
    }

    /// <summary>
    /// Every XML line received will get sent to this function first.
    ///
    /// Currently this is used to invoke connectors for use in bind calls.
    /// </summary>
    /// <param name="packet"></param>
    /// <param name="socketID"></param>
    protected virtual void PreProcessorCommandReceived(string XMLCommand, long socketID) { }

    /// <summary>
    /// Called when the connection stream is opened. (the full open tag, not the first <)
    /// </summary>
    protected virtual void StreamOpen(string XMLStream, long socketID) { }

    /// <summary>
    /// We've received a new XmlPacket from the server.  Notably this packet is constructed
    /// in one of two ways.  The first is the smart buffer packetizing the data we are receiving
    /// over the socket in the transport, while the other is constructing the packet given raw XML.
    /// The fallout of the later is that a given XmlPacketReceived is not guaranteed to be one-two-one with
    /// XmlReceived.  
    /// </summary>
    /// <param name="packet"></param>
    protected virtual void XMLPacketReceived(string XML, long socketID) { }

    /// <summary>
    /// We've received raw data from the network.  This data is not guaranteed to translate to packets on one-one (that is
    /// taking in multiple calls to XMLReceived to make one XmlPacketReceived, but the idea is to get the most recent
    /// received information)
    /// </summary>
    /// <param name="data"></param>
    protected virtual void XMLReceived(string xml, long socketID) { }
    
    /// <summary>
    /// Called when an xmlPacket is sent
    /// </summary>
    /// <param name="packet"></param>
    protected virtual void XMLSent(string xml, long socketID) { }

    /// <summary>
    /// Static, so trace messages from every derived connector are reported under
    /// XMLPacketConnector.
    /// </summary>
    private static Type _myType = typeof(XMLPacketConnector);
    /// <summary>
    /// identifies whether the calling processor had a bytestream
    ///   oriented data connector (set by processor)
    /// </summary>
    internal override bool IsByteStreamBased
    {
      // These fixed flags let the processor choose the XML path without checking the type.
      get { return false; }
    }

    /// <summary>
    /// Identifies whether the calling processor had an xmpp oriented data connector (set by processor)
    /// </summary>
    internal override bool IsXMPPPacketBased
    {
      get { return true; }
    }
  }

}
