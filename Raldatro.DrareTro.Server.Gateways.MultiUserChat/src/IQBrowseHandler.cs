using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Browse;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat.Entities;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.MultiUserChat
{
	[Raldatro.Trace.Traceable(Raldatro.Trace.TraceLevel.Debug)]
  public class IQBrowseHandler : IQPacketHandlerBase
	{		
		/// <summary>
		/// Used to construct the IQBrowseHandler class.
		/// </summary>
		/// <param name="g">Reference to the gateway.</param>
		public IQBrowseHandler(InProcessGatewayBase g) : base(g)
		{
		}						

		[HandlesPacketOfType(typeof(BrowseRequest))]
		protected void BrowseRequestHandler(PacketTransaction pt)
		{			
			base.BasicIQRequestHandler(pt);					
		}

		[HandlesPacketOfType(typeof(BrowseItemRequest))]
		protected void BrowseItemRequestHandler(PacketTransaction pt)
		{			
			base.BasicIQRequestHandler(pt);						
		}

		[HandlesPacketOfType(typeof(BrowseResponse))]
		protected void BrowseResponseHandler(PacketTransaction pt)
		{			
			base.BasicIQResponseHandler(pt);						
		}
						
		protected override IQResultPacket InboundIQRequestToServer(IQPacket p)
		{									
			// The same handlers serve both request types; the flag is passed to every BrowseItem
			// so the reply matches the form the client asked in.
			bool isBrowseItemRequest = p is BrowseItemRequest;

			BrowseResponse bResp = new BrowseResponse((IQGetPacket) p);			
			
			//this is the root jabber:iq:browse element			
			BrowseItem bRoot = new BrowseItem(isBrowseItemRequest);	
			bRoot.Category = "conference";
			bRoot.Type = "public";
			bRoot.JabberID = p.To.ServerJID;
			bRoot.Name = Gateway.FriendlyName;							
			bRoot.Namespaces.Add("jabber:iq:browse");
			bRoot.Namespaces.Add("jabber:x:data");
			bRoot.Namespaces.Add("jabber:x:delay");
			bRoot.Namespaces.Add("http://jabber.org/protocol/disco#info");
			bRoot.Namespaces.Add("http://jabber.org/protocol/disco#items");
			bRoot.Namespaces.Add("jabber:iq:last");
			bRoot.Namespaces.Add("jabber:iq:time");
			bRoot.Namespaces.Add("jabber:iq:version");
			bRoot.Namespaces.Add("http://jabber.org/protocol/muc");
			bRoot.Namespaces.Add("jabber:x:conference");
			

			// Global owners of the root domain get the full room list; everyone else gets the list
			// filtered by the negated flag.
			bool isGlobalOwner = MUCPolicies.IsGlobalOwner(p.From, SessionManager.GetRootDomainName(p.To.Server), SessionManager);
			DiscoveryItems children = DiscoHelper.GetServiceItems(p.To.ServerJID, !isGlobalOwner);
			
			//the children elements of jabber:iq:browse.
			BrowseItem bItem;
			foreach (DiscoveryItem di in children)
			{
				bItem = new BrowseItem(isBrowseItemRequest);
				bItem.JabberID = di.JID;
				bItem.Name = di.Name;
				bItem.Category = "conference";
				bItem.Type = "public";
				bRoot.Items.Add(bItem);
			}
			
			// The response is sent here and null is returned, so the base handler has no result
			// packet of its own to send.
			bResp.RootItem = bRoot;

			// Send the packet
			SendAndForget(bResp);

			return null;
		}

		protected override IQResultPacket InboundIQRequestToLocalUserNoResource(IQPacket p)
		{						
			JabberID roomJID = p.To.BareJID;			
			bool isBrowseItemRequest = p is BrowseItemRequest;
		
			BrowseResponse bResp = new BrowseResponse((IQGetPacket) p);

			//get the identity info from the room
			DiscoveryInfoIdentities identities = Entities.Room.GetDiscoIdentities(roomJID);			
			
			// With no identities the room is treated as unknown and the response goes out with no
			// root item.
			if(identities.Count > 0)
			{
				BrowseItem item = new BrowseItem(isBrowseItemRequest);
				item.Category = "conference";
				item.Type = "public";
				item.JabberID = roomJID;

				item.Namespaces.Add("http://jabber.org/protocol/muc");
				item.Namespaces.Add("jabber:x:conference");
				item.Namespaces.Add("http://jabber.org/protocol/disco#info");
				item.Namespaces.Add("http://jabber.org/protocol/disco#items");
				item.Namespaces.Add("jabber:iq:browse");
				item.Namespaces.Add("jabber:iq:register");

				// Only the first identity's name is used; the loop exits after one pass.
				foreach(DiscoveryInfoIdentity identity in identities.Values)
				{
					item.Name = identity.Name;
					break;
				}
				
				//get the actual items from the room.
				DiscoveryItems items = Entities.Room.GetDiscoItems(roomJID);			
				
				//return the list of occupants--
				BrowseItem b;
				foreach(DiscoveryItem di in items)
				{
					b = new BrowseItem(isBrowseItemRequest);
					b.Category = "user";
					b.Type = "client";

					// Occupants without a display name are listed by the resource part of their
					// JID, which is their room nickname.
					if(di.Name.Equals(String.Empty))
					{
						b.Name = di.JID.Resource;
					}
					else
					{
						b.Name = di.Name;
					}

					b.JabberID = di.JID;
					item.Items.Add(b);					
				}

				bResp.RootItem = item;
			} 
			
			// Sent whether or not the room was found, so the requester always gets a reply.
			SendAndForget(bResp);

			return null;
		}
	}
}
