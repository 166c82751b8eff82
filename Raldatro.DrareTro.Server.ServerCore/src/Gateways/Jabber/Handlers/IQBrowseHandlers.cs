/*
 * Answers jabber:iq:browse queries with a fixed description of the server plus one child entry per
 * global agent of the target domain. Browse and item requests go to BasicIQRequestHandler, and
 * browse responses go to BasicIQResponseHandler. The server-directed case is handled by the
 * override here, which builds the reply and sends it itself.
 */
using System;
using Trace=Raldatro.Trace;
using Raldatro.DrareTro.Base;

using Raldatro.DrareTro.Server.ServerCore.Discovery;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
	/// <summary>
	/// Handles inbound IQ requests for NameSpace:jabber:iq:browse
	/// </summary>
	[Trace.Traceable(Trace.TraceLevel.Extended)]
	public class IQBrowseHandlers : IQPacketHandlerBase
	{
		#region Construction
		public IQBrowseHandlers( InProcessGatewayBase g ) : base (g){}
		#endregion

		#region Packet Handlers
		[HandlesPacketOfTypeAttribute( typeof( Core.IQ.Browse.BrowseRequest ) )]
		protected void BrowseRequestHandler(PacketTransaction pt)
		{
			this.BasicIQRequestHandler(pt);
		}

		[HandlesPacketOfTypeAttribute( typeof( Core.IQ.Browse.BrowseItemRequest ) )]
		protected void BrowseItemRequestHandler(PacketTransaction pt)
		{
			this.BasicIQRequestHandler(pt);
		}

		[HandlesPacketOfTypeAttribute( typeof( Core.IQ.Browse.BrowseResponse ) )]
		protected void BrowseResponseHandler(PacketTransaction pt)
		{
			this.BasicIQResponseHandler(pt);
		}
		#endregion

		#region Handlers
		protected override Core.IQ.IQResultPacket InboundIQRequestToServer(Core.IQ.IQPacket p)
		{
			// True only for BrowseItemRequest. The flag is passed to the root item and to every
			// child item built below.
			bool subItem = p is Core.IQ.Browse.BrowseItemRequest;

			Core.IQ.Browse.BrowseResponse response = new Core.IQ.Browse.BrowseResponse(p as Core.IQ.IQGetPacket);
			
			// put our stuff in there
			Core.IQ.Browse.BrowseItem rootItem = new Core.IQ.Browse.BrowseItem(subItem);
			rootItem.Category = "service";
			rootItem.Type= "jabber";
        
			// The root item identifies the server JID of the request's target, not the sender.
			rootItem.JabberID = p.To.ServerJID;

			

			rootItem.Name = "DrareTro Server";

			// The advertised namespace list is hard-coded here, so adding or removing a feature
			// elsewhere does not change it.
			rootItem.Namespaces.Add("jabber:iq:agents");
			rootItem.Namespaces.Add("jabber:iq:auth");
			rootItem.Namespaces.Add("storage:bookmarks");
			rootItem.Namespaces.Add("jabber:iq:browse");
			rootItem.Namespaces.Add("http://jabber.org/protocol/commands");
			rootItem.Namespaces.Add("jabber:x:data");
			rootItem.Namespaces.Add("jabber:x:delay");
			rootItem.Namespaces.Add("http://jabber.org/protocol/disco#info");
			rootItem.Namespaces.Add("http://jabber.org/protocol/disco#items");
			rootItem.Namespaces.Add("http://jabber.org/protocol/ibb");
			rootItem.Namespaces.Add("jabber:iq:register");
			rootItem.Namespaces.Add("jabber:client");
			rootItem.Namespaces.Add("jabber:iq:last");
			rootItem.Namespaces.Add("jabber:x:expire");
			rootItem.Namespaces.Add("jabber:iq:private");
			rootItem.Namespaces.Add("jabber:iq:roster");
			rootItem.Namespaces.Add("jabber:iq:time");
			rootItem.Namespaces.Add("jabber:iq:version");			



			// agents


			foreach(Core.IQ.Agent.Agent a in this.SessionManager.GetDomainProperties(p.To.Server).GlobalAgents)
			{
				// One child per global agent of the domain named in the request's To address.
				Core.IQ.Browse.BrowseItem subItm = new Core.IQ.Browse.BrowseItem(subItem);
				subItm.Name = a.Name;
				subItm.Type= a.Service; 
				
				// Group chat takes precedence over transport, and an agent with neither keeps
				// BrowseItem's default category. The jud check runs last and overrides both: an
				// agent with SupportsGroupChat true and Service "jud" ends up as "service", not
				// "conference".
				if(a.SupportsGroupChat) 
					subItm.Category = "conference";
				else if(a.SupportsTransport) 
					subItm.Category = "service";

				if(a.Service =="jud") 
					subItm.Category = "service";
				
				rootItem.Items.Add(subItm);
			}

			response.RootItem = rootItem;
			// The response is sent directly here, so null is returned instead of a result packet.
			this.SendAndForget(response);
			return null;
		}

		#endregion
	}
}
