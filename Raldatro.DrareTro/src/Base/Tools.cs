using System.Net.Sockets;
using System.Reflection;
using System.IO;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// The Tools class provides some utility functions for use in DrareTro.
	/// For the most part, these functions help with xml document parsing, or network communication.
	/// </summary>
	public class Tools
	{
		/// <summary>
		/// 
		/// </summary>
		/// <param name="name"></param>
		/// <param name="Asm"></param>
		/// <returns></returns>
		public static string GetXMLSkeleton(string name, Assembly Asm)
		{
			// The name must match an embedded resource in the given assembly exactly.
			Stream s = Asm.GetManifestResourceStream(name);
			StreamReader sr = new StreamReader(s);
			string xml = sr.ReadToEnd();
			// The reader is closed before the stream it wraps.
			sr.Close();
			s.Close();

			return xml;
		}
	}
}
