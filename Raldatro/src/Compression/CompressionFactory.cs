using System;
using System.Collections.Generic;

namespace Raldatro.Compression
{
	/// <summary>
	/// The registered compression methods. Each Get returns a new compressor, since a compressor holds the state of one stream.
	/// </summary>
	public static class CompressionFactory
	{
		private static readonly List<ISymmetricBinaryCompressor> _compressors = new List<ISymmetricBinaryCompressor>();

		static CompressionFactory()
		{
			RegisterCompressor(new Zlib.ZlibBinaryCompressor());
		}

		public static void RegisterCompressor(ISymmetricBinaryCompressor compressor)
		{
			lock (_compressors)
			{
				_compressors.RemoveAll(c => c.Method == compressor.Method);
				_compressors.Add(compressor);
				_compressors.Sort((a, b) => b.Priority.CompareTo(a.Priority));
			}
		}

		public static void ClearCompressors()
		{
			lock (_compressors)
				_compressors.Clear();
		}

		/// <summary>
		/// The method names, highest priority first.
		/// </summary>
		public static string[] GetAvailableCompressors()
		{
			lock (_compressors)
				return _compressors.ConvertAll(c => c.Method).ToArray();
		}

		/// <exception cref="ArgumentException">No compressor of that method is registered.</exception>
		public static ISymmetricBinaryCompressor GetCompressor(string method)
		{
			return GetHighestPriorityCompressor(new string[] { method });
		}

		/// <exception cref="ArgumentException">None of the methods is registered.</exception>
		public static ISymmetricBinaryCompressor GetHighestPriorityCompressor(IEnumerable<string> methods)
		{
			List<string> wanted = new List<string>(methods);
			lock (_compressors)
				foreach (ISymmetricBinaryCompressor compressor in _compressors)
					if (wanted.Contains(compressor.Method))
						return (ISymmetricBinaryCompressor)Activator.CreateInstance(compressor.GetType());
			throw new ArgumentException("No compressor is registered for the methods " + string.Join(", ", wanted.ToArray()) + ".");
		}
	}
}
