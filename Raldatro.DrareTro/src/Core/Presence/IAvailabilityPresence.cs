/*
 * Availability view of a presence packet: the source packet, a show value, status text, and
 * statuses keyed by culture string.
 */
using System;
using System.Collections.Generic;
using Raldatro.DrareTro.Core.IQ;

namespace Raldatro.DrareTro.Core.Presence
{
    public interface IAvailabilityPresence
    {
        PresencePacket OriginalPacket { get;}
        AvailableRequest.ShowValuesEnum Show { get; set; }
        String Status { get; set; }
        Dictionary<string,string> StatusesByCulture { get;}
    }
}
