using System;
using System.IO;

namespace Raldatro.Compression
{
	/// <summary>
	/// Compresses what is written and decompresses what is read through a symmetric compressor, and keeps the
	/// sizes and ratios (times 10) of the last read and write.
	/// </summary>
	public class CompressedStream : Stream
	{
		private readonly Stream _inner;
		private readonly ISymmetricBinaryCompressor _compressor;
		private readonly byte[] _readBuffer = new byte[8192];
		private readonly object _writeLock = new object();
		private byte[] _pending = new byte[0];
		private int _pendingOffset;

		public CompressedStream(Stream inner, ISymmetricBinaryCompressor compressor)
		{
			_inner = inner;
			_compressor = compressor;
		}

		public int LastCompressedReadCount { get; private set; }

		public int LastCompressedWriteCount { get; private set; }

		public double LastCompressionRatio { get; private set; }

		public double LastDecompressionRatio { get; private set; }

		/// <summary>
		/// Reads until the compressed data gives at least one byte; 0 only at the end of the inner stream.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			while (_pendingOffset == _pending.Length)
			{
				int read = _inner.Read(_readBuffer, 0, _readBuffer.Length);
				if (read <= 0)
					return 0;
				_pending = _compressor.Decompress(_readBuffer, 0, read);
				_pendingOffset = 0;
				LastCompressedReadCount = read;
				LastDecompressionRatio = 10.0 * _pending.Length / read;
			}
			int n = Math.Min(count, _pending.Length - _pendingOffset);
			Buffer.BlockCopy(_pending, _pendingOffset, buffer, offset, n);
			_pendingOffset += n;
			return n;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			lock (_writeLock)
			{
				byte[] compressed = _compressor.Compress(buffer, offset, count);
				LastCompressedWriteCount = compressed.Length;
				LastCompressionRatio = compressed.Length == 0 ? 0 : 10.0 * count / compressed.Length;
				_inner.Write(compressed, 0, compressed.Length);
			}
		}

		public override void Flush() { _inner.Flush(); }

		public override void Close()
		{
			_inner.Close();
			base.Close();
		}

		public override bool CanRead { get { return true; } }
		public override bool CanWrite { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
	}
}
