/*
 * Handles pubsub node deletion requests with two handlers: one receives DeleteNodeAsOwnerRequest
 * packets and the other DeleteNodeRequest packets. Both run the same checks in the same order: the
 * address must be the server, the domain must allow deletion, the node must exist in the addressed
 * subdomain, the sender must not be a global outcast, and the sender must be a global owner or a
 * node owner. A request that passes is deleted through NodeFactory, answered with an IQ result,
 * and its subscribers are notified when the node's NotifyDelete is set. Each rejection hands a
 * packet exception to SessionManager.Server.HandleException and returns at once.
 */
using System;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.Trace;

using Raldatro.DrareTro.Core;

using Raldatro.DrareTro.Server.Gateways.PublishSubscribe;

using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.PublishSubscribe.IQ;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities;
using System.Data.SqlClient;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Server.Gateways;
using Raldatro.DrareTro.Core.PublishSubscribe;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.PacketHandlers
{
    /// <summary>
    /// Packet handlers for node deletion requests
    /// </summary>
    [Traceable(TraceLevel.Error)]
    public class DeleteNodeHandlers : PubSubIQHandlerBase
    {

        /// <summary>
        /// Constructos
        /// </summary>
        /// <param name="gw"></param>
        public DeleteNodeHandlers(PubSubGateway gw)
            :
            base(gw)
        {
            // Both counters are looked up by name from the shared PubSubPerformanceMonitors
            // instance. Only the running total is set to zero, so it starts from zero each time
            // this handler set is constructed.
            _totalNodesDeleted = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Nodes Deleted");
            _totalNodesDeletedPerSecond = PubSubPerformanceMonitors.Instance.GetPerformanceCounter("Nodes Deleted / Sec");
            _totalNodesDeleted.RawValue = 0;
        }

        /// <summary>
        /// Counter handles fetched once in the constructor and shared by both handlers.
        /// </summary>
        SafePerformanceCounter _totalNodesDeleted;
        SafePerformanceCounter _totalNodesDeletedPerSecond;

        /// <summary>
        /// Handler for delete node requests as OWNER (Contains and IQ w/Pubsub w/Delete)
        /// XEP-0060 Version 1.13, Section 8.4
        /// </summary>
        /// <param name="pt"></param>
        [HandlesPacketOfType(typeof(DeleteNodeAsOwnerRequest))]
        public void DeleteRequestHandler(PacketTransaction pt)
        {
            // The try/finally marks the transaction handled on every path, including each early
            // return after a rejection and any exception thrown by the checks or the deletion.
            try
            {
                // The IQ must be addressed to the server JID rather than to a user. Otherwise it
                // is rejected as malformed and the session close action is requested.
                if (!pt.Packet.To.IsServerJID())
                {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceWarning(TRACE_CATEGORY, MyType, "Invalidly addressed IQ sent to {0} from {1}", pt.Packet.To, pt.Packet.From);
                    SessionManager.Server.HandleException(new JIDMalformedPacketException("IQ Requests must be addressed to a bare JID", pt.Packet, PacketExceptionActionTypeEnum.CloseSession));
                    return;
                }

                // The HandlesPacketOfType attribute routes DeleteNodeAsOwnerRequest packets to
                // this method, so the cast matches the dispatched type.
                DeleteNodeAsOwnerRequest delReq = (DeleteNodeAsOwnerRequest)pt.Packet;

                // we only do this on pubsub domains
                if (!Gateway.GetDomainConfiguration(pt.Packet.To).NodeDeletionEnabled)
                {
                    // Reaching here means the configuration for the addressed domain has
                    // NodeDeletionEnabled off. The request is refused before any node lookup or
                    // permission check.
                    if (WTrace.TraceEnabled)
                        WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Delete request from '{0}', due to domain '{1}' configuration", pt.Packet.From, pt.Packet.To);
                    SessionManager.Server.HandleException(new NotAcceptablePacketException("Deletion of Nodes is not enabled on this domain.", delReq, PacketExceptionActionTypeEnum.CloseSession));
                    return;
                }

                // The root domain is used only by the global outcast and global owner policy
                // checks. The node itself is looked up under the full addressed server name.
                string rootDomain = SessionManager.GetRootDomainName(delReq.To.Server);
                string subDomain = delReq.To.Server;


                // A null result means no node with this ID exists in the subdomain. It is reported
                // as item-not-found and a session close is requested.
                Node node = NodeFactory.LoadNode(delReq.NodeID, subDomain);
                if (node == null)
                {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Delete request from '{0}', due to non-existant node name '{1}'", pt.Packet.From, delReq.NodeID);
                    string genericErr = string.Format("Node ID '{0}' does not exist", delReq.NodeID);
                    SessionManager.Server.HandleException(new ItemNotFoundPacketException(genericErr, pt.Packet, PacketExceptionActionTypeEnum.CloseSession));
                    return;
                }

                string errStr;

                // disabled for global outcasts
                if (PubSubPolicies.IsGlobalOutcast(delReq.From, rootDomain, SessionManager))
                {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Delete Node Node request from Global Outcast '{0}', on domain '{1}' for node '{2}'", pt.Packet.From, pt.Packet.To, delReq.NodeID);

                    // The outcast check runs before the ownership check, so a global outcast is
                    // refused even if it owns the node. The refusal is reported as item-not-found,
                    // with no close action passed.
                    errStr = string.Format("Global Outcasts may not delete nodes");
                    SessionManager.Server.HandleException(new ItemNotFoundPacketException(errStr, pt.Packet));
                    return;
                }

                // Either global ownership on the root domain or owner status on this node is
                // enough. Both checks run, and either one can set the flag.
                bool deleteOK = false;
                if (PubSubPolicies.IsGlobalOwner(delReq.From, rootDomain, SessionManager))
                    deleteOK = true;
                if (node.IsJIDOwner(delReq.From))
                    deleteOK = true;


                if (!deleteOK)
                {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Delete Node from non-owner '{0}', on domain '{1}' for node '{2}'", pt.Packet.From, pt.Packet.To, delReq.NodeID);

                    // A non-owner gets not-authorized, and unlike the earlier address, domain and
                    // lookup failures no close action is passed.
                    errStr = string.Format("Only Node Owners may delete a node");
                    SessionManager.Server.HandleException(new NotAuthorizedPacketException(errStr, pt.Packet));
                    return;
                }

                if (WTrace.TraceEnabled)
                    WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "Deleting Node '{0}', on domain '{1}' by user '{2}'", delReq.NodeID, delReq.To, delReq.From);

                // The node is removed before the reply is sent and before subscribers are
                // notified. The in-memory node object is kept for the notification below.
                NodeFactory.DeleteNode(node);

                // The result echoes the request so the requester can match it, and it is sent
                // without waiting for any response.
                IQResultResponse iqReply = new IQResultResponse(delReq);
                SendAndForget(iqReply);

                // Notification depends on the node's own NotifyDelete setting.
                // NotificationNodeDelete is built from the node object that was loaded before the
                // deletion.
                if (node.NotifyDelete)
                {
                    // send all the subscribers a delete node notice
                    NotificationNodeDelete notify = new NotificationNodeDelete(node, Gateway);
                    notify.NotifySubscribers();
                }

            }
            finally
            {
                pt.SetHandledTrueAllowFalse();
            }
        }

        /// <summary>
        /// Handler for delete node requests (Contains an IQ w/Pubsub w/Delete)
        /// XEP-0060 Version 1.13, Section 8.4
        /// </summary>
        /// <param name="pt"></param>
        [HandlesPacketOfType(typeof(DeleteNodeRequest))]
        public void DeleteRequestAsOwnerHandler(PacketTransaction pt)
        {
            // Same sequence and responses as the handler above, applied to DeleteNodeRequest
            // packets, with identical rejection kinds and close actions.
            try
            {
                if (!pt.Packet.To.IsServerJID())
                {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceWarning(TRACE_CATEGORY, MyType, "Invalidly addressed IQ sent to {0} from {1}", pt.Packet.To, pt.Packet.From);
                    SessionManager.Server.HandleException(new JIDMalformedPacketException("IQ Requests must be addressed to a bare JID", pt.Packet, PacketExceptionActionTypeEnum.CloseSession));
                    return;
                }

                // The routing attribute sends DeleteNodeRequest packets here, which this cast
                // relies on.
                DeleteNodeRequest delReq = (DeleteNodeRequest)pt.Packet;

                // we only do this on pubsub domains
                if (!Gateway.GetDomainConfiguration(pt.Packet.To).NodeDeletionEnabled)
                {
                    // Deletion is disabled for the addressed domain, so the request is refused
                    // before the node is loaded.
                    if (WTrace.TraceEnabled)
                        WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Delete request from '{0}', due to domain '{1}' configuration", pt.Packet.From, pt.Packet.To);
                    SessionManager.Server.HandleException(new NotAcceptablePacketException("Deletion of Nodes is not enabled on this domain.", delReq, PacketExceptionActionTypeEnum.CloseSession));
                    return;
                }

                // The root domain drives the global policy checks, while the node lookup uses the
                // full subdomain.
                string rootDomain = SessionManager.GetRootDomainName(delReq.To.Server);
                string subDomain = delReq.To.Server;


                // As above, a null node means the ID is unknown within this subdomain.
                Node node = NodeFactory.LoadNode(delReq.NodeID, subDomain);
                if (node == null)
                {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Node Delete request from '{0}', due to non-existant node name '{1}'", pt.Packet.From, delReq.NodeID);
                    string genericErr = string.Format("Node ID '{0}' does not exist", delReq.NodeID);
                    SessionManager.Server.HandleException(new ItemNotFoundPacketException(genericErr, pt.Packet, PacketExceptionActionTypeEnum.CloseSession));
                    return;
                }

                string errStr;

                // disabled for global outcasts
                if (PubSubPolicies.IsGlobalOutcast(delReq.From, rootDomain, SessionManager))
                {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Delete Node Node request from Global Outcast '{0}', on domain '{1}' for node '{2}'", pt.Packet.From, pt.Packet.To, delReq.NodeID);

                    // Global outcasts are refused before ownership is considered, using
                    // item-not-found.
                    errStr = string.Format("Global Outcasts may not delete nodes");
                    SessionManager.Server.HandleException(new ItemNotFoundPacketException(errStr, pt.Packet));
                    return;
                }

                // Global owner or node owner each grant permission independently.
                bool deleteOK = false;
                if (PubSubPolicies.IsGlobalOwner(delReq.From, rootDomain, SessionManager))
                    deleteOK = true;
                if (node.IsJIDOwner(delReq.From))
                    deleteOK = true;


                if (!deleteOK)
                {
                    if (WTrace.TraceEnabled)
                        WTrace.TraceInfo(TRACE_CATEGORY, MyType, "Rejecting Delete Node from non-owner '{0}', on domain '{1}' for node '{2}'", pt.Packet.From, pt.Packet.To, delReq.NodeID);

                    errStr = string.Format("Only Node Owners may delete a node");
                    SessionManager.Server.HandleException(new NotAuthorizedPacketException(errStr, pt.Packet));
                    return;
                }

                if (WTrace.TraceEnabled)
                    WTrace.TraceVerbose(TRACE_CATEGORY, MyType, "Deleting Node '{0}', on domain '{1}' by user '{2}'", delReq.NodeID, delReq.To, delReq.From);

                // The delete happens before the reply, so a failure here throws before any result
                // is sent, and the finally still marks the transaction handled.
                NodeFactory.DeleteNode(node);

                SendAndForget(new IQResultResponse(delReq));

                // Subscribers are told of the deletion only when the node was configured with
                // NotifyDelete.
                if (node.NotifyDelete)
                {
                    // send all the subscribers a delete node notice
                    NotificationNodeDelete notify = new NotificationNodeDelete(node, Gateway);
                    notify.NotifySubscribers();
                }

            }
            finally
            {
                pt.SetHandledTrueAllowFalse();
            }
        }



    }
}
