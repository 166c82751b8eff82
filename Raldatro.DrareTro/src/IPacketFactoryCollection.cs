/*
 * Lets a type expose its packet factories through a read-only PacketFactoryCollection property.
 */
using System.Security.Authentication;
using Raldatro.Trace;
using Raldatro.Net;
using System.Security.Principal;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Base.BOSH;

namespace Raldatro.DrareTro
{
    /// <summary>
    /// Default interface for Packet factories
    /// </summary>
    public interface IPacketFactoryCollection
    {
        PacketFactoryCollection PacketFactories { get; }
    }
}
