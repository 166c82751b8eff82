/*
 * Orders packets for sending so that in-band bytestream messages compare lower than all others,
 * and two packets of the same kind compare as 0.
 */
using System.Collections.Generic;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Base
{
    public sealed class DefaultPacketSendPriorityComparer : IComparer<Packet>
    {
        #region IComparer<Packet> Members

        public int Compare(Packet x, Packet y)
        {
            // A null packet is not an in-band message, so it counts as any other packet.
            bool xIsInband = x is InbandBytestreamMessage;
            bool yIsInband = y is InbandBytestreamMessage;

            if ( (xIsInband && yIsInband)||
                (!xIsInband && !yIsInband)) return 0;
            else if (xIsInband) return -1;
            else return 1;
        }

        #endregion
    }
}
