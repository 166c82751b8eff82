using System;
using System.IO;
using System.Text;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Holds the data received on a socket until a parser consumes it, as UTF-8 text or as raw bytes.
	/// </summary>
	public class XMPPBuffer
	{
		private readonly XMPPBufferType _bufferType;
		private readonly int _maxSize;
		private readonly StringBuilder _text;
		private readonly Decoder _decoder;
		private MemoryStream _bytes;

		/// <summary>
		/// The initial capacity is 16 * 1024 = 16384, and the limit is int.MaxValue.
		/// </summary>
		public XMPPBuffer() : this(16 * 1024, int.MaxValue, XMPPBufferType.UTF8String)
		{
		}

		public XMPPBuffer(XMPPBufferType bufferType) : this(16 * 1024, int.MaxValue, bufferType)
		{
		}

		public XMPPBuffer(int minBufferSize, int maxBufferSize, XMPPBufferType bufferType)
		{
			_bufferType = bufferType;
			_maxSize = maxBufferSize;
			if (bufferType == XMPPBufferType.RawBytes)
				_bytes = new MemoryStream(minBufferSize);
			else
			{
				_text = new StringBuilder(minBufferSize);
				// One stateful decoder holds a UTF-8 sequence split across two reads and emits it
				// once the rest arrives.
				_decoder = Encoding.UTF8.GetDecoder();
			}
		}

		public void Append(byte[] data, int offset, int count)
		{
			// Checked in long arithmetic so Length + count cannot overflow. The limit counts chars
			// in text mode and bytes in raw mode. Nothing is appended when this throws.
			if (Length + (long)count > _maxSize)
				throw new XMPPBufferTooMuchDataException(_maxSize, Length + (long)count);
			try
			{
				if (_bufferType == XMPPBufferType.RawBytes)
				{
					_bytes.Write(data, offset, count);
					return;
				}
				char[] chars = new char[_decoder.GetCharCount(data, offset, count)];
				int charCount = _decoder.GetChars(data, offset, count, chars, 0);
				_text.Append(chars, 0, charCount);
			}
			catch (Exception ex)
			{
				// Any failure while appending is wrapped, so callers catch a single type.
				throw new XMPPBufferAppendException(ex);
			}
		}

		/// <summary>
		/// Text mode keeps the decoder, so bytes of an unfinished UTF-8 sequence survive a Clear.
		/// </summary>
		public void Clear()
		{
			if (_bufferType == XMPPBufferType.RawBytes)
				_bytes = new MemoryStream();
			else
				_text.Length = 0;
		}

		/// <summary>
		/// Text mode only. In raw mode the StringBuilder property throws
		/// InvalidBufferTypeException.
		/// </summary>
		public void Remove(int startIndex, int length)
		{
			StringBuilder.Remove(startIndex, length);
		}

		/// <summary>
		/// Takes every byte held out of a raw byte buffer.
		/// </summary>
		public byte[] ToArray()
		{
			if (_bufferType != XMPPBufferType.RawBytes)
				throw new InvalidBufferTypeException();
			byte[] result = _bytes.ToArray();
			// Unlike ToString, this consumes the data.
			Clear();
			return result;
		}

		public override string ToString()
		{
			if (_bufferType == XMPPBufferType.RawBytes)
				return Encoding.UTF8.GetString(_bytes.GetBuffer(), 0, (int)_bytes.Length);
			return _text.ToString();
		}

		public XMPPBufferType BufferType
		{
			get { return _bufferType; }
		}

		public int Length
		{
			get { return _bufferType == XMPPBufferType.RawBytes ? (int)_bytes.Length : _text.Length; }
		}

		public StringBuilder StringBuilder
		{
			get
			{
				if (_bufferType != XMPPBufferType.UTF8String)
					throw new InvalidBufferTypeException();
				return _text;
			}
		}
	}
}
