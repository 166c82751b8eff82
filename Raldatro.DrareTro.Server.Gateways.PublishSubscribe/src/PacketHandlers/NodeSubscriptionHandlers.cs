/*
 * Handles publish-subscribe subscribe and unsubscribe IQ requests for the gateway. Both handlers
 * run the same checks in order: the request must be addressed to a server JID, the subscribing JID
 * must share the sender's bare JID, the node ID must be non-empty and the node must exist. A
 * failed check goes to SessionManager.Server.HandleException as an error response, and the handler
 * then returns. Subscribe goes further only for Open nodes, through ProcessOpenSubscription, which
 * sends the subscribe response and returns the subscription ID so the handler can push items.
 * Unsubscribe finds the subscription by JID and ID, deletes it and replies with an IQ result.
 */
using System;
using System.Xml;
using System.Xml.XPath;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.PublishSubscribe;
using Raldatro.DrareTro.Core.PublishSubscribe.IQ;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Configuration;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Data;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.PacketHandlers
{
	[Traceable(TraceLevel.Error)]
	public class NodeSubscriptionHandlers: PubSubIQHandlerBase
	{
		#region Construction
		/// <summary>
		/// The gateway goes to the base class, and the handlers reach domain configuration through
		/// Gateway.
		/// </summary>
		public NodeSubscriptionHandlers(PubSubGateway gw): base(gw)
		{
		}//constructor
		#endregion

		#region Packet Handlers
		/// <summary>
		/// The attribute routes NodeSubscribeRequest packets here, which is why the packet can
		/// later be cast to that type without a check.
		/// </summary>
		[HandlesPacketOfType(typeof(NodeSubscribeRequest))]
		public void SubscribeToNodeRequestHandler(PacketTransaction pt )
		{
			// The try/finally makes SetHandledTrueAllowFalse run on every early return below, and
			// also if a factory call throws.
			try
			{
				// Requests must target the service's server JID, not a user or resource; anything
				// else gets a jid-malformed error.
				if(!pt.Packet.To.IsServerJID())
				{
					if(WTrace.TraceEnabled)
					{
						WTrace.TraceWarning(TRACE_CATEGORY,this.MyType,"Invalidly addressed IQ sent to {0} from {1}", pt.Packet.To, pt.Packet.From);
					}
					//we'll throw an invalid packet
					SessionManager.Server.HandleException(new JIDMalformedPacketException("IQ Requests must be addressed to a bare JID", pt.Packet,PacketExceptionActionTypeEnum.ReturnAnErrorResponse));
					// HandleException reports the error but does not end the method, so each
					// rejection needs its own return.
					return;
				}

				//get the Domain to work with
				PublishSubscribeDomainConfig domainConfig = Gateway.GetDomainConfiguration(pt.Packet.To.ServerJID);

				//take a look at the packet
				NodeSubscribeRequest Request = (NodeSubscribeRequest) pt.Packet;

								
				//reject any requests to bind on a different bare JID
				if(!Request.SubscribingJID.Equals(Request.From, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource))
				{
					// The TraceEnabled guard skips the trace call, and its argument formatting,
					// when tracing is off.
					if(WTrace.TraceEnabled)
					{
						WTrace.TraceInfo(TRACE_CATEGORY,this.MyType,"Rejecting invalid subscription request from '{0}' for node '{1}'",pt.Packet.From,Request.NodeID);
					}
					//we'll refuse the request, since you cannot change your bare JID
					string errDesc = string.Format("Bare JID's for Originating Address '{0}' and requested subscription address '{1}' do not match",Request.From.ToString(),Request.SubscribingJID.ToString());
					// The comparison ignores resources: user@host/a subscribing user@host/b
					// passes, but user@host subscribing other@host is refused as not-authorized.
					SessionManager.Server.HandleException(new NotAuthorizedPacketException(errDesc, pt.Packet, PacketExceptionActionTypeEnum.ReturnAnErrorResponse));
					return;
				}

				//reject any requests that do not have valid node IDs
				string nodeID = Request.NodeID;
				// Only an exactly empty node ID is rejected here; an unknown but non-empty ID is
				// caught later, when the node fails to load.
				if(nodeID.Equals(string.Empty))
				{
					if(WTrace.TraceEnabled)
					{
						WTrace.TraceInfo(TRACE_CATEGORY,this.MyType,"Rejecting invalid subscription request from '{0}' due to unknown node id '{1}'",pt.Packet.From,nodeID);
					}
					SessionManager.Server.HandleException(new BadRequestPacketException("NodeID is required on all PubSub Subscription Requests", pt.Packet, PacketExceptionActionTypeEnum.ReturnAnErrorResponse));
					return;
				}

                // The server part of the To address scopes the node lookup, so the same node ID in
                // two domains loads different nodes.
                string domain = pt.Packet.To.Server;
                string pubSubDomain = SessionManager.GetRootDomainName(domain);
                

				//get the node
				Node node = NodeFactory.LoadNode(nodeID, domain);

				//throw an exception if the node does not exist
				if(node == null)
				{
					// A node missing from this domain yields item-not-found with the requested ID
					// in the message.
					SessionManager.Server.HandleException(new ItemNotFoundPacketException(string.Format("Unknown Node ID '{0}'", nodeID), pt.Packet, PacketExceptionActionTypeEnum.ReturnAnErrorResponse));
					return;
				}

				//reject any requests that are configured via the node not to accept Subscriptions
				if(!node.AllowSubscriptions)
				{
					if(WTrace.TraceEnabled)
					{
						WTrace.TraceInfo(TRACE_CATEGORY,this.MyType,"Rejecting invalid subscription request from '{0}' due to node '{1}' not being configured for subscriptions",pt.Packet.From,Request.NodeID);
					}
					// This check runs before any affiliate or subscription data is loaded, so a
					// closed node costs only the node load.
					SessionManager.Server.HandleException(new BadRequestPacketException("Node is configured to disallow subscriptions", pt.Packet, PacketExceptionActionTypeEnum.ReturnAnErrorResponse));
					return;
				}

				//get the affiliate from the request
				Affiliate reqAffil = AffiliateFactory.GetCreateAffiliate( Request.SubscribingJID );

				//load up all the metadata
				AffiliationCollection affilCol = AffiliationFactory.GetAffiliationsForNode( node.BaseNodeRecID );
				// Affiliations and subscriptions are loaded by the node's record ID, not by its
				// string node ID.
				SubscriptionCollection subCol = SubscriptionFactory.GetSubscriptionsForNode( node.BaseNodeRecID );

				// MetaNode bundles everything ProcessOpenSubscription needs. That includes the
				// requesting affiliate, which GetCreateAffiliate has already fetched or created,
				// even if the subscription model below then rejects the request.
				MetaNode mn = new MetaNode( node, reqAffil, affilCol, domainConfig, Gateway.Configuration, subCol );

				// Only the Open model leads to a subscription. Authorize and any unlisted model
				// return feature-not-implemented, and WhiteListed returns bad-request.
				switch(node.SubscriptionModel)
				{
					case PubSubNodeSubscriptionModelEnum.Authorize:
						SessionManager.Server.HandleException( new FeatureNotImplementedPacketException("Not Supported",pt.Packet,PacketExceptionActionTypeEnum.ReturnAnErrorResponse) );
						return;
					case PubSubNodeSubscriptionModelEnum.Open:
						if(WTrace.TraceEnabled)
						{
							WTrace.TraceVerbose(TRACE_CATEGORY,this.MyType,"Processing subscription request from '{0}' on node '{1}'",pt.Packet.From,Request.NodeID);
						}
                        // An empty result means the subscriber was refused as an outcast and the
                        // error has already been sent. A non-empty result means a subscribe
                        // response has already gone out.
                        string subscriptionId = ProcessOpenSubscription(Request, mn);

                        // Items are pushed only when all three hold: a subscription was granted,
                        // the node has SendItemSubscribe set, and it is a leaf node.
                        if (!string.IsNullOrEmpty(subscriptionId) && mn.Node.SendItemSubscribe && mn.Node.IsLeafNode)
                        {

                            LeafNode leafNode = (LeafNode)mn.Node;
                            if (leafNode != null)
                            {
                                // retrieve the items for the node
                                PubSubItemCollection itemCol = null;
                                // The items are loaded from the leaf node with 1 as the second
                                // argument to LoadItems.
                                itemCol = NodeItemFactory.LoadItems(leafNode, 1);

                                // The items message carries the new subscription ID and swaps the
                                // request's addresses, so it goes back to the requester from the
                                // service address. It follows the subscribe response that
                                // ProcessOpenSubscription already sent.
                                GetNodeItemsResponse subscriptionResponse = new GetNodeItemsResponse(itemCol);
                                subscriptionResponse.SubscriptionId = subscriptionId;
                                subscriptionResponse.To = Request.From;
                                subscriptionResponse.From = Request.To;

                                this.SendAndForget(subscriptionResponse);
                            }
                        }
                        // break, not return, but nothing follows the switch, so control goes
                        // straight to the finally block.
                        break;
					case PubSubNodeSubscriptionModelEnum.WhiteListed:
						SessionManager.Server.HandleException( new BadRequestPacketException("Node is setup for WhiteListed Subscriptions",pt.Packet, PacketExceptionActionTypeEnum.ReturnAnErrorResponse) );
						return;
					default:
						SessionManager.Server.HandleException( new FeatureNotImplementedPacketException("",pt.Packet, PacketExceptionActionTypeEnum.ReturnAnErrorResponse) );
						return;
				}//switch(policy)
			}
			finally
			{
				// This runs on every exit path above, whether the request succeeded, was rejected,
				// or threw.
				pt.SetHandledTrueAllowFalse();
			}
		}//SubscribeToNodeRequestHandler
        
        /// <summary>
        /// Runs the same address, bare-JID and node-ID checks as subscribe, then also requires a
        /// subscription ID, because one JID may hold several subscriptions to a node.
        /// </summary>
        [HandlesPacketOfType(typeof(NodeUnSubscribeRequest))]
        public void UnsubscribeFromNodeRequestHandler(PacketTransaction pt)
        {
            try
            {
                if (!pt.Packet.To.IsServerJID())
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceWarning(TRACE_CATEGORY, this.MyType, "Invalidly addressed IQ sent to {0} from {1}", pt.Packet.To, pt.Packet.From);
                    }
                    //we'll throw an invalid packet
                    SessionManager.Server.HandleException(new JIDMalformedPacketException("IQ Requests must be addressed to a bare JID", pt.Packet, PacketExceptionActionTypeEnum.ReturnAnErrorResponse));
                    return;
                }

                // The server part of To scopes the node lookup, as in the subscribe handler.
                string domain = pt.Packet.To.Server;
                string pubSubDomain = SessionManager.GetRootDomainName(domain);

                //get the Domain to work with
                PublishSubscribeDomainConfig domainConfig = Gateway.GetDomainConfiguration(pt.Packet.To.ServerJID);

                

                //take a look at the packet
                NodeUnSubscribeRequest Request = (NodeUnSubscribeRequest)pt.Packet;


                //reject any requests to bind on a different bare JID
                if (!Request.SubscribingJID.Equals(Request.From, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource))
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceInfo(TRACE_CATEGORY, this.MyType, "Rejecting invalid unsubscribe request from '{0}' for node '{1}' due to mismatching JIDs", pt.Packet.From, Request.NodeID);
                    }
                    //we'll refuse the request, since you cannot change your bare JID
                    string errDesc = string.Format("Bare JID's for Originating Address '{0}' and requested subscription address '{1}' do not match", Request.From.ToString(), Request.SubscribingJID.ToString());
                    // Unsubscribing for another bare JID is refused, so one account cannot remove
                    // another account's subscriptions.
                    SessionManager.Server.HandleException(new NotAuthorizedPacketException(errDesc, pt.Packet, PacketExceptionActionTypeEnum.ReturnAnErrorResponse));
                    return;
                }


                //reject any requests that do not have valid node IDs
                string nodeID = Request.NodeID;
                if (nodeID.Equals(string.Empty))
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceInfo(TRACE_CATEGORY, this.MyType, "Rejecting invalid unsubscribe request from '{0}' due to unknown node '{1}'", pt.Packet.From, Request.NodeID);
                    }
                    // An empty node ID gets bad-request before any data is loaded.
                    SessionManager.Server.HandleException(new BadRequestPacketException("NodeID is required.", pt.Packet, PacketExceptionActionTypeEnum.ReturnAnErrorResponse));
                    return;
                }

                //reject any requests that don't have a subscription ID
                if (Request.SubscriptionId == null || Request.SubscriptionId.Equals(string.Empty))
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceInfo(TRACE_CATEGORY, this.MyType, "Rejecting invalid unsubscribe request from '{0}' for node '{1}' due to missing subscription Id", pt.Packet.From, Request.NodeID);
                    }
                    string errDesc = string.Format("Subscription Id Required");
                    SessionManager.Server.HandleException(new NotAcceptablePacketException(errDesc, pt.Packet, PacketExceptionActionTypeEnum.ReturnAnErrorResponse));
                    return;
                }

                //get the node
                Node node = NodeFactory.LoadNode(nodeID, domain);

                //throw an exception if the node does not exist
                if (node == null)
                {
                    // The unsubscribe path traces the unknown node, while the subscribe path
                    // reports it without a trace.
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceInfo(TRACE_CATEGORY, this.MyType, "Rejecting invalid unsubscribe request from '{0}' for unknown node '{1}'", pt.Packet.From, Request.NodeID);
                    }
                    string errDesc = string.Format("Unknown Node ID '{0}'", nodeID);
                    SessionManager.Server.HandleException(new ItemNotFoundPacketException(errDesc, pt.Packet, PacketExceptionActionTypeEnum.ReturnAnErrorResponse));
                    return;
                }

                SubscriptionCollection subCol = SubscriptionFactory.GetSubscriptionsForNode(node.BaseNodeRecID);
                // The lookup needs both the subscribing JID and the subscription ID to match, so a
                // valid ID belonging to another JID still counts as not subscribed.
                Subscription sub = subCol.Item(Request.SubscribingJID, Request.SubscriptionId);
                if (sub == null)
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceInfo(TRACE_CATEGORY, this.MyType, "Rejecting invalid unsubscribe request from '{0}' on node '{1}' due to subscription Id mismatches", pt.Packet.From, Request.NodeID);
                    }
                    // The not-subscribed element is built in its own XmlDocument only to serve as
                    // the application-specific error condition carried inside the
                    // unexpected-request error.
                    XmlDocument doc = new XmlDocument();
                    XmlElement appErrorElm = doc.CreateElement("not-subscribed", "http://jabber.org/protocol/pubsub#errors");
                    string errDesc = string.Format("The JID '{0}' is not subscribed to node '{1}' with subscription Id '{2}'", Request.SubscribingJID,
                        Request.NodeID, Request.SubscriptionId);
                    UnexpectedRequestPacketException upe = new UnexpectedRequestPacketException(errDesc, pt.Packet, appErrorElm, PacketExceptionActionTypeEnum.ReturnAnErrorResponse);
                    SessionManager.Server.HandleException(upe);
                    return;
                }

                //handle the unsubscription
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(TRACE_CATEGORY, this.MyType, "Deleting Node Subscription '{0}' for node '{1}' with subid '{2}'", pt.Packet.From, Request.NodeID, sub.SubscriptionID);
                }
                // The delete uses the subscription's record ID, found by the lookup above, not the
                // client-supplied subscription ID string.
                NodeSubscriptions.DeleteNodeSubscription(sub.SubscriptionRecID);

                //send the response
                IQResultResponse response = new IQResultResponse(Request);
                // On success the reply is an empty IQ result built from the request.
                this.SendAndForget(response);
            }
            finally
            {
                pt.SetHandledTrueAllowFalse();
            }
        }//UnsubscribeFromNodeRequestHandler
		#endregion

		#region Handling Routines
        /// <summary>
        /// Decides the subscription for an Open node, sends the NodeSubscribeResponse itself, and
        /// returns the subscription ID. It returns an empty string only when an outcast is refused,
        /// after the error has been sent.
        /// </summary>
        private string ProcessOpenSubscription(NodeSubscribeRequest subscribeRequest, MetaNode mn)
		{
            Affiliation affil = null;
			// affil stays null when the requester has no affiliation with the node; the response
			// below then reports Member.
			if( mn.NodeAffiliations.ContainsAffiliationForAffiliate( mn.OriginatingAffiliate ) )
			{
                affil = mn.NodeAffiliations.Item(mn.OriginatingAffiliate);
                // Only Outcast blocks subscribing; every other stored affiliation type goes on to
                // the subscription step.
                if (affil.AffiliationType == PubSubNodeAffiliationsEnum.Outcast)
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceInfo(TRACE_CATEGORY, this.MyType, "Rejecting Node Subscription delete from '{0}' for node '{1}' due to user being an outcast", mn.OriginatingAffiliate.JID, subscribeRequest.NodeID);
                    }
                    // we are an outcast on the node... don't let us do anything
                    SessionManager.Server.HandleException(new NotAuthorizedPacketException("You are forbidden to subscribe to this node", subscribeRequest, PacketExceptionActionTypeEnum.ReturnAnErrorResponse));

                    // no need to pass back a subscription ID.... we ain't going to give one
                    return string.Empty;
                }
			}

			// There are three cases. If the requester is already subscribed and the domain allows
			// multiple subscriptions, a second subscription is created. If multiple subscriptions
			// are not allowed, the existing one is reused and its ID returned, so repeating a
			// request does not duplicate it. If the requester has no subscription yet, a new one
			// is created.
			Subscription sub = null;
			//check to see if the requestor is already subscribed
			if( mn.NodeSubscriptions.Contains( mn.OriginatingAffiliate ) )
			{
				//check if the domain configuration allows multiple subscriptions...if so, create a new one
				if( mn.DomainConfig.MultipleSubscriptionsEnabled )
				{
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceVerbose(TRACE_CATEGORY, this.MyType, "Creating additional subscription from '{0}' for node '{1}'", mn.OriginatingAffiliate.JID, subscribeRequest.NodeID);
                    }
					//create a new subscription.
					sub = SubscriptionFactory.CreateNewSubscription( mn.Node.BaseNodeRecID, 
						mn.OriginatingAffiliate, PubSubSubscriptionStatesEnum.Subscribed);
					// Adding the new subscription keeps the MetaNode's collection in step with the
					// subscription just created.
					mn.NodeSubscriptions.Add(sub);
				}
				else //otherwise use the existing
				{
					// The request is answered with the existing subscription's data, and no new
					// record is created.
					sub = mn.NodeSubscriptions.Item( mn.OriginatingAffiliate );
				}
			}
			else//otherwise , create a new one.
			{
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(TRACE_CATEGORY, this.MyType, "Creating new subscription from '{0}' for node '{1}'", mn.OriginatingAffiliate.JID, subscribeRequest.NodeID);
                }
				//create a new subscription.
				sub = SubscriptionFactory.CreateNewSubscription( mn.Node.BaseNodeRecID, 
					mn.OriginatingAffiliate,PubSubSubscriptionStatesEnum.Subscribed );
				// New subscriptions start in the Subscribed state, since Open nodes need no
				// approval.
				mn.NodeSubscriptions.Add(sub);
			}
			
			// and send back the response packet
			NodeSubscribeResponse response = new NodeSubscribeResponse(subscribeRequest);
            // The response echoes the node ID and the chosen subscription's type.
            response.Affiliation.NodeID = mn.Node.NodeID;
            response.Affiliation.Subscription = sub.SubscriptionType;

            if (affil == null)
            {
                // A requester with no stored affiliation is reported as Member; a stored one is
                // reported as is.
                response.Affiliation.Affiliation = PubSubNodeAffiliationsEnum.Member;
            }
            else
            {
                response.Affiliation.Affiliation = affil.AffiliationType;
            }

            response.Affiliation.SubscriptionId = sub.SubscriptionID;
            // The response's JID comes from the subscription record rather than from the request.
            response.Affiliation.JID = sub.JID;

			this.SendAndForget(response);

			// The caller uses this ID to tag any item push sent after the response.
			return sub.SubscriptionID;
		}//ProcessOpenSubscription
		#endregion
	}//class NodeSubscriptionHandlers
}
