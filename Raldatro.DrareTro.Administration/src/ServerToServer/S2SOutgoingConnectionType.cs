namespace Raldatro.DrareTro.Administration.ServerToServer
{
    /// <summary>
    /// Enumerates the types of outgoing server to server connections
    /// </summary>
    public enum S2SOutgoingConnectionType
    {
        /// <summary>
        /// A standard outgoing connection
        /// </summary>
        Outgoing,
        /// <summary>
        /// Connection to the authoritative server for the domain
        /// </summary>
        OutgoingAuthority,
        Direct = Outgoing,
        XMPPDNS = OutgoingAuthority,
        DNS = 2
    }
}
