/*
 * Builds an IQ get in the jabber:iq:time namespace that a TimeResponse answers, addressed either
 * by a JabberID or by a string turned into one.
 */
using Raldatro.Net.Security;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.IQ.Time
{
	/// <summary>
	/// Summary description for TimeRequest.
	/// </summary>
	public sealed class TimeRequest : IQGetPacket
	{
		public TimeRequest() : base("jabber:iq:time", typeof(TimeResponse))
		{
		}

		public TimeRequest(JabberID to) : base("jabber:iq:time", typeof(TimeResponse))
		{
			this.To = to;
		}

		public TimeRequest(string to) : base("jabber:iq:time", typeof(TimeResponse))
		{
			this.To = new JabberID(to);
		}
	
		/// <summary>
		/// Returns a blank request with no address set.
		/// </summary>
		public override Packet CreateInstance()
		{
			return new TimeRequest();
		}
	}
}
