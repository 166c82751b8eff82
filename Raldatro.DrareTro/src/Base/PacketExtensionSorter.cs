/*
 * Orders packet extensions by Priority, highest first: the arguments are compared in reverse, y
 * before x, with a case-insensitive comparer.
 */
using System.Collections;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Summary description for PacketExtensionSorter.
	/// </summary>
	public class PacketExtensionSorter : IComparer
	{	
		public int Compare(object x, object y)
		{
			CaseInsensitiveComparer c = new CaseInsensitiveComparer();
			return c.Compare(((PacketExtension)y).Priority, ((PacketExtension)x).Priority);
		}
	}
}
