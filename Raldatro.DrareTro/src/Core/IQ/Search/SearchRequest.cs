using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Search
{
	/// <summary>
	/// A jabber:iq:search set; the search form travels as a data form extension.
	/// </summary>
	public class SearchRequest : IQSetPacket
	{
		public SearchRequest() : base(IQSearchCommon.ProtocolNamespace, typeof(SearchResponse))
		{
		}

		public SearchRequest(JabberID to) : base(IQSearchCommon.ProtocolNamespace, typeof(SearchResponse), to)
		{
		}
	}
}
