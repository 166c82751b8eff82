/*
 * IQ result in the jabber:iq:search namespace, built empty, from a SearchRequest, or with to and
 * from addresses; it adds no properties.
 */
using System;

using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Search
{
	/// <summary>
	/// Summary description for SearchResponse.
	/// </summary>
	[Traceable(TraceLevel.Exception)]
	public class SearchResponse : IQResultPacket
	{
		public SearchResponse() : base ("jabber:iq:search")
		{
		}

		public SearchResponse(SearchRequest request): base ("jabber:iq:search", request)
		{

		}
		
		public SearchResponse(JabberID to, JabberID from) : base ("jabber:iq:search", to, from)
		{

		}

	}
}
