using System.Net.Sockets;

namespace Raldatro.Proxy.Server.Socks
{
    /// <summary>
    /// Represents the method that will handle the negotation complete event.
    /// </summary>
    internal delegate void NegotiationCompleteDelegate(bool Success, Socket Remote);
}
