/*
 * A loopback transport for tests: each send passes straight to the matching arrival event on the
 * same instance. SendSerialized hands the bytes, payload type and source id to OnMessageArrived.
 * SendDeserialized hands the object to OnObjectArrived. Nothing is serialized or transmitted in
 * between.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using QUAREVIA.Framework.Core.TransportContract;
using QUAREVIA.Framework.Core.Utility;
using DataContract_Communication = QUAREVIA.Framework.Domain.DataContract.Communication;

namespace QUAREVIA.Framework.Test.Mocks.Unicaster
{
  [ExcludeFromCodeCoverage]
  public class MessageTransportMockImpl : IMessageTransport
  {
    #region IMessageTransport Members

    public event EventHandler<MessageArrivedEventArgs> OnMessageArrived;
    public event EventHandler<ObjectArrivedEventArgs> OnObjectArrived;

    public void SendSerialized(byte[] message, DataContract_Communication.PayloadDataType payloadDataType, int sourceId)
    {
      OnMessageArrived.InvokeEventHandler(this, new MessageArrivedEventArgs(message, payloadDataType, sourceId));
    }

    public void SendDeserialized(object message)
    {
      OnObjectArrived.InvokeEventHandler(this, new ObjectArrivedEventArgs(message));
    }

    #endregion
  }
}
