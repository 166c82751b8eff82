using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Base.Dns
{
    #region XMPPDnsLookupStatusEnum
    /// <summary>
    /// These are the steps of an SRV-first lookup: it tries the xmpp SRV record, then the legacy
    /// jabber record, then falls back to A records. ErrorOccurred and Complete end the lookup.
    /// </summary>
    internal enum XMPPDnsLookupStatusEnum
    {
        LookingUpXMPPSRV,
        LookingUpLegacySRV,
        ParsingSRVResults,
        LookingUpARecord,
        LookingUpARecordsForSRVResult,
        ErrorOccurred,
        Complete
    }
    #endregion

    #region XMPPDnsLookupTypeEnum
    /// <summary>
    /// Determines the type of DNS lookup required.
    /// </summary>
    public enum XMPPDnsLookupTypeEnum
    {
        /// <summary>
        /// Perform DNS SRV lookups of '_xmpp-client._tcp.&lt;HOSTNAME&gt;'
        /// if no results are found, attempts to use '_jabber-client._tcp'
        /// </summary>
        ClientToServer = 0,
        /// <summary>
        /// Perform DNS SRV lookups of '_xmpp-server._tcp.&lt;HOSTNAME&gt;'
        /// if no results are found, attempts to use '_jabber-server._tcp'
        /// </summary>
        ServerToServer
    }

    #endregion
}
