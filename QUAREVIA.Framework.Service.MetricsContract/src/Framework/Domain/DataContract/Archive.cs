using System;
using System.IO;
using System.Text;

namespace QUAREVIA.Framework.Domain.DataContract
{
	public interface IBitWriter
	{
		void WriteByte(byte value);
		void WriteString(string value);
		void WriteCountedByteArray(byte[] value);
	}

	public interface IBitReader
	{
		byte ReadByte();
		string ReadString();
		byte[] ReadCountedByteArray();
	}

	public interface IArchiveSerializable
	{
		void Serialize(IBitWriter archive);
		void Deserialize(IBitReader archive);
	}

	public sealed class BitWriter : IBitWriter
	{
		private readonly MemoryStream _stream = new MemoryStream();
		private readonly BinaryWriter _writer;

		public BitWriter()
		{
			_writer = new BinaryWriter(_stream, Encoding.UTF8);
		}

		public void WriteByte(byte value) => _writer.Write(value);
		/// <summary>
		/// A null string is written as an empty one, so it reads back as "" and never as null.
		/// </summary>
		public void WriteString(string value) => _writer.Write(value ?? string.Empty);

		public void WriteCountedByteArray(byte[] value)
		{
			// The layout is a 4-byte length followed by the raw bytes.
			// BitReader.ReadCountedByteArray expects exactly this order.
			_writer.Write(value.Length);
			_writer.Write(value);
		}

		public byte[] ToArray()
		{
			// Flush first so that any bytes still buffered in the writer are included in the
			// returned array.
			_writer.Flush();
			return _stream.ToArray();
		}
	}

	public sealed class BitReader : IBitReader
	{
		private readonly BinaryReader _reader;

		public BitReader(byte[] data)
		{
			// The UTF8 encoding matches BitWriter. Strings are length-prefixed by BinaryWriter, so
			// reading them needs no delimiter.
			_reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
		}

		public byte ReadByte() => _reader.ReadByte();
		public string ReadString() => _reader.ReadString();
		public byte[] ReadCountedByteArray() => _reader.ReadBytes(_reader.ReadInt32());
	}

	public static class ArchiveUtils
	{
		/// <summary>
		/// An Int32 is stored as a counted array: a 4-byte count of 4, then the 4 value bytes in
		/// BitConverter's machine byte order, 8 bytes in all.
		/// </summary>
		public static void WriteInt32(IBitWriter archive, int value) => archive.WriteCountedByteArray(BitConverter.GetBytes(value));
		public static int ReadInt32(IBitReader archive) => BitConverter.ToInt32(archive.ReadCountedByteArray(), 0);

		public static void WriteNullableInt32(IBitWriter archive, int? value)
		{
			// A presence byte of 1 or 0 comes first, and the value follows only when it is 1. On
			// reading, any nonzero byte counts as present.
			archive.WriteByte(value.HasValue ? (byte)1 : (byte)0);
			if (value.HasValue)
				WriteInt32(archive, value.Value);
		}

		public static int? ReadNullableInt32(IBitReader archive)
		{
			return archive.ReadByte() == 0 ? (int?)null : ReadInt32(archive);
		}
	}

	public static class SerializationUtils
	{
		public static void Serialize(IBitWriter archive, IArchiveSerializable value)
		{
			// The value is serialized into its own buffer so it lands in the archive as one
			// length-prefixed block. The reader then hands exactly that block to Deserialize, and
			// the outer stream stays aligned even if the value reads fewer bytes than it wrote.
			var nested = new BitWriter();
			value.Serialize(nested);
			archive.WriteCountedByteArray(nested.ToArray());
		}

		public static void Deserialize(IBitReader archive, IArchiveSerializable value)
		{
			value.Deserialize(new BitReader(archive.ReadCountedByteArray()));
		}
	}
}

namespace QUAREVIA.Framework.Domain.DataContract.Observers
{
	public class DataEventArgs<T> : EventArgs
	{
		public DataEventArgs(T data)
		{
			Data = data;
		}

		public T Data { get; private set; }
	}

	public interface IReleasable
	{
		void Release();
	}

	public enum ObserverStatus
	{
		NotSubscribed,
		/// <summary>
		/// These are aliases that share values: Pending is NotSubscribed (0), Completed is
		/// Subscribed (1) and Unsupported is Error (2). Comparisons cannot tell aliases apart, and
		/// a switch cannot list both names of a pair.
		/// </summary>
		Pending = NotSubscribed,
		Subscribed,
		Completed = Subscribed,
		Error,
		Unsupported = Error
	}

	public sealed class ObserverState
	{
		public ObserverState(ObserverStatus status)
		{
			Status = status;
		}

		public ObserverStatus Status { get; private set; }
	}

	public interface IObserver<T> : IReleasable
	{
		event EventHandler<DataEventArgs<ObserverState>> StateChanged;
		event EventHandler<DataEventArgs<T>> LastChanged;
		ObserverState GetState();
		T GetLast();
	}
}

namespace QUAREVIA.Framework.Core.Utility
{
	public static class EventsHelper
	{
		public static void InvokeEventHandler<T>(EventHandler<T> handler, object sender, T e) where T : EventArgs
		{
			// With no subscribers the handler is null and this call does nothing.
			handler?.Invoke(sender, e);
		}

		public static void InvokeEventHandler(EventHandler handler, object sender, EventArgs e)
		{
			handler?.Invoke(sender, e);
		}
	}
}

namespace QUAREVIA.Framework.Domain.Data.TitleManager
{
	public sealed class TitleData
	{
		public static readonly TitleData Empty = new TitleData(string.Empty, string.Empty, string.Empty, string.Empty);

		public TitleData(string title, string tabCaption, string workspaceCaption, string instanceName)
		{
			Title = title;
			TabCaption = tabCaption;
			WorkspaceCaption = workspaceCaption;
			InstanceName = instanceName;
		}

		public string Title { get; private set; }
		public string TabCaption { get; private set; }
		public string WorkspaceCaption { get; private set; }
		public string InstanceName { get; private set; }
	}
}

namespace QUAREVIA.Market.Domain.Data
{
	public enum ValueRequestState
	{
		/// <summary>
		/// There are only four distinct values: 0 has five names, 1 has two, 2 has four, and Failed
		/// is 3.
		/// </summary>
		NotAvailable,
		NotAttempted = NotAvailable,
		Unrequested = NotAvailable,
		NotSubscribed = NotAvailable,
		Initial = NotAvailable,
		Requested,
		InProcess = Requested,
		Available,
		Received = Available,
		Ready = Available,
		Completed = Available,
		Failed
	}
}
