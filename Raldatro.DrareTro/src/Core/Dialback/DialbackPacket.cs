using Raldatro.DrareTro.Base;
using System;


namespace Raldatro.DrareTro.Core.Dialback
{
    /// <summary>
    /// Base class for dialback packets.
    /// </summary>
    public abstract class DialbackPacket : Packet
    {
        public DialbackPacket()
        {
            // Set for every dialback packet before any subclass constructor body runs.
            HideCultureInfo = true;
        }

        #region Packet Overrides

        /// <summary>
        /// Dialback packets get no error response.
        /// </summary>
        /// <param name="ex">Exception that caused the error</param>
        /// <returns></returns>
        public override Packet CreateErrorResponsePacket(XMPPException ex)
        {
            // No response to a dialback packet, just return null.
            return null;
        }

        #endregion

        /// <summary>
        /// All subclasses report DialBack unless they override this.
        /// </summary>
        public override TypeOfPacketEnum TypeOfPacket
        {
            get { return TypeOfPacketEnum.DialBack; }
        }
    }
}
