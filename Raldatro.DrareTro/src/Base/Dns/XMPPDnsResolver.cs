using System;
using System.Collections;
using System.Net;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base.Dns
{
	/// <summary>
    /// Provides methods for executing DNS lookups against XMPP Servers
    /// <remarks>
    /// <para>This class will perform DNS lookups for XMPP servers as well as resolving the servers names to IP addresses.</para>
    /// <para>It will perform a DNS SRV lookup for the domain in question, as well as an Address (A) record look-up for the returning SRV record.</para>
    /// <para>The SRV record will always have a host and port number returned (if the Address Record lookup finds a server), and possibly an IP Address.</para>
    ///	</remarks>
    /// </summary>
	[Traceable( TraceLevel.Medium )]
	public static class XMPPDnsResolver
	{	  
		#region Constants
        /// <summary>
        /// An SRV query that throws is retried up to this many times
        /// before falling back to A records.
        /// </summary>
        private const int SRV_RETRIES = 3; 
		private const string XMPP_CLIENT_SRV_FORMAT		 = "_xmpp-client._tcp.{0}";  
		private const string XMPP_SERVER_SRV_FORMAT		 = "_xmpp-server._tcp.{0}";  
		private const string XMPP_LEGACY_JABBER_SRV_FORMAT = "_jabber._tcp.{0}";  
		#endregion
		
		#region Private Static Methods
		/// <summary>
		/// Returns true only when there were no hosts to resolve. With no SRV results the domain
		/// itself is resolved; otherwise only SRV targets still lacking IPs are resolved.
		/// </summary>
		private static bool DoARecordLookups( XMPPDnsLookupState s )
		{
			ArrayList recordLookupHosts = new ArrayList();
			if ( s.DnsResults == null || s.DnsResults.Length == 0 )
				recordLookupHosts.Add( s.Domain );
			else
			{
				//Get the A records for SRV results that did not return IPs.
				foreach ( CombinedDnsResult combinedResult in s.DnsResults )		
					if ( combinedResult.HostIPAddresses == null || combinedResult.HostIPAddresses.Length == 0 )
						recordLookupHosts.Add( combinedResult.SRVRecord.TargetHost );
			}				
	
			// A host with no addresses makes ParseARecords throw; such a host is skipped and the
			// error is rethrown only when no host resolved.
			Exception lastError = null;
			int resolvedCount = 0;
			foreach ( string host in recordLookupHosts )
            {
                try
                {
                    //The Dns class will handle resolving the hostnames that are not valid Internet hosts, ie, localhost.
                    IPHostEntry aResult = System.Net.Dns.GetHostEntry( host );
                    ParseARecords(s, aResult);
                    resolvedCount++;
                }
                catch (Exception e)
                {
                    lastError = e;
                }
		    }
			if ( lastError != null && resolvedCount == 0 )
				throw lastError;

			return recordLookupHosts.Count == 0;
		}

        private static bool _noSRVLookups = false;
        /// <summary>
        /// <para>When set to <b>true</b>, will cause SRV resolution to be skipped.  Only A/Hostname resolution will be performed.</para>
        /// <para>The resolver will use the domain specified in the jabber id as the hostname, and will attempt to obtain the A/IP record of the Domain.</para>
        /// <para>If this fails, then no lookups will be performed.</para>
        /// </summary>
        public static bool NoSRVLookups
        {
            get { return _noSRVLookups; }
            set
            {
                _noSRVLookups = value;
            }
        }

        /// <summary>
        /// Client lookups query the client SRV name once. Server lookups try the server SRV name
        /// first, then the legacy name, then A records.
        /// </summary>
        private static void DoSRVQuery(XMPPDnsLookupState s)
        {            
            DnsResponse srvResult = null;
            try
            {                
                switch (s.LookupType)
                {
                    case XMPPDnsLookupTypeEnum.ClientToServer:
                        srvResult = DnsQuery.Lookup(CreateClientSRVQuery(s.Domain), DnsRecordTypeEnum.SRV, s.NameServer, s.SRVTimeout);
                        break;

                    case XMPPDnsLookupTypeEnum.ServerToServer:
                        if (s.Status == XMPPDnsLookupStatusEnum.LookingUpLegacySRV)
                            srvResult = DnsQuery.Lookup(CreateLegacyServerSRVQuery(s.Domain), DnsRecordTypeEnum.SRV, s.NameServer, s.SRVTimeout);
                        else
                            srvResult = DnsQuery.Lookup(CreateServerSRVQuery(s.Domain), DnsRecordTypeEnum.SRV, s.NameServer, s.SRVTimeout);
                        break;

                    default:
                        throw new ArgumentException(string.Format("The lookup type {0} is not implemented.", s.LookupType));
                }
            }
            catch (Exception)
            {
                // A retry repeats the same SRV query.
                if (s.SRVRetriesPerformed < SRV_RETRIES)
                {
                    s.SRVRetriesPerformed++;
                    DoSRVQuery(s);
                    return;
                }
                else
                {
                    // Once retries run out the A lookup is tried; the SRV exception is rethrown
                    // only when that had no hosts to resolve.
                    s.Status = XMPPDnsLookupStatusEnum.LookingUpARecord;                    
                    if (DoARecordLookups(s))
                        throw;
                    return;
                }
            }

			// Empty SRV answers after the legacy query end in an A lookup of the domain; for
			// server lookups the first empty answer switches to the legacy name.
			if (srvResult == null || srvResult.Answers.Count == 0)
            {
                //Do it all over, this time for the common server
                if (s.Status == XMPPDnsLookupStatusEnum.LookingUpLegacySRV)
                {
                    s.Status = XMPPDnsLookupStatusEnum.LookingUpARecord;
                    DoARecordLookups(s);
                }
                else
                {
                    switch (s.LookupType)
                    {
                        case XMPPDnsLookupTypeEnum.ClientToServer:
                            s.Status = XMPPDnsLookupStatusEnum.LookingUpARecord;
                            DoARecordLookups(s);
                            break;

                        case XMPPDnsLookupTypeEnum.ServerToServer:
                            // The legacy query gets its own fresh retry budget.
                            s.SRVRetriesPerformed = 0;
                            s.Status = XMPPDnsLookupStatusEnum.LookingUpLegacySRV;
                            DoSRVQuery(s);
                            break;
                    }
				}
            }
            else
            {
                s.Status = XMPPDnsLookupStatusEnum.ParsingSRVResults;
                GetResultsFromSRVLookup(s, srvResult);
                s.Status = XMPPDnsLookupStatusEnum.LookingUpARecordsForSRVResult;
                // Complete is set only when every SRV result already carried an IP from the
                // additionals, leaving nothing to resolve.
                if (DoARecordLookups(s))
                    s.Status = XMPPDnsLookupStatusEnum.Complete;
            }
        }

		/// <summary>
		/// Matches the A answer to an SRV result by host name or alias, ignoring case. An unmatched
		/// answer is appended as a result with no SRV record.
		/// </summary>
		private static void GetResultsFromALookup(XMPPDnsLookupState s, IPHostEntry aResult)
		{
			bool found = false;
			if ( s.DnsResults != null )
			{
				string targetHost = null;
                foreach (CombinedDnsResult combinedResult in s.DnsResults)
                {
					if ( combinedResult.SRVRecord == null )
						continue;
					targetHost = combinedResult.SRVRecord.TargetHost.ToLower();
                    if (targetHost.Equals(aResult.HostName.ToLower()))
                    {																		
						found = true;
                        combinedResult.HostIPAddresses = aResult.AddressList;
						break;
					}
						//Check the aliases of the returned answer to see if it matches
					else if ( (aResult.Aliases != null) && (aResult.Aliases.Length > 0))
					{
						foreach ( string alias in aResult.Aliases )
							if ( targetHost.Equals( alias.ToLower() ) )
							{
								found = true;
								combinedResult.HostIPAddresses = aResult.AddressList;
								break;
							}
						// The loop stops once an alias matched.
						if ( found )
							break;
					}
				}
			}
			if ( !found )
			{				
				CombinedDnsResult cResult = new CombinedDnsResult(null, aResult.AddressList);
				InsertResultIntoArray( ref s.DnsResults, ref cResult );
			}
		}

		/// <summary>
		/// Each SRV answer becomes a result, and the first additional host record with the same
		/// target name adds its IP to that result.
		/// </summary>
		private static void GetResultsFromSRVLookup(XMPPDnsLookupState s, DnsResponse srvResult)
		{
			//For each answer, parse it.  It will be an SRV Record (hopefully), and any hostanswers in the additionals.
		    foreach (IDnsAnswer ans in srvResult.Answers )
			{
				if (ans is SRVAnswer )
				{
					SRVAnswer srvAns = (SRVAnswer)ans;
					CombinedDnsResult cResult = new CombinedDnsResult(srvAns, null);
					InsertResultIntoArray( ref s.DnsResults, ref cResult );

					//Check the additionals.
					if (srvResult.Additionals.Count > 0)
					{
						foreach (IDnsAnswer additional in srvResult.Additionals)
						{
							if (additional is HostAnswer)
							{
								HostAnswer srvHostAns = (HostAnswer)additional;
								if (srvAns.TargetHost.ToLower().Equals(srvHostAns.Name.ToLower()))
								{
									if (s.DnsResults == null)
										break;

                                    foreach (CombinedDnsResult combinedResult in s.DnsResults)
                                    {
										// Finds the first result for this target; with duplicate
										// targets only the earliest one gets the IP.
										if ( combinedResult.SRVRecord.TargetHost.ToLower().Equals(srvHostAns.Name.ToLower()) )
										{
											IPAddress ip = IPAddress.Parse( srvHostAns.IP );
											InsertHostIPIntoArray( ref combinedResult.HostIPAddresses, ref ip );
											break;
										}
									}
									break;
                                }
                            }
                        }
					}
				}
			}
		}
		
		/// <summary>
		/// Counts every answer, even ones that then throw for having no addresses.
		/// </summary>
		private static void ParseARecords( XMPPDnsLookupState s, IPHostEntry resp )
		{
            s.ReceivedARecordResultsCount++;

            if (resp.AddressList == null || resp.AddressList.Length <= 0)
				throw new NoMatchingHostRecordFoundException( resp.HostName, s.Domain );
          
            GetResultsFromALookup(s, resp);
		}

		//Inserts the ip address into the array of them.
		private static void InsertHostIPIntoArray( ref IPAddress[] hostIPs, ref IPAddress hostIP )
		{
			int size = 0;
			if (hostIPs != null )
				size = hostIPs.Length;
			else 
				size = 0;

			if ( hostIPs == null )
				hostIPs = new IPAddress[size+1];
			else
			{
				IPAddress[] tmpArray = new IPAddress[size+1];
				Array.Copy( hostIPs, 0, tmpArray, 0, size );
				hostIPs = new IPAddress[ size+1 ];
				Array.Copy( tmpArray, 0, hostIPs, 0, size );
			}
			hostIPs[ size ] = hostIP;
		}

		/// <summary>
		/// Same growth rule as InsertHostIPIntoArray: null becomes one element, otherwise the array
		/// is reallocated one larger.
		/// </summary>
		private static void InsertResultIntoArray( ref CombinedDnsResult[] combinedResults, ref CombinedDnsResult resultToInsert )
		{
			int size = 0;
			if (combinedResults != null )
				size = combinedResults.Length;
			else 
				size = 0;

			if ( combinedResults == null )
				combinedResults = new CombinedDnsResult[size+1];
			else
			{
				CombinedDnsResult[] tmpArray = new CombinedDnsResult[size+1];
				Array.Copy( combinedResults, 0, tmpArray, 0, size );
				combinedResults = new CombinedDnsResult[ size+1 ];
				Array.Copy( tmpArray, 0, combinedResults, 0, size );
			}
			combinedResults[ size ]	= resultToInsert;
		}

		/// <summary>
		/// Results from the DNS file win; SRV or A lookups run only when it supplied none.
		/// </summary>
		private static void InternalLookup( XMPPDnsLookupState s )
		{
			//Check the file.
			FileDns.Lookup( s );
            if (s.DnsResults == null || s.DnsResults.Length <= 0)
            {
                //Lookup the SRV
                if (!_noSRVLookups)
                {
                    s.Status = XMPPDnsLookupStatusEnum.LookingUpXMPPSRV;
                    DoSRVQuery(s);
                }
                
                //Dont want them to DNS resolve.
                else
                {
                    s.Status = XMPPDnsLookupStatusEnum.LookingUpARecord;
                    DoARecordLookups(s);
                }
            }
        }
        #endregion Private Static Methods

		#region Static Methods
        /// <summary>
		/// <para>Retrieves DNS Lookup results for an XMPP or legacy Jabber Server.</para>
		/// <para>The return value will either be results from the Dns File, Dns SRV Lookup, and/or the Dns A Record lookup the returning SRV record.</para>
		/// <para>There could be several results, and should be ordered by their priority and weight.</para>
		/// <para>The SRV record will always have a host and port number returned (if the Address Record lookup finds a server), and possibly an IP Address.</para>
		/// </summary>
		/// <param name="srvMsTimeout">The Timeout that will be used to find an SRV record.</param>
		/// <param name="overallMsTimeout">The overall timeout.  If this is reached, then null will be returned.</param>
		public static CombinedDnsResult[] Lookup(string domain, XMPPDnsLookupTypeEnum lookupType, int srvMsTimeout, int overallMsTimeout, IPAddress nameserver)
		{
            if (WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(typeof(XMPPDnsResolver), "Starting lookup for {0}.  Type: {1}. Timeout: {2}", domain, lookupType, overallMsTimeout);
            }

			//Keep track of the running state of this operation.
			XMPPDnsLookupState s = new XMPPDnsLookupState(domain, lookupType, srvMsTimeout, overallMsTimeout, nameserver);
			// Lookup exceptions propagate to the caller instead of producing a null result.
			InternalLookup( s );
			// Sorting uses CombinedDnsResult's own comparison; null means nothing was found.
			if ( s.DnsResults != null )
				Array.Sort( s.DnsResults );		

			return s.DnsResults;
		}

		internal static string CreateClientSRVQuery(string domain)
		{
			return String.Format( XMPP_CLIENT_SRV_FORMAT, domain );
		}
		internal static string CreateServerSRVQuery(string domain)
		{
			return String.Format( XMPP_SERVER_SRV_FORMAT, domain );
		}
		internal static string CreateLegacyServerSRVQuery(string domain)
		{
			return String.Format( XMPP_LEGACY_JABBER_SRV_FORMAT , domain );
		}
		#endregion		
	}
}
