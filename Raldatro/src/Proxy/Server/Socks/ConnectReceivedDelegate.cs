using System.Net.Sockets;

namespace Raldatro.Proxy.Server.Socks
{
    /// <summary>
    /// Represents the method that will handle the Connect method filter.
    /// </summary>
    public delegate bool ConnectReceivedDelegate(object sender, string destHost, int destPort);
}
