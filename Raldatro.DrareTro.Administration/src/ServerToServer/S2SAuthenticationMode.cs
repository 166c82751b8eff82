namespace Raldatro.DrareTro.Administration.ServerToServer
{
    /// <summary>
    /// Defines the authentication mode used in a connection between two domains
    /// </summary>
    public enum S2SAuthenticationMode
    {
        /// <summary>
        /// Server Dialback
        /// </summary>
        Dialback,
        /// <summary>
        /// SASL Authentication
        /// </summary>
        SASL,
        /// <summary>
        /// Unknown mechanism
        /// </summary>
        Unknown,
        /// <summary>
        /// Default. Outgoing Dialback, but SASL
        /// </summary>
        Mixed,
        SecureSocketLayer = SASL,
        TLS = SASL,
        Both = Mixed,
        None = Unknown,
        Plain = 4,
        DigestMD5 = 5
    };
}
