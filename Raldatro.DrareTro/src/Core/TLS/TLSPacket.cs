namespace Raldatro.DrareTro.Core.TLS
{
	using System;
	using Raldatro.DrareTro.Base;

	/// <summary>
	/// Defines a packet subclass that deels with TLS.
	/// </summary>
	public abstract class TLSPacket : Packet
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public TLSPacket()
		{
			// TLS negotiation elements are written without culture information.
			this.HideCultureInfo = true;
		}

        /// <summary>
        /// Applies to request packets to create error response packets in the response packet.
        /// Packet will asign id and to appropriately.
        /// </summary>
        public override Packet CreateErrorResponsePacket(XMPPException ex)
        {
            // TLS packets have no error response, so callers must be ready for null.
            return null;
        }

		/// <summary>
		/// Type of packet
		/// </summary>
		public override Packet.TypeOfPacketEnum TypeOfPacket
		{
			get{ return Packet.TypeOfPacketEnum.TLS; }
		} // TypeOfPacket
	} // TLSPacket
} // Raldatro.DrareTro.Core.TLS
