using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace Raldatro.Compression.Zlib
{
	/// <summary>
	/// The "zlib" method of XEP-0138: one zlib stream each way, every chunk ended by a sync flush.
	/// </summary>
	public class ZlibBinaryCompressor : ISymmetricBinaryCompressor
	{
		private readonly Deflater _deflater = new Deflater(Deflater.DEFAULT_COMPRESSION, false);
		private readonly Inflater _inflater = new Inflater(false);
		private readonly byte[] _buffer = new byte[8192];

		public string Method { get { return "zlib"; } }

		public int Priority { get { return 0; } }

		public byte[] Compress(byte[] buffer, int offset, int count)
		{
			// One deflater carries state across every chunk of the stream, so calls must not
			// interleave their input or share _buffer at the same time.
			lock (_deflater)
			{
				MemoryStream output = new MemoryStream();
				_deflater.SetInput(buffer, offset, count);
				// The flush makes Deflate emit everything given so far, so the peer can decode
				// this chunk without waiting for the next one.
				_deflater.Flush();
				int n;
				while ((n = _deflater.Deflate(_buffer)) > 0)
					output.Write(_buffer, 0, n);
				return output.ToArray();
			}
		}

		public byte[] Decompress(byte[] buffer, int offset, int count)
		{
			lock (_inflater)
			{
				MemoryStream output = new MemoryStream();
				_inflater.SetInput(buffer, offset, count);
				int n;
				// The loop ends once Inflate returns 0. Input that does not yet complete any
				// output stays in the inflater for the next call.
				while ((n = _inflater.Inflate(_buffer)) > 0)
					output.Write(_buffer, 0, n);
				return output.ToArray();
			}
		}
	}
}
