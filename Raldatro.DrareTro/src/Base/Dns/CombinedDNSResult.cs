using System;
using System.Net;

namespace Raldatro.DrareTro.Base.Dns
{
	/// <summary>
	/// Represents a combined SRV resource record and a host IP resource record
	/// for an associated host.  This class is a wrapper to pass the desired
	/// collection of DNS lookup results from the general DNS DomainName resolution
	/// layer to the XMPP client to use for connecting to a specific host.
	/// </summary>
	public sealed class CombinedDnsResult : IComparable
	{
		/// <summary>
		/// Each instance keeps its own comparer, and CompareTo passes the other object to it
		/// unchanged, so type checks are left to the comparer.
		/// </summary>
		private CombinedDnsResultsComparer _comparer = new CombinedDnsResultsComparer();

		/// <summary>
		/// The SRV record for this host.  If a host name for XMPP is defined by
		/// an SRV RR, then this record will be set.  Otherwise, the field will contain nothing.
		/// </summary>
		public SRVAnswer SRVRecord;

		/// <summary>
		/// The collection of IP addresses for this host.
		/// </summary>
		public IPAddress[] HostIPAddresses;

		/// <summary>
		/// Internal constructor for creating instances of this class
		/// </summary>
		/// <param name="srv"></param>
		/// <param name="hostIPs"></param>
		internal CombinedDnsResult(SRVAnswer srv, IPAddress[] hostIPs)
		{
			this.SRVRecord = srv;
			this.HostIPAddresses = hostIPs;
		}

		/// <summary>
		/// IComparable implementation
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public int CompareTo(object obj)
		{
			return this._comparer.Compare(this, obj);
		}
	}
}
