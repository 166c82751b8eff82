namespace Raldatro.DrareTro.Base.HTTP
{
    /// <summary>
    /// Defines the kinds of HTTP headers that can be created.
    /// </summary>
    public enum HTTPHeaderType
    {
        /// <summary>
        /// Used to create HTTP posting headers (usually for XMPP-over-HTTP binding)
        /// </summary>
        Post,
        /// <summary>
        /// Used to create HTTP get headers.
        /// </summary>
        Get,
        /// <summary>
        /// Used to create http response headers
        /// </summary>
        Response
    }
}
