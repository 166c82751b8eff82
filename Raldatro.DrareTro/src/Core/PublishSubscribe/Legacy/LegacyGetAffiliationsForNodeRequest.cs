/*
 * Builds the legacy get request for a node's affiliated entities, naming the entities element and
 * passing LegacyGetAffiliationsForNodeResponse to the base class as the response type.
 */
using Raldatro.DrareTro.Core.PublishSubscribe.IQ;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.PublishSubscribe.Legacy
{
	public class LegacyGetAffiliationsForNodeRequest: PubsubIQGetPacketWithNodeBase
	{

		public LegacyGetAffiliationsForNodeRequest() : base("entities",typeof(LegacyGetAffiliationsForNodeResponse))
		{
		}


		public LegacyGetAffiliationsForNodeRequest(JabberID toJID, string nodeID):base("entities",toJID,typeof(LegacyGetAffiliationsForNodeResponse))
		{
			this.NodeID=nodeID;
		}

	}
}
