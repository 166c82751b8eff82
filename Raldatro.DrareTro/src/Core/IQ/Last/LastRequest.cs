/*
 * Builds an IQ get request in the jabber:iq:last namespace and passes LastResponse to the base as
 * its reply type; the constructors differ only in which addresses they set.
 */
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Last
{
	/// <summary>
	/// Summary description for LastRequest.
	/// </summary>
	public class LastRequest : IQGetPacket
	{
		public LastRequest() : base("jabber:iq:last", typeof(LastResponse))
		{}
	
		public LastRequest(JabberID to) : base("jabber:iq:last", typeof(LastResponse))
		{
			this.To = to;
		}
	
		/// <summary>
		/// The string overloads wrap each address in a new JabberID before assigning it.
		/// </summary>
		public LastRequest(string to) : base("jabber:iq:last", typeof(LastResponse))
		{
			this.To = new JabberID(to);
		}
		
		public LastRequest(JabberID to, JabberID From) : base("jabber:iq:last", typeof(LastResponse))
		{
			this.To = to;
			this.From = From;
		}
	
		public LastRequest(string to, string From) : base("jabber:iq:last", typeof(LastResponse))
		{
			this.To = new JabberID(to);
			this.From = new JabberID(From);
		}
	}
	
}
