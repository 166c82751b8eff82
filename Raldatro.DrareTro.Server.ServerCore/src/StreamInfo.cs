/*
 * Holds per-stream state: the culture, domain, socket ID, session key, whether TLS is required,
 * the features applied so far and a count of authentication retries.
 */
using System.Collections.Specialized;
using System.Globalization;

namespace Raldatro.DrareTro.Server.ServerCore
{
	internal class StreamInfo
	{
		public StreamInfo(CultureInfo c, string domain, long scktID, string sKey, bool tlsReq)
		{
			this.Culture		= c; 
			this.DomainName		= domain; 
			this.SocketID		= scktID; 
			this.SessionKey		= sKey;
			this.TLSRequired	= tlsReq;
		}

		/// <summary>
		/// Adds one and returns the new count, so the first call returns 1.
		/// </summary>
		public int IncrementRetries()
		{
			AuthRetries++;
			return AuthRetries;
		}
		
		public CultureInfo				Culture;
		public StringCollection			AppliedFeatures		= new StringCollection();
		public string					DomainName;
		public long						SocketID;
		public string					SessionKey;
		public bool						TLSRequired;
		public int						AuthRetries;
	}
}
