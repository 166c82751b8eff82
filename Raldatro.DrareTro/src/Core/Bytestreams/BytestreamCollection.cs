using System.Collections.Generic;

namespace Raldatro.DrareTro.Core.Bytestreams
{
	/// <summary>
	/// <para>Provides a collection of Bytestreams.</para>
	/// </summary>
	public class BytestreamCollection : List<Bytestream>
	{
            /// <summary>
            /// Starts empty.
            /// </summary>
            public BytestreamCollection()
            {
            }
		}
}
