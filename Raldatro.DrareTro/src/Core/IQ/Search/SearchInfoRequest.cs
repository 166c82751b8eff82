using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Search
{
	/// <summary>
	/// This class represents a search information request.  This is an information
	/// query to the server to get a list of the search fields for the jabber:iq:search
	/// namespace.
	/// </summary>
	/// <remarks>This is the request for the initial query frame for jabber:iq:search.</remarks>
	[Traceable(TraceLevel.Normal)]
	public class SearchInfoRequest : IQGetPacket
	{

		/// <summary>
		/// Constructs an information request packet.
		/// </summary>
		/// <remarks>Typed for jabber:iq:search return packets.</remarks>
		public SearchInfoRequest() : base("jabber:iq:search", typeof(SearchInfoResponse))
		{
		}


		/// <summary>
		/// Constructs an information request packet.
		/// </summary>
		/// <param name="to">The JID of the party to which to send the request.</param>
		/// <remarks>Typed for jabber:iq:search return packets.</remarks>
		public SearchInfoRequest(JabberID to) : base ("jabber:iq:search", typeof(SearchInfoResponse), to)
		{
		}


		/// <summary>
		/// Constructs an information request packet.
		/// </summary>
		/// <param name="to">The JID of the party to which to send the request.</param>
		/// <param name="from">The JID of the party from which the request comes.</param>
		/// <remarks>Typed for jabber:iq:search return packets.</remarks>
		public SearchInfoRequest(JabberID to, JabberID from) : base ("jabber:iq:search", typeof(SearchInfoResponse), to, from)
		{
		}
	}
}
