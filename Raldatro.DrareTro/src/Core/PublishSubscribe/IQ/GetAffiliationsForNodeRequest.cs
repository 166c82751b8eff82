using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.PublishSubscribe.IQ
{
	/// <summary>
	/// 
	/// IQ get to request all entities subscribed to a given node.
	/// </summary>
	public class GetAffiliationsForNodeRequest : PubsubIQGetPacketWithNodeBase
	{
		/// <summary>
		/// The blank constructor has no target or node ID and is meant to be filled in from XML.
		/// </summary>
		public GetAffiliationsForNodeRequest() : base("entities", typeof(GetAffiliationsForNodeResponse))
		{
		}

		public GetAffiliationsForNodeRequest(JabberID toJID, string nodeID) : base("entities", toJID, typeof(GetAffiliationsForNodeResponse))
		{
			NodeID = nodeID;
		}
	}
}
