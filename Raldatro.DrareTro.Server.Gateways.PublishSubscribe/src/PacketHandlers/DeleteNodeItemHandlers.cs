/*
 * Serves two publish-subscribe IQ requests: retracting chosen items from a node, and purging every
 * item from a node. Each handler runs the same ordered gates: bare server addressing, two domain
 * flags, node lookup, a global-outcast check, an authorization check, a leaf-node check and a
 * per-node persistence check. The first gate that fails reports through
 * SessionManager.Server.HandleException and returns. Only after all gates pass does it delete
 * through NodeItemFactory, send an IQ result and then notify subscribers. The retract path also
 * feeds two performance counters fetched in the constructor, and both handlers mark the
 * transaction handled in a finally block.
 */
using System;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.PublishSubscribe;
using Raldatro.DrareTro.Core.PublishSubscribe.IQ;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.Trace;
using TraceLevel = Raldatro.Trace.TraceLevel;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.PacketHandlers
{
	#region DeleteNodeItemHandlers
	[Traceable(TraceLevel.Verbose)]
	public class DeleteNodeItemHandlers : PubSubIQHandlerBase
	{
		/// <summary>
		/// Running total of retracted items. The constructor zeroes it, so it counts from when this
		/// handler object is built.
		/// </summary>
		private SafePerformanceCounter _itemsRetracted;
		/// <summary>
		/// Rate counter that gets the same increments as _itemsRetracted on each successful
		/// retract.
		/// </summary>
		private SafePerformanceCounter _itemsRetractedPerSecond;

		public DeleteNodeItemHandlers(PubSubGateway gw)
				: base(gw)
		{
			// Counters are looked up by name on the shared PubSubPerformanceMonitors instance.
			_itemsRetracted = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Node Items Retracted");
			_itemsRetractedPerSecond = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Node Items Retracted / Sec");
			// Only the total is reset; the per-second counter is used as fetched.
			_itemsRetracted.RawValue = 0;
		}
		
		/// <summary>
		/// The attribute routes DeleteNodeItemRequest packets to this method, which is why the
		/// later cast to that type is expected to hold.
		/// </summary>
		[HandlesPacketOfType(typeof(DeleteNodeItemRequest))]
		public void DeleteNodeItemRequestHandler(PacketTransaction pt)
		{
			// Every early return below leaves through the finally block, so the transaction is
			// marked handled on all exit paths, including exceptions.
			try
			{
				#region Addressed correctly?
				// The request must be addressed to the server JID itself. Any other target is
				// treated as malformed, and both the stream and the TCP connection are closed.
				if(!pt.Packet.To.IsServerJID())
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceWarning(TRACE_CATEGORY, MyType, "Invalidly addressed IQ sent to {0} from {1}", pt.Packet.To, pt.Packet.From);
					SessionManager.Server.HandleException(new JIDMalformedPacketException("IQ Requests must be addressed to a bare JID", pt.Packet, PacketExceptionActionTypeEnum.CloseStreamAndTCP));
					return;
				}
				#endregion

				#region Domain supports this?
				// The cast relies on the packet type chosen by the HandlesPacketOfType attribute
				// above.
				DeleteNodeItemRequest request = ((DeleteNodeItemRequest)pt.Packet);

				//
				// does the domain ask for this sort of thing?  if not, then we just exit off
				//
				if(!Gateway.GetDomainConfiguration(pt.Packet.To).EnableItemRetraction)
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Item Delete request from '{0}', due to domain '{1}' configuration", pt.Packet.From, pt.Packet.To);
					SessionManager.Server.HandleException(new FeatureNotImplementedPacketException("Item Retraction is not enabled on this domain.", request, PacketExceptionActionTypeEnum.CloseStreamAndTCP));
					return;
				}
				#endregion
				
				#region Domain supports item persistance?
				// Both domain flags must be on. A domain that allows retraction but not persistent
				// items is still rejected here, and the connection is closed.
				if(!Gateway.GetDomainConfiguration(pt.Packet.To).EnablePersistantNodeItems)
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Item Delete request from '{0}', due to domain '{1}' configuration", pt.Packet.From, pt.Packet.To);
					SessionManager.Server.HandleException(new FeatureNotImplementedPacketException("Persistant Items are not enabled on this domain.", request, PacketExceptionActionTypeEnum.CloseStreamAndTCP));
					return;
				}
				#endregion
				
				#region Find the Node
				// The root domain feeds the global-role policy checks, while the full server name
				// is used to load the node.
				string rootDomain = SessionManager.GetRootDomainName(request.To.Server);
				string domain = request.To.Server;
				Node node = NodeFactory.LoadNode(request.NodeID, domain);
				string errorMessage;
				// An unknown node ID gets an item-not-found error, and the connection is closed.
				if(node == null)
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Item Delete request from '{0}', on node '{1}' due to node not existing", pt.Packet.From, request.NodeID);
					errorMessage = string.Format("Node ID '{0}' does not exist", request.NodeID);
					SessionManager.Server.HandleException(new ItemNotFoundPacketException(errorMessage, pt.Packet, PacketExceptionActionTypeEnum.CloseStreamAndTCP));
					return;
				}
				#endregion
				
				#region Ensure NOT global outcast
				//
				// you cannot be a global outcast and delete node items
				//
				if(PubSubPolicies.IsGlobalOutcast(request.From, rootDomain, SessionManager))
				{					
					if(WTrace.TraceEnabled)						
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Item Delete request from Global Outcast '{0}'", pt.Packet.From);

					// Outcasts get an item-not-found error rather than not-authorized, and their
					// connection is closed.
					errorMessage = string.Format("Global Outcasts may not delete node items");
					SessionManager.Server.HandleException(new ItemNotFoundPacketException(errorMessage, pt.Packet, PacketExceptionActionTypeEnum.CloseStreamAndTCP));
					return;
				}
				#endregion

				#region Ensure global owner OR owner OR publisher
				// Any one of three roles grants access: global owner, global publisher or node
				// owner. Each check runs even after an earlier one passes. For example, a node
				// owner with no global role is authorized by the third check.
				bool isAuthorized = false;
				if(PubSubPolicies.IsGlobalOwner(request.From, rootDomain, SessionManager))
					isAuthorized = true;
				
				if(PubSubPolicies.IsGlobalPublisher(request.From, rootDomain, SessionManager))
					isAuthorized = true;
			
				if(node.IsJIDOwner(request.From))
					isAuthorized = true;

				if(!isAuthorized)
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Item Delete on node '{0}' from non-owner '{1}'", request.NodeID, pt.Packet.From);

					errorMessage = string.Format("Only Node Owners or Publishers may delete node items");
					// Unlike the other rejections in this handler, a failed authorization sends an
					// XML error and keeps the stream open.
					SessionManager.Server.HandleException(new NotAuthorizedPacketException(errorMessage, pt.Packet, PacketExceptionActionTypeEnum.SendXmlError));
					return;
				}
				#endregion

				#region Ensure Leaf Node
				// Only leaf nodes hold items, so collection nodes are turned away with a
				// bad-request error.
				if(!node.IsLeafNode)
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Item Delete on non-leaf node '{0}' from '{1}'", request.NodeID, pt.Packet.From);

					errorMessage = string.Format("Node items may only be deleted from Leaf nodes.");
					SessionManager.Server.HandleException(new BadRequestPacketException(errorMessage, pt.Packet, PacketExceptionActionTypeEnum.CloseStreamAndTCP));
					return;
				}
				#endregion

				#region Ensure LeafNode supports persitent items
				// The cast follows the IsLeafNode check, which has already returned for non-leaf
				// nodes.
				LeafNode leaf = (LeafNode)node;
				// This checks the node's own persistence setting, separate from the domain-wide
				// flag checked earlier. Failure answers with an error result instead of closing.
				if(!leaf.PersistItems)
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Item Delete on Leaf Node '{0}' from '{1}' due to persistant items not being configured", request.NodeID, pt.Packet.From);

					errorMessage = string.Format("Node is not configured to persistant items.");
					SessionManager.Server.HandleException(new NotAllowedPacketException(errorMessage, pt.Packet, PacketExceptionActionTypeEnum.SendErrorResult));
					return;
				}
				#endregion
				
				if(WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "Deleting {0} node item(s) on Leaf Node '{1}' from '{2}' ", request.ItemsToDelete.Count, request.NodeID, pt.Packet.From);
				// The counters grow by the number of item IDs in the request, not by a count of
				// rows that were actually deleted. For example, three IDs add 3 even if one did
				// not exist.
				NodeItemFactory.DeleteItem(leaf, request.ItemsToDelete);
				_itemsRetracted.IncrementBy(request.ItemsToDelete.Count);
				_itemsRetractedPerSecond.IncrementBy(request.ItemsToDelete.Count);

				#region Send Result
				// The result goes out before any notification, so the requester is acknowledged
				// whether or not subscribers are told.
				IQResultResponse myresponse = new IQResultResponse(request);
				// the following sends the packet
				SendAndForget(myresponse);
				#endregion

				#region Send Notification
				// Subscribers hear of retractions only when the leaf has NotifyRetract enabled.
				// They receive the same item list that was deleted.
				if(leaf.NotifyRetract == true)
				{
					NotificationItemDelete delete = new NotificationItemDelete(leaf, Gateway);
					delete.NotifySubscribers(request.ItemsToDelete);
				}
				#endregion
			}
			finally
			{
				// Marks the transaction handled whether the request succeeded, was rejected or
				// threw.
				pt.SetHandledTrueAllowFalse();
			}
		}
		
		/// <summary>
		/// Purge uses the same gate order as retract, but with narrower authorization. After the
		/// domain and node checks, its rejections send XML errors instead of closing the
		/// connection.
		/// </summary>
		[HandlesPacketOfType(typeof(DeleteAllNodeItemsRequest))]
		public void PurgeNodeItems(PacketTransaction pt)
		{
			try
			{
				#region Addressed correctly?
				if(!pt.Packet.To.IsServerJID())
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceWarning(TRACE_CATEGORY, MyType, "Invalidly addressed IQ sent to {0} from {1}", pt.Packet.To, pt.Packet.From);
					SessionManager.Server.HandleException(new JIDMalformedPacketException("IQ Requests must be addressed to a bare JID", pt.Packet, PacketExceptionActionTypeEnum.CloseStreamAndTCP));
					return;
				}
				#endregion

				#region Domain supports this?
				DeleteAllNodeItemsRequest request = ((DeleteAllNodeItemsRequest)pt.Packet);

				//
				// does the domain ask for this sort of thing?  if not, then we just exit off
				//
				if(!Gateway.GetDomainConfiguration(pt.Packet.To).EnableItemRetraction)
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Item Purge request from '{0}', due to domain '{1}' configuration", pt.Packet.From, pt.Packet.To);
					SessionManager.Server.HandleException(new FeatureNotImplementedPacketException("Item Retraction is not enabled on this domain.", request, PacketExceptionActionTypeEnum.CloseStreamAndTCP));
					return;
				}
				#endregion
				
				#region Domain supports item persistance?
				if(!Gateway.GetDomainConfiguration(pt.Packet.To).EnablePersistantNodeItems)
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Item Purge request from '{0}', due to domain '{1}' configuration", pt.Packet.From, pt.Packet.To);
					SessionManager.Server.HandleException(new FeatureNotImplementedPacketException("Persistant Items are not enabled on this domain.", request, PacketExceptionActionTypeEnum.CloseStreamAndTCP));
					return;
				}
				#endregion
				
				#region Find the Node
				string rootDomain = SessionManager.GetRootDomainName(request.To.Server);
				string domain = request.To.Server;
				Node node = NodeFactory.LoadNode(request.NodeID, domain);
				string errorMessage;
				if(node == null)
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Item Purge request from '{0}', on node '{1}' due to node not existing", pt.Packet.From, request.NodeID);
					errorMessage = string.Format("Node ID '{0}' does not exist", request.NodeID);
					SessionManager.Server.HandleException(new ItemNotFoundPacketException(errorMessage, pt.Packet, PacketExceptionActionTypeEnum.CloseStreamAndTCP));
					return;
				}
				#endregion
				
				#region Ensure NOT global outcast
				//
				// you cannot be a global outcast and alter node items
				//
				if(PubSubPolicies.IsGlobalOutcast(request.From, rootDomain, SessionManager))
				{					
					if(WTrace.TraceEnabled)						
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Item Purge request from Global Outcast '{0}'", pt.Packet.From);

					errorMessage = string.Format("Global Outcasts may not delete node items");
					// Unlike the retract path, an outcast purge attempt gets an XML error and the
					// stream stays open.
					SessionManager.Server.HandleException(new ItemNotFoundPacketException(errorMessage, pt.Packet, PacketExceptionActionTypeEnum.SendXmlError));
					return;
				}
				#endregion

				#region Ensure Owner
				//
				// you cannot be a node publisher and alter node items
				// only global owners AND node owners
				//
				bool isAuthorized = false;
				// Global publishers are left out here. Only global owners and node owners may
				// purge, although they may retract single items.
				if(PubSubPolicies.IsGlobalOwner(request.From, rootDomain, SessionManager))
					isAuthorized = true;
			
				if(node.IsJIDOwner(request.From))
					isAuthorized = true;

				if(!isAuthorized)
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Item Purge on node '{0}' from non-owner '{1}'", request.NodeID, pt.Packet.From);

					errorMessage = string.Format("Only Node Owners may delete node items");
					SessionManager.Server.HandleException(new NotAuthorizedPacketException(errorMessage, pt.Packet, PacketExceptionActionTypeEnum.SendXmlError));
					return;
				}
				#endregion

				#region Ensure Leaf Node
				if(!node.IsLeafNode)
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Item Purge on node '{0}' from user '{1}' due to incorrect node type", request.NodeID, pt.Packet.From);

					errorMessage = string.Format("Node items may only be deleted from Leaf nodes.");
					SessionManager.Server.HandleException(new BadRequestPacketException(errorMessage, pt.Packet, PacketExceptionActionTypeEnum.SendXmlError));
					return;
				}
				#endregion

				#region Ensure the node supports persitent items
				LeafNode leaf = (LeafNode)node;
				if(!leaf.PersistItems)
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Item Purge on node '{0}' from user '{1}' due to incorrect node configuration", request.NodeID, pt.Packet.From);

					errorMessage = string.Format("Node is not configured to persistant items.");
					SessionManager.Server.HandleException(new NotAllowedPacketException(errorMessage, pt.Packet, PacketExceptionActionTypeEnum.SendXmlError));
					return;
				}
				#endregion
				
				if(WTrace.TraceEnabled)
					WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "Purging all node items on Leaf Node '{0}' from '{1}' ", request.NodeID, pt.Packet.From);
				// Purging updates no performance counters, unlike item retraction.
				NodeItemFactory.DeleteAllNodeItems(leaf);

				#region Send Result
				IQResultResponse myresponse = new IQResultResponse(request);
				// the following sends the packet
				SendAndForget(myresponse);
				#endregion

				#region Send Notification
				// The purge notice is sent without checking a node setting, unlike retraction,
				// which depends on NotifyRetract.
				NotificationPurge notification = new NotificationPurge(leaf, Gateway);
				notification.NotifySubscribers();
				#endregion
			}
			finally
			{
				// Runs on every exit, as in the retract handler, so the transaction is always
				// marked handled.
				pt.SetHandledTrueAllowFalse();
			}
		}
	}
	#endregion
}
