using System;
using Raldatro.DrareTro.Base;

using System.Xml;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
	public class CompressionConfig
	{	
        #region Fields

        private CompressorConfigCollection _compressors = new CompressorConfigCollection();

        #endregion

        #region Public Readonly Properties

        public CompressorConfigCollection Compressors { get { return _compressors; } }

		#endregion

		#region Static Methods

		/// <summary>
		/// Get the default Configuration for comprssion
		/// </summary>
		/// <returns></returns>
		public static CompressionConfig GetDefaultConfig()
		{
			CompressionConfig comp = new CompressionConfig();

            CompressorConfig zlibConfig = new CompressorConfig();
			zlibConfig.Path = System.IO.Path.GetFileName(
                typeof(Raldatro.Compression.Zlib.ZlibBinaryCompressor).Assembly.Location);
			zlibConfig.Type = typeof(Raldatro.Compression.Zlib.ZlibBinaryCompressor).FullName;			

			comp.Compressors.Add(zlibConfig);

			return comp;
		}
		#endregion
		
		#region Public Methods

		/// <summary>
		/// The stored configuration is replaced by the compressor elements, and the global
		/// compression factory is cleared and filled again. A compressor that fails to load, or
		/// that is not a symmetric binary compressor, is skipped silently.
		/// </summary>
		public void SetPropertes(XmlElement parentEle)
		{
			_compressors.Clear();
			// Make sure there is a compressor element to read from
			XmlElement compElement = XMLNodeUtilities.GetCreateElement(parentEle, "compression", String.Empty, false);

			// Load everything into our 
			XmlNodeList compressorEles = compElement.GetElementsByTagName("compressor");
			foreach (XmlElement ele in compressorEles)
			{
				CompressorConfig compConfig = new CompressorConfig();
				compConfig.SetProperties(ele);

				_compressors.Add(compConfig);
			}

			// Clear the Compressors from the compression factory
			Raldatro.Compression.CompressionFactory.ClearCompressors();			
			
			// Go assemblies and load compressors
			foreach (CompressorConfig config in _compressors)
			{
				try
				{
                    System.Reflection.Assembly compressorAssembly = System.Reflection.Assembly.LoadFrom(config.Path);
					object compressor = compressorAssembly.CreateInstance(config.Type);

                    // Chcek teh object to see if it's a symmetric binary compressors
                    if (compressor is Raldatro.Compression.ISymmetricBinaryCompressor)
                        Raldatro.Compression.CompressionFactory.RegisterCompressor((Raldatro.Compression.ISymmetricBinaryCompressor)compressor);
				}
				catch(Exception)
				{
				}
			}
		}

		/// <summary>
		/// Appends one compressor element per entry under the compression element. The last
		/// argument is true here and false in SetPropertes.
		/// </summary>
		public void GetProperties(XmlElement parentEle)
		{
			// Get compression config
			XmlElement compElement = XMLNodeUtilities.GetCreateElement(parentEle, "compression", String.Empty, true);

			// Write all the child eles
			for (int i = 0, len = _compressors.Count; i < len; i++)
			{
				XmlElement compEle = compElement.OwnerDocument.CreateElement("compressor");
				compElement.AppendChild(compEle);

				_compressors[i].GetProperties(compEle);
			}
		}
		#endregion
	}
}
