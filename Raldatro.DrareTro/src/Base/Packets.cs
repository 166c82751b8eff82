/*
 * A list of packets that can find which one of them a received XML document answers.
 */
using System.Collections.ObjectModel;
using System.Xml;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Summary description for Packets.
	/// </summary>
	public class Packets : Collection<Packet>
	{
		public bool FindMatchingResponsePacket(XmlDocument xml, ref Packet matchingPacket)
		{
			// Returns the first match in list order; when nothing matches, the ref argument is
			// left unchanged.
			foreach(Packet packet in Items)
			{
				if(packet.ResponseMatchesXML(xml))
				{
					matchingPacket = packet;
					return true;
				}
			}
			return false;
		}
	}
}
