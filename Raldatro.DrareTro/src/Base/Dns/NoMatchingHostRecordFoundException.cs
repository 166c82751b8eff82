using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Base.Dns
{
	/// <summary>
	/// A host lookup for an XMPP domain returned no address.
	/// </summary>
	[Serializable]
	public class NoMatchingHostRecordFoundException : Exception
	{
		public NoMatchingHostRecordFoundException(string hostName, string domain)
			: base(String.Format("No address was found for host '{0}' of the domain '{1}'.", hostName, domain))
		{
		}

		protected NoMatchingHostRecordFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
