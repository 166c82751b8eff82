/*
 * Handles three publish-subscribe IQ requests: publishing items with payloads, publishing to a
 * node without items, and fetching a node's stored items. Each handler runs a fixed chain of
 * checks, such as bare server addressing, domain and node configuration, node existence, publish
 * rights and leaf type. The first check that fails passes a packet exception to the server and
 * returns. A successful publish may store items, then sends the IQ result before notifying
 * subscribers through NotificationItemPublish. A successful fetch replies with the loaded items.
 * The two performance counters are shared by every item publish this instance handles.
 */
using System;
using System.Xml;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities;
using Raldatro.DrareTro.Core.PublishSubscribe;
using Raldatro.DrareTro.Core.PublishSubscribe.IQ;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.PacketHandlers
{
	/// <summary>
	/// Implementation of item publish/retrieve packet handlers.
	/// </summary>
	[Traceable( TraceLevel.Off )]
	public class ItemPublishHandlers : PubSubIQHandlerBase
	{
		/// <summary>
		/// Running total of items published through the item publish handler. The constructor sets
		/// it to zero, and each accepted publish adds the number of items in the request.
		/// </summary>
		private SafePerformanceCounter _itemsPublished;
		/// <summary>
		/// Rate counter that is raised by the same item count as the total. The constructor does
		/// not reset it.
		/// </summary>
		private SafePerformanceCounter _itemsPublishedPerSecond;

		public ItemPublishHandlers(PubSubGateway gw) : base (gw)
		{
			
			_itemsPublished = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Node Items Published");
			_itemsPublishedPerSecond = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Node Items Published / Sec");
			_itemsPublished.RawValue=0;
		}

		/// <summary>
		/// Result of the publish-rights check. The item publish handler reads affiliation, then
		/// subscription, then jid, and the first one that is set chooses the PersistItem overload
		/// used for each item. canPublishToNode starts false, so any path that sets nothing denies
		/// the publish.
		/// </summary>
		private class PublicationInfo
		{
			public bool canPublishToNode;
			public Affiliation affiliation;
			public Subscription subscription;
			public JabberID jid;
		}

		/// <summary>
		/// Global owner and global publisher checks set the flag and jid but do not return, so the
		/// node's publication model is still checked and may also set an affiliation or
		/// subscription. A global outcast returns false at once, before any node affiliation is
		/// looked at. For example, a global publisher who owns a Publishers-model node ends with
		/// both jid and affiliation set, and the affiliation wins when the item is stored.
		/// </summary>
		private PublicationInfo CanUserPublishToNode(Node n, JabberID userJID, string rootDomain )
		{
			PublicationInfo pubInfo = new PublicationInfo();
			if (PubSubPolicies.IsGlobalOwner(userJID, rootDomain, SessionManager))
			{
				pubInfo.canPublishToNode = true;
				pubInfo.jid = userJID;
			}
				//User is global publisher, therefore can publish
			else if (PubSubPolicies.IsGlobalPublisher(userJID, rootDomain, SessionManager))
			{
				pubInfo.canPublishToNode = true;
				pubInfo.jid = userJID;
			}
				//User is global outcast, therefore can't publish
			else if (PubSubPolicies.IsGlobalOutcast(userJID, rootDomain, SessionManager))
			{
				pubInfo.canPublishToNode = false;
				return pubInfo;
			}

			// Null when the user has no affiliation on this node. Every case below checks for null
			// before reading AffiliationType.
			Affiliation a = n.GetAffiliationForUser(userJID);
			// A publication model that matches none of the cases leaves the flag as the global
			// checks set it.
			switch (n.PublicationModel)
			{
					//Anyone may publish, so long as they aren't an outcast
				case PubSubNodePublicationModelEnum.Open:
					// Under the open model any user who is not an outcast on the node may publish;
					// a user with no affiliation has items stored under their JID.
					if (a == null || a.AffiliationType != PubSubNodeAffiliationsEnum.outcast)
					{
						pubInfo.canPublishToNode = true;
						pubInfo.affiliation = a;
						// The JID is stored only when there is neither an affiliation nor a JID
						// already set by a global check. As a result, each user this case lets
						// publish has either an affiliation or a JID under which items can be
						// stored.
						if (a == null && pubInfo.jid == null)
							pubInfo.jid = userJID.CloneAsJID();
					}
					break;
				case PubSubNodePublicationModelEnum.Publishers:
					// Only an owner or publisher affiliation grants rights under this model. A
					// member, an outcast or a user with no affiliation is left as the global
					// checks decided.
					if (a != null)
					{
						if (a.AffiliationType == PubSubNodeAffiliationsEnum.owner || a.AffiliationType == PubSubNodeAffiliationsEnum.publisher)
						{
							pubInfo.canPublishToNode = true;
							pubInfo.affiliation = a;
						}
					}
					break;
				case PubSubNodePublicationModelEnum.Subscribers:
					if (a != null)
					{
						if (a.AffiliationType == PubSubNodeAffiliationsEnum.owner || a.AffiliationType == PubSubNodeAffiliationsEnum.publisher)
						{
							pubInfo.canPublishToNode = true;
							pubInfo.affiliation = a;
						}
					}
					// Affiliation is checked first, so an owner or publisher who is also
					// subscribed stores items under the affiliation rather than the subscription.
					// Any other user with a subscription for this JID may publish, and that
					// subscription is kept.
					if (!pubInfo.canPublishToNode)
					{
						if (n.Subscriptions.Contains(userJID))
						{
							pubInfo.canPublishToNode = true;
							pubInfo.subscription = n.Subscriptions.Item(userJID);
						}
					}
					break;
			}

			if ( !pubInfo.canPublishToNode )
			{
				if (PubSubPolicies.IsGlobalOwner( userJID, rootDomain, SessionManager ))
				{
					pubInfo.canPublishToNode = true;
					pubInfo.jid = userJID.CloneAsJID();
				}
				else if (PubSubPolicies.IsGlobalPublisher( userJID, rootDomain, SessionManager ))
				{
					pubInfo.canPublishToNode = true;
					pubInfo.jid = userJID.CloneAsJID();
				}
			}

			return pubInfo;
		}

		/// <summary>
		/// Publish item request handler.
		/// </summary>
		[HandlesPacketOfType( typeof( PublishItemRequest ) )]
		public void PublishItemRequestHandler( PacketTransaction pt )
		{
			// The finally block marks the transaction handled on each early return and also when
			// an exception escapes.
			try
			{
				// Only requests addressed to a bare server JID are handled. Any other address is
				// rejected as a malformed JID, with the close action.
				if ( pt.Packet.To.IsServerJID() == false )
				{
					WTrace.TraceWarning(TRACE_CATEGORY, MyType, "Invalidly addressed IQ sent to {0} from {1}", pt.Packet.To, pt.Packet.From);
					SessionManager.Server.HandleException( new JIDMalformedPacketException( "IQ Requests must be addressed to a bare JID", pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose ) );
					return;
				}

				PublishItemRequest request = (PublishItemRequest)pt.Packet;
				// A request that fails its own compliance check is rejected as a bad request, with
				// the request's own failure message.
				if (!request.IsCompliant)
				{
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Non-Compliant Item Publish from '{0}'", pt.Packet.From);
					SessionManager.Server.HandleException(new BadRequestPacketException(request.ComplianceFailureMessage, pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose));
					return;
				}

				//Check to see if we are configured to support persistent items on the host domain
				if (!Gateway.GetDomainConfiguration( pt.Packet.To ).EnablePersistantNodeItems )
				{
					// When the domain disables persistent items, the reply is
					// feature-not-implemented with a pubsub#errors persistence-unavailable child.
					// This rejection uses the open action, while the other rejections in this
					// handler use close.
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Item Publish from '{0}', due to domain '{1}' configuration", pt.Packet.From, pt.Packet.To);
					XmlElement unsupportElm = new XmlDocument().CreateElement("persistence-unavailable", "http://jabber.org/protocol/pubsub#errors");
					FeatureNotImplementedPacketException ex = new FeatureNotImplementedPacketException
						("Persistant node items are not enabled on this domain.", pt.Packet, unsupportElm, PacketExceptionActionTypeEnum.SendExStanzaOpen);
					SessionManager.Server.HandleException( ex );
					return;
				}

				// The root domain is used only for the global policy checks. The node itself is
				// looked up in the request's own server domain.
				string rootDomain = SessionManager.GetRootDomainName(request.To.Server);
				string domain = request.To.Server;

				// A null result means no node with this ID exists in the domain.
				Node node = NodeFactory.LoadNode( request.NodeID, domain );
				if (node == null)
				{
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Item Publish from '{0}', due to unknown node ID '{1}' configuration", pt.Packet.From, request.NodeID);
					SessionManager.Server.HandleException( new ItemNotFoundPacketException( "Unknown Node ID", pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose ) );
					return;
				}

				// Rights are checked before the leaf check, so an unauthorized user gets
				// not-authorized even when the node is not a leaf.
				PublicationInfo pubInfo = CanUserPublishToNode(node, request.From, rootDomain);
				if (!pubInfo.canPublishToNode)
				{
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Item Publish from '{0}' to node id '{1}', due to security reasons", pt.Packet.From, request.NodeID);
					SessionManager.Server.HandleException( new NotAuthorizedPacketException( "You are may not publish to this node", pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose ) );
					return;
				}

				//Check to see if this is a leaf node, since only Leaf nodes may contain items
				if (!node.IsLeafNode)
				{
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Item Publish from '{0}' to node id '{1}', due to the node not being a leaf node", pt.Packet.From, request.NodeID);
					SessionManager.Server.HandleException( new BadRequestPacketException( "Items may only be published to leaf nodes", pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose ) );
					return;
				}
				// This cast relies on the IsLeafNode check just above.
				LeafNode leafNode = (LeafNode)node;

				//Check the node configuration matches the publish request
				if ( !leafNode.PersistItems && !leafNode.DeliverPayloads)
				{
					// A leaf that neither persists items nor delivers payloads refuses this
					// request. That kind of node is served by PublishToNodeRequestHandler, which
					// in turn refuses nodes with either setting on.
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Item Publish from '{0}' to node id '{1}', due to node configuration", pt.Packet.From, request.NodeID);
					SessionManager.Server.HandleException( new BadRequestPacketException( "An item to publish is required for this node type", pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose ) );
					return;
				}

				// Items are stored only when the node persists them. A node that only delivers
				// payloads skips storage but still counts the items and notifies subscribers.
				if (leafNode.PersistItems)
				{
					WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "Publishing '{0}' items to node id '{1}', from user '{2}'", request.Items.Count, request.NodeID, request.From);
					//Since this node is using persistant items, we persist each one of them.
					foreach (PubSubItem i in request.Items)
					{
						// An empty ItemID is replaced by a new GUID on the request's own item
						// object, so the later notification carries the same ID that was stored.
						if (i.ItemID.Equals(string.Empty))
							i.ItemID = System.Guid.NewGuid().ToString();
						// The order affiliation, then subscription, then jid matches the order in
						// which CanUserPublishToNode fills them.
						if (pubInfo.affiliation != null)
							NodeItemFactory.PersistItem(leafNode, i, pubInfo.affiliation);
						else if (pubInfo.subscription != null)
							NodeItemFactory.PersistItem(leafNode, i, pubInfo.subscription);
						else if (pubInfo.jid != null)
							NodeItemFactory.PersistItem(leafNode, i, pubInfo.jid);
					}
				}

				// Both counters grow by the number of items in the request, whether or not the
				// node persisted them.
				_itemsPublished.IncrementBy(request.Items.Count);
				_itemsPublishedPerSecond.IncrementBy(request.Items.Count);

				//Send a success to the publisher
				IQResultResponse result = new IQResultResponse(request);
				// The publisher receives its result before subscribers are notified.
				SendAndForget(result);
		
				//Tell subscribers about the published items
				NotificationItemPublish notificationCenter = new NotificationItemPublish(leafNode, this.Gateway);
				// Subscribers receive the request's items, including any GUIDs assigned above.
				notificationCenter.NotifySubscribers(request.Items);
			}
			finally
			{
				pt.SetHandledTrueAllowFalse();
			}
		}

		/// <summary>
		/// Publish to node request handler.
		/// </summary>
		[HandlesPacketOfType( typeof( PublishToNodeRequest ) )]
		public void PublishToNodeRequestHandler( PacketTransaction pt )
		{
			// Unlike the item publish handler, this handler does no compliance check and no domain
			// persistence check.
			try
			{
				if ( pt.Packet.To.IsServerJID() == false )
				{
					WTrace.TraceWarning(TRACE_CATEGORY, MyType, "Invalidly addressed IQ sent to {0} from {1}", pt.Packet.To, pt.Packet.From);
					SessionManager.Server.HandleException( new JIDMalformedPacketException( "IQ Requests must be addressed to a bare JID", pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose ) );
					return;
				}
				
				PublishToNodeRequest request = (PublishToNodeRequest)pt.Packet;

				string rootDomain = SessionManager.GetRootDomainName(request.To.Server);
				string domain = request.To.Server;

				// An unknown node ID is rejected as item-not-found, with the same tracing and
				// close action as the item publish handler.
				Node node = NodeFactory.LoadNode( request.NodeID, domain );
				if (node == null)
				{
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Item Publish from '{0}', due to unknown node ID '{1}' configuration", pt.Packet.From, request.NodeID);
					SessionManager.Server.HandleException( new ItemNotFoundPacketException( "Unknown Node ID", pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose ) );
					return;
				}

				// Uses the same rights rules as an item publish, so the publication model applies
				// to publishes without items too.
				PublicationInfo pubInfo = CanUserPublishToNode(node, request.From, rootDomain);
				if (!pubInfo.canPublishToNode)
				{
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Item Publish from '{0}' to node id '{1}', due to security reasons", pt.Packet.From, request.NodeID);
					SessionManager.Server.HandleException( new NotAuthorizedPacketException( "You are may not publish to this node", pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose ) );
					return;
				}

				//Check to see if this is a leaf node, since only Leaf nodes may contain items
				if (!node.IsLeafNode)
				{
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Item Publish from '{0}' to node id '{1}', due to the node not being a leaf node", pt.Packet.From, request.NodeID);
					SessionManager.Server.HandleException( new BadRequestPacketException( "Items may only be published to leaf nodes", pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose ) );
					return;
				}
				// This cast relies on the IsLeafNode check just above.
				LeafNode leafNode = (LeafNode)node;

				//Check the node configuration matches the publish request
				if ( leafNode.PersistItems )
				{
					// A node that persists items must receive them through PublishItemRequest, so
					// this request is refused.
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Item Publish from '{0}' to node id '{1}', because the node is configured for persistant items.)", pt.Packet.From, request.NodeID);
					SessionManager.Server.HandleException( new BadRequestPacketException( "Node is configured for persistant items.", pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose ) );
					return;
				}
				if ( leafNode.DeliverPayloads )
				{
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Item Publish from '{0}' to node id '{1}', because the node is configured for payload delivery.)", pt.Packet.From, request.NodeID);
					// A node that delivers payloads is refused as well. Together with the check
					// above, only leaves with both settings off get past this point.
					SessionManager.Server.HandleException( new BadRequestPacketException( "Node is configured for payload delivery", pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose ) );
					return;
				}

				//Send a success to the publisher
				SendAndForget(new IQResultResponse(request));
		
				//Tell subscribers about the publish request
				NotificationItemPublish notificationCenter = new NotificationItemPublish(leafNode, this.Gateway);
				// Called without the items argument that the item publish handler passes.
				notificationCenter.NotifySubscribers();
			}
			finally
			{
				pt.SetHandledTrueAllowFalse();
			}
		}

		/// <summary>
		/// Get node items request handler
		/// </summary>
		[HandlesPacketOfType( typeof( GetNodeItemsRequest ) )]
		public void GetNodeItemsHandler( PacketTransaction pt )
		{
			// The finally block marks the transaction handled on each early return and also when
			// an exception escapes.
			try
			{
				if ( pt.Packet.To.IsServerJID() == false )
				{
					WTrace.TraceWarning(TRACE_CATEGORY, MyType, "Invalidly addressed IQ sent to {0} from {1}", pt.Packet.To, pt.Packet.From);
					SessionManager.Server.HandleException( new JIDMalformedPacketException( "IQ Requests must be addressed to a bare JID", pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose ) );
					return;
				}

				//Check to see if we are configured to support persistent items on the host domain
				if (!Gateway.GetDomainConfiguration( pt.Packet.To ).EnablePersistantNodeItems )
				{
					// The domain persistence check runs before the request's subscription ID is
					// looked at. It gives the same persistence-unavailable reply, with the open
					// action, as the item publish handler.
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Item Request from '{0}', due to domain '{1}' configuration", pt.Packet.From, pt.Packet.To);
					XmlElement unsupportElm = new XmlDocument().CreateElement("persistence-unavailable", "http://jabber.org/protocol/pubsub#errors");
					FeatureNotImplementedPacketException ex = new FeatureNotImplementedPacketException
						("Persistant node items are not enabled on this domain.", pt.Packet, unsupportElm, PacketExceptionActionTypeEnum.SendExStanzaOpen);
					SessionManager.Server.HandleException( ex );
					return;
				}

				GetNodeItemsRequest request = (GetNodeItemsRequest)pt.Packet;
				// A subscription ID is required. Both null and empty are rejected as
				// not-acceptable.
				if (request.SubscriptionId == null || request.SubscriptionId.Equals(string.Empty))
				{
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Item Request from '{0}', due to lack of a subscription id", pt.Packet.From);
					SessionManager.Server.HandleException( new NotAcceptablePacketException( "Subscription ID Required", pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose ) );
					return;
				}

				string rootDomain = SessionManager.GetRootDomainName(request.To.Server);
				string domain = request.To.Server;

				// An unknown node ID is rejected as item-not-found, before the leaf and
				// persistence checks.
				Node node = NodeFactory.LoadNode( request.NodeID, domain );
				if (node == null)
				{
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Item Request from '{0}', due to unknown node ID '{1}'", pt.Packet.From, request.NodeID);
					SessionManager.Server.HandleException( new ItemNotFoundPacketException( "Unknown Node ID", pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose ) );
					return;
				}

				//Check to see if this is a leaf node, since only Leaf nodes may contain items
				if (!node.IsLeafNode)
				{
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Item Request from '{0}' on Node ID '{1}', due to the node not being a leaf node", pt.Packet.From, request.NodeID);
					string message = string.Format("The node {0} is not a leaf node. Items may not be requested.", request.NodeID);
					SessionManager.Server.HandleException( new BadRequestPacketException( message, pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose ) );
					return;
				}
				// This cast relies on the IsLeafNode check just above.
				LeafNode leafNode = (LeafNode)node;

				//Check the node configuration matches the publish request
				if ( !leafNode.PersistItems )
				{
					// A leaf that does not persist items has nothing to return, so it gets the
					// same persistence-unavailable reply, with the open action, as a disabled
					// domain.
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Item Request from '{0}' on Node ID '{1}', due to the node not having persistant items", pt.Packet.From, request.NodeID);
					XmlElement unsupportElm = new XmlDocument().CreateElement("persistence-unavailable", "http://jabber.org/protocol/pubsub#errors");
					FeatureNotImplementedPacketException ex = new FeatureNotImplementedPacketException
						("Persistant node items are not supported for this node.", pt.Packet, unsupportElm, PacketExceptionActionTypeEnum.SendExStanzaOpen);
					SessionManager.Server.HandleException(ex);
					return;
				}

				//Check the node configuration matches the publish request
				Subscription sub = node.Subscriptions.Item(request.From, request.SubscriptionId);
				if (sub == null)
				{
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Item Request from '{0}' on Node ID '{1}', due to user not being a subscriber", pt.Packet.From, request.NodeID);
					string message = string.Format("Subscription ID '{0}' on node '{1}' for jid '{2}' was not found.", request.SubscriptionId, request.NodeID, request.From);
					SessionManager.Server.HandleException( new ItemNotFoundPacketException( message, pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose ) );
					return;
				}
				else if (sub.SubscriptionType != PubSubSubscriptionStatesEnum.subscribed)
				{
					WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Item Request from '{0}' on Node ID '{1}', due to an invalid subscription state", pt.Packet.From, request.NodeID);
					string message = string.Format("Subscription ID '{0}' on node '{1}' for jid '{2}' is not yet approved.", request.SubscriptionId, request.NodeID, request.From);
					SessionManager.Server.HandleException( new BadRequestPacketException( message, pt.Packet, PacketExceptionActionTypeEnum.SendExStanzaClose ) );
					return;
				}


				// An empty ID list means the request asks for the latest items, up to a limit. A
				// MaxItems of -1 falls back to the node's MaxItems. For example, a request with -1
				// on a node whose MaxItems is 10 loads up to 10 items, while a request with 3
				// loads up to 3. A non-empty list loads only the items with the listed IDs.
				PubSubItemCollection items = null;
				if (request.Items.Count == 0)
				{
					int max = -1;

					//Load all items, up to the max number allowed
					if (request.MaxItems == -1)
						max = node.MaxItems;
					else
						max = request.MaxItems;
					items = NodeItemFactory.LoadItems( leafNode, max );
				}
				else
				{
					//Load certain items on the ID list
					items = NodeItemFactory.LoadItems( leafNode, request.Items );
				}

				//Send the results to the client
				SendAndForget(new GetNodeItemsResponse( request, items ));
			}
			finally
			{
				// Runs after the response is sent or after any rejection above, so every request
				// of this type is marked handled.
				pt.SetHandledTrueAllowFalse();
			}
		}
	}
}
