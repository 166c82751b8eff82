namespace Raldatro.DrareTro.Administration.ServerToServer
{
    /// <summary>
    /// Define the category of a server-to-server connection.
    /// </summary>
    public enum S2SConnectionCategory
    {
        /// <summary>
        /// Inter-domain connection
        /// </summary>
        InterDomain,
        /// <summary>
        /// Intra-domain connection
        /// </summary>
        IntraDomain,
        /// <summary>
        /// Unknown connection category
        /// </summary>
        Unknown,
        S2SRegularServer = InterDomain,
        Standard = InterDomain,
        Router = IntraDomain,
        ManagedRoster = 3
    }
}
