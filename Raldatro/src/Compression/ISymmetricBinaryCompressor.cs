namespace Raldatro.Compression
{
	/// <summary>
	/// A stream compression method (XEP-0138) that compresses and decompresses the successive chunks of one
	/// connection; each compressed chunk is complete, so the other side can decompress it on arrival.
	/// </summary>
	public interface ISymmetricBinaryCompressor
	{
		/// <summary>
		/// The method name, as sent in the compress element (e.g. "zlib").
		/// </summary>
		string Method { get; }

		/// <summary>
		/// Higher is preferred when both sides offer several methods.
		/// </summary>
		int Priority { get; }

		byte[] Compress(byte[] buffer, int offset, int count);

		byte[] Decompress(byte[] buffer, int offset, int count);
	}
}
