using System;

namespace Raldatro.Proxy.Client
{
    /// <summary>
    /// Represents the method that will handle the handshake complete event.
    /// </summary>
    internal delegate void HandShakeComplete(Exception error);
}
