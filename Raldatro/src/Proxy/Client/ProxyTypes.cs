namespace Raldatro.Proxy.Client
{
    /// <summary>
    /// Determines which type of proxy is used.
    /// </summary>
    public enum ProxyTypes
    {
        /// <summary>
        /// Zero, so an unset ProxyTypes value is None; Socks5 follows as 2.
        /// </summary>
        None = 0,
        /// <summary>
        /// Use SOCKS4 or SOCKS4a.
        /// </summary>
        Socks4 = 1,
        /// <summary>
        /// Use SOCKS5.
        /// </summary>
        Socks5
    }
}
