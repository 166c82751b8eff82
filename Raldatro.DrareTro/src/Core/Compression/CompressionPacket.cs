/*
 * Base for compression-protocol packets. It tags each one with the Compression packet type and
 * turns exceptions into stream error responses.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.Compression
{
	/// <summary>
	/// Summary description for CompressionPacket.
	/// </summary>
	public abstract class CompressionPacket : Base.Packet
	{
		protected CompressionPacket()
		{
		}

		/// <summary>
		/// A StreamException is passed into the error response. A PacketException gets a bare
		/// stream error. Any other exception yields null, so callers must handle getting no
		/// response.
		/// </summary>
		public override Base.Packet CreateErrorResponsePacket(Base.XMPPException ex)
		{
			if (ex is Base.StreamException)
			{
				return new Core.Stream.StreamErrorResponse((Base.StreamException)ex);
			}
			else if (ex is Base.PacketException)
			{
				return new Core.Stream.StreamErrorResponse();
			}

			// Unknown type, so we cannot really return something
			return null;
		}

		public override Packet.TypeOfPacketEnum TypeOfPacket
		{
			get { return Packet.TypeOfPacketEnum.Compression; }
		}
	}
}
