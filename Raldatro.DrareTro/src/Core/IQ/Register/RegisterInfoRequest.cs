/*
 * Builds an IQ get in the jabber:iq:register namespace that expects a RegisterInfoResponse,
 * optionally addressed to a given JabberID.
 */
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Register
{
	public class RegisterInfoRequest : IQGetPacket
	{
		public RegisterInfoRequest()
			: base("jabber:iq:register", typeof(RegisterInfoResponse))
		{}

		public RegisterInfoRequest(JabberID to)
			: base("jabber:iq:register", typeof(RegisterInfoResponse))
		{ this.To = to; }
	}
}
