using System;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.PublishSubscribe;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities;
using WConvert = Raldatro.DrareTro.Server.ServerCore.WConvert;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.PacketHandlers
{
	[Traceable(TraceLevel.Medium)]
	public class DiscoItemHandler : Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers.IQDiscoItemsHandlers
	{
		
		private const string TRACE_CATEGORY = "PubSub Disco";

		public DiscoItemHandler(InProcessGatewayBase g) : base(g){}

		#region IQ Handling

		[HandlesPacketOfType(typeof(DiscoveryItemsRequest),false,false,false)]
		protected void PubSubDiscoInfoHandler(PacketTransaction pt)
		{
			base.BasicIQRequestHandler(pt);
		}
		
		[HandlesPacketOfType(typeof(DiscoveryItemsResponse),false,false,false)]
		protected void PubSubDiscoInfoResponseHandler(PacketTransaction pt)
		{
			base.BasicIQResponseHandler(pt);
		}

		protected override IQResultPacket InboundIQRequest(IQPacket p)
		{
			DiscoveryItemsRequest dirq = WConvert.ToDiscoItemsRequest(p);

			//The only disco item request we can service is to get the items of a specific node.
			bool justGetNodeList = true;
			//Make sure the disco items request is addressed to the JID of the service.
			if(!dirq.To.IsServerJID())
				justGetNodeList = false;

			//Make sure the disco items request references a specific node.
			if(dirq.Node == null || dirq.Node.Equals(string.Empty))
				justGetNodeList = false;

			if(!justGetNodeList)
			{
				string errorMessage = 
					string.Format("Requesting the entire node list via Discovery is not supported.");
				this.SessionManager.Server.HandleException(
					new FeatureNotImplementedPacketException(errorMessage, p, PacketExceptionActionTypeEnum.Error));
				return null;
			}

			string domain = dirq.To.Server;
			Node n = NodeFactory.LoadNode(dirq.Node, domain);

			if( n == null )
			{
				//node doesn't exist.
				if( WTrace.TraceEnabled )
					WTrace.TraceInfo(TRACE_CATEGORY,MyType,"Disco Item Request for Unknown Node Identifier '{0}' from '{1}'",dirq.Node,p.From);
				this.SessionManager.Server.HandleException(
					new ItemNotFoundPacketException("Unknown Node Identifier", p));
				return null;
			}

			//At this point, we only know how to handle disco requests for a leaf node.
			if( !n.IsLeafNode )
			{
				//only leaf nodes can have items.
				string errorMessage = 
					string.Format("The Node {0} is not a leaf node",n.NodeID);
				this.SessionManager.Server.HandleException(
					new BadRequestPacketException(errorMessage, p));
				return null;
			}

			LeafNode leafNode = (LeafNode) n;

			//enumerate all of the items of the node.
			DiscoveryItemsResponse resp = new DiscoveryItemsResponse(dirq);

			PubSubItemCollection leafNodeItems = NodeItemFactory.LoadItems(leafNode, -1);
			foreach(PubSubItem item in leafNodeItems)
			{
				DiscoveryItem i = new DiscoveryItem(dirq.To, item.ItemID);
				resp.Items.Add(i);
			}

			return resp;
		}
		#endregion
	}
}
