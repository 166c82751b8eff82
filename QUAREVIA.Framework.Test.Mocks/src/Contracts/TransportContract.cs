using System;
using QUAREVIA.Framework.Domain.DataContract.Communication;

namespace QUAREVIA.Framework.Domain.DataContract.Communication
{
	public enum PayloadDataType
	{
		Binary,
		Xml,
		ProtoBuf
	}
}

namespace QUAREVIA.Framework.Core.TransportContract
{
	public class MessageArrivedEventArgs : EventArgs
	{
		/// <summary>
		/// The array is stored by reference, so changes the caller makes to it afterwards show
		/// through Message.
		/// </summary>
		public MessageArrivedEventArgs(byte[] message, PayloadDataType payloadDataType, int sourceId)
		{
			Message = message;
			PayloadDataType = payloadDataType;
			SourceId = sourceId;
		}

		public byte[] Message { get; }
		public PayloadDataType PayloadDataType { get; }
		public int SourceId { get; }
	}

	public class ObjectArrivedEventArgs : EventArgs
	{
		public ObjectArrivedEventArgs(object message)
		{
			Message = message;
		}

		public object Message { get; }
	}

	/// <summary>
	/// Byte payloads arrive through OnMessageArrived together with their type and source id.
	/// Objects arrive through OnObjectArrived.
	/// </summary>
	public interface IMessageTransport
	{
		event EventHandler<MessageArrivedEventArgs> OnMessageArrived;
		event EventHandler<ObjectArrivedEventArgs> OnObjectArrived;
		void SendSerialized(byte[] message, PayloadDataType payloadDataType, int sourceId);
		void SendDeserialized(object message);
	}
}
