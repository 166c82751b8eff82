using System;
using System.Collections.Generic;
using System.Xml;
using System.Net;
using System.Threading;
using Raldatro.CoreLib.StringPrep;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base.Dns 
{
    [Traceable(TraceLevel.Warning)]
	public static class FileDns
	{
        #region Methods

        #region Private Static Methods
        /// <summary>
        /// Each "srv" element becomes one cached entry keyed by its prepared name; several elements
        /// with the same name add to the same list.
        /// </summary>
        private static void BuildSRVCache(XmlDocument doc)
        {
            XmlNodeList srvElements = doc.GetElementsByTagName("srv");
            XmlNodeList aElements = doc.GetElementsByTagName("a");

            //Loop through each node in the 'srv' list
            foreach (XmlElement srvElement in srvElements)
            {
                //Format the target, weight, priority, port, name and ttl into the SRVAnswer class
                string target = NamePrep.Prepare(srvElement.GetAttribute("target"));

                // Addresses come, in order, from a literal IP target, then from matching "a"
                // elements, and only when both give nothing, from a live DNS lookup.
                List<IPAddress> aList = new List<IPAddress>();
                IPAddress addr;

                //Check to see if the target (hostname) is really an IP address
                if (IPAddress.TryParse(target, out addr))
                    aList.Add(addr);
                else
                {
                    //Check to see if an a record exists for this hostname
                    foreach (XmlElement aAnswer in aElements)
                    {
                        // Names on both sides go through NamePrep, so matching ignores the
                        // differences that normalisation removes.
                        string aElem = NamePrep.Prepare(aAnswer.GetAttribute("name"));
                        IPAddress aAddr;

                        if (aElem.Equals(target) && IPAddress.TryParse(aAnswer.GetAttribute("ip"), out aAddr))
                        {
                            aList.Add(aAddr);
                        }
                    }
                }

                //If we still don't have any a records, fall back and try a DNS lookup
                if (aList.Count == 0)
                {
                    // This lookup can throw; the exception leaves BuildSRVCache and is swallowed
                    // in RebuildCache, leaving whatever was cached before it.
                    IPAddress[] resultAddrs = System.Net.Dns.GetHostAddresses(target);

                    if (resultAddrs != null && resultAddrs.Length > 0)
                        aList.AddRange(resultAddrs);
                }

                string name = NamePrep.Prepare(srvElement.GetAttribute("name"));
                // The priority, weight, port and ttl attributes are read as integers by
                // GetIntegerAttribute.
                int priority = srvElement.GetIntegerAttribute("priority");
                int weight = srvElement.GetIntegerAttribute("weight");
                int port = srvElement.GetIntegerAttribute("port");

                //Add this SRV record to an existing dictionary entry or their new one, and save the associated A records
                var ans = new SRVAnswer(srvElement.GetIntegerAttribute("ttl"), priority, weight, port, target, name);
                CombinedDnsResult result = new CombinedDnsResult(ans, aList.ToArray());

                if (_cachedRecords.ContainsKey(name))
                {
                    _cachedRecords[name].Add(result);
                }
                else
                {
                    _cachedRecords.Add(name, new List<CombinedDnsResult>(new CombinedDnsResult[] { result }));
                }
            }
        }
        #endregion

        #region Static Internal Methods
        /// <summary>
        /// Fills the state only on a cache hit; on a miss, Status and DnsResults are left as they
        /// were, so the caller can fall back to network DNS.
        /// </summary>
        internal static void Lookup(XMPPDnsLookupState s)
        {
            // A timeout of -1 waits for the lock indefinitely.
            _lock.AcquireReaderLock(-1);

            try
            {
                if (_cachedRecords == null)
                {
                    // RebuildCache upgrades this reader lock to a writer lock and downgrades it
                    // again, so the reader lock is still held when it returns.
                    RebuildCache();
                }

                string lookupItem;
                string hostname = NamePrep.Prepare(s.Domain);

                switch (s.LookupType)
                {
                    case XMPPDnsLookupTypeEnum.ClientToServer:
                        lookupItem = XMPPDnsResolver.CreateClientSRVQuery(hostname);
                        break;
                    case XMPPDnsLookupTypeEnum.ServerToServer:
                        lookupItem = XMPPDnsResolver.CreateServerSRVQuery(hostname);
                        break;
                    // Any lookup type other than server-to-server uses the client query name.
                    default:
                        lookupItem = XMPPDnsResolver.CreateClientSRVQuery(hostname);
                        break;
                }

                if (_cachedRecords.ContainsKey(lookupItem))
                {
                    // Returns a copy, so callers can sort or change the array without touching the
                    // cache.
                    s.DnsResults = _cachedRecords[lookupItem].ToArray();
                    s.Status = XMPPDnsLookupStatusEnum.Complete;
                }
            }
            finally { _lock.ReleaseReaderLock(); }
        }

        /// <summary>
        /// Do a lookup from an XML File.
        /// </summary>
        /// <param name="domain">The hostname to look for.</param>
        /// <param name="lookupType">The lookup type to use (SRV lookup type)</param>
        /// <returns>An array of combined records</returns>
        public static CombinedDnsResult[] Lookup(string domain, XMPPDnsLookupTypeEnum lookupType)
        {

            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(typeof(FileDns), "Starting file based lookup for {0}.  Type: {1}.", domain, lookupType);
            }

            // The ports, zero values and loopback address only fill the state for this local
            // lookup; no network lookup starts from here.
            var state = new XMPPDnsLookupState(domain, lookupType, 0, 0, IPAddress.Loopback);

            Lookup(state);

            if (state.DnsResults != null)
            {
                // Sorted outside the lock on the copied array; returns null when the file has no
                // record for the name.
                Array.Sort(state.DnsResults);
            }

            return state.DnsResults;
        }

        /// <summary>
        /// Must be called while holding the reader lock. The null check runs again after the
        /// upgrade because another thread may have built the cache while this one waited.
        /// </summary>
        private static void RebuildCache()
        {
            LockCookie cookie = _lock.UpgradeToWriterLock(-1);

            try
            {
                if (_cachedRecords == null)
                {
                    // The empty dictionary is set before reading the file, so a missing or
                    // unreadable file leaves an empty cache and the file is not read again until
                    // Reset.
                    _cachedRecords = new Dictionary<string, List<CombinedDnsResult>>();

                    try
                    {
                        if (System.IO.File.Exists(_dnsFile))
                        {
                            XmlDocument doc = new XmlDocument();
                            // With a null resolver, external entities and DTDs in the record file
                            // are not fetched.
                            doc.XmlResolver = null;

                            doc.Load(_dnsFile);
                            BuildSRVCache(doc);
                        }
                    }
                    catch (Exception)
                    {
                        //An exception here is non-fatal; if the file can't be accessed or can't be parsed, or whatever, we just return a "record not found"
                    }
                }
            }
            finally { _lock.DowngradeFromWriterLock(ref cookie); }
        }

        /// <summary>
        /// Resets the dictionary, so the next query will cause the file to be reread.
        /// </summary>
        public static void Reset()
        {
            _lock.AcquireWriterLock(-1);

            try
            {
                // Setting the cache to null makes the next Lookup read the file again.
                _cachedRecords = null;
            }
            finally { _lock.ReleaseWriterLock(); }
        }
        #endregion

        #endregion
        #region Fields

        private static string _dnsFile = "DrareTroDns.xml";
        private static readonly ReaderWriterLock _lock = new ReaderWriterLock();
        private static Dictionary<string, List<CombinedDnsResult>> _cachedRecords;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the DNS file that is checked before checking the network based DNS.  The file must be in standard SRV format.
        /// </summary>
        /// <value>The DNS file.</value>
        public static string DnsFile
        {
            get { return _dnsFile; }
            set
            {
                _dnsFile = value;
                // Clears the cache so the next lookup reads the new file.
                Reset();
            }
        }
        #endregion
    }
}
