/*
 * Base for stream-level packets: it reports the Stream type, builds no error response, and returns
 * the full XML as its fragment, which OpenStreamResponse trims.
 */
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Stream
{
	public abstract class StreamPacket : Packet
	{
		protected StreamPacket(){}

		#region Methods...
		public override Packet CreateErrorResponsePacket(XMPPException ex)
		{
			return null;
		}

		public virtual string GetXMLFragment()
		{
			return this.GetXML();
		}
		#endregion

		#region Properties...
		public override Packet.TypeOfPacketEnum TypeOfPacket
		{
			get
			{
				return Packet.TypeOfPacketEnum.Stream;
			}
		}
		#endregion
	}
}
