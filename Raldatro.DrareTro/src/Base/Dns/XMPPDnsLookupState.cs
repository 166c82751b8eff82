using System.Net;

namespace Raldatro.DrareTro.Base.Dns {
    /// <summary>This class represents the state of an active XMPPDNS lookup </summary>
    internal sealed class XMPPDnsLookupState
    {

        #region Member fields

        // the domain to lookup SRV records for
        public string Domain = null;

        // lookup type being performed: Forward, Reverse, SRV, Combined
        public XMPPDnsLookupTypeEnum LookupType;

        //the overall timeout for the lookup to complete
        public int OverallTimeout = 20000;

        //the SRV timeout for the lookup to complete
        public int SRVTimeout = 5000;

        // the nameserver the lookup should be performed at
        public IPAddress NameServer = null;

        // the current status of the lookup
        public XMPPDnsLookupStatusEnum Status;

        // number of A record lookups received so far (could be equal to the
        // number of A records received at any time, but will always be at
        // least equal to this number)
        public int ReceivedARecordResultsCount = 0;

        //retries performed of SRV resolve
        public int SRVRetriesPerformed = 0;

        // the DNS results of the lookup list
        public CombinedDnsResult[] DnsResults;

        #endregion //Member fields

        /// <summary>
        /// Both timeouts are in milliseconds. The constructor overrides the field defaults of 20000
        /// and 5000.
        /// </summary>
        internal XMPPDnsLookupState(string domain, XMPPDnsLookupTypeEnum lType,int srvMsTimeout, int overallMsTimeout, IPAddress ns)
        {
            Domain = domain;
            LookupType = lType;
            OverallTimeout = overallMsTimeout;
            SRVTimeout = srvMsTimeout;
            NameServer = ns;
        }
    }
}
