namespace Raldatro.Proxy.Server.Socks.Authentication
{
    /// <summary>
    /// Represents the method that will handle the authentication complete event.
    /// </summary>
    internal delegate void AuthenticationCompleteDelegate(bool Success);
}
