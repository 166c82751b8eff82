/*
 * Builds an IQ get in the jabber:iq:agents namespace whose reply is expected as an AgentsResponse,
 * optionally addressed to a given JID.
 */
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.IQ.Agents
{
	/// <summary>
	/// Summary description for AgentsRequest.
	/// </summary>
	public class AgentsRequest : IQGetPacket
	{
		public AgentsRequest() : base("jabber:iq:agents", typeof(AgentsResponse))
		{}		

		public AgentsRequest(JabberID To) : base("jabber:iq:agents", typeof(AgentsResponse))
		{
			this.To = To;
		}
	}
}
