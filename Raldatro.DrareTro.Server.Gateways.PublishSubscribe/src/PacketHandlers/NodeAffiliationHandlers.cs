/*
 * Handles two publish-subscribe IQ requests: listing a node's affiliations and subscriptions, and
 * changing one entity's affiliation or subscription. Both handlers pass through the same gates in
 * order: the request must be addressed to a server JID, the domain's EnableAffiliationRetrieval
 * flag must be on, the node must load, and the sender must be a global owner or hold an Owner
 * affiliation on the node. Each failed gate reports a packet exception through
 * SessionManager.Server.HandleException and returns without a reply. Both handlers mark the
 * transaction handled in a finally block, so every early return and every thrown exception still
 * reaches SetHandledTrueAllowFalse.
 */
#region Using Directives

using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Core.PublishSubscribe;
using Raldatro.DrareTro.Server.Gateways.PublishSubscribe.Entities;

using Raldatro.Trace;
#endregion


namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe.PacketHandlers
{
    [Traceable(TraceLevel.Verbose)]
    public class NodeAffiliationHandlers : PubSubIQHandlerBase
    {
        #region Constructor(s)

        public NodeAffiliationHandlers(PubSubGateway gw) : base(gw)
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// The attribute routes GetAffiliationsForNodeRequest packets here, and the cast below
        /// depends on that routing.
        /// </summary>
        [HandlesPacketOfType(typeof(Raldatro.DrareTro.Core.PublishSubscribe.IQ.GetAffiliationsForNodeRequest))]
        public void GetNodeAffiliationRequestHandler(PacketTransaction pt)
        {
            // The try/finally makes SetHandledTrueAllowFalse run after each of the several early
            // returns below.
            try
            {
                //MUST be true,
                if (!pt.Packet.To.IsServerJID())
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceWarning(TRACE_CATEGORY, MyType, "Invalidly addressed IQ sent to {0} from {1}",
                         pt.Packet.To, pt.Packet.From);
                    }

                    // Only the error is reported, with a Log action, and nothing further is sent
                    // from this handler.
                    SessionManager.Server.HandleException(
                        new JIDMalformedPacketException("IQ Requests must be addressed to a bare JID",
                        pt.Packet, PacketExceptionActionTypeEnum.Log));

                    return;
                }

                // If a packet of another type reached this method, this cast would throw
                // InvalidCastException, and the finally block would still mark the packet handled.
                Raldatro.DrareTro.Core.PublishSubscribe.IQ.GetAffiliationsForNodeRequest ar =
                    (Raldatro.DrareTro.Core.PublishSubscribe.IQ.GetAffiliationsForNodeRequest)pt.Packet;

                //If Affiliation Getting is administratively off
                if (!Gateway.GetDomainConfiguration(ar.To.ServerJID).EnableAffiliationRetrieval)
                {
                    //Trace if we need to...
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceInfo(TRACE_CATEGORY, MyType,
                            "Rejecting affiliation request from '{0}', due to domain '{1}' configuration", pt.Packet.From, pt.Packet.To);
                    }

                    XMPPException exc = new FeatureNotImplementedPacketException("Node Affiliation Retrieval is not enabled.",
                        pt.Packet, PacketExceptionActionTypeEnum.Log);

                    //Notify Stream of Exception.
                    SessionManager.Server.HandleException(exc);

                    //Stop Processing.
                    return;
                }

                //Get Node Parent's Domain.
                string domainName = SessionManager.GetRootDomainName(ar.To.Server);
                // The node is loaded from the exact addressed server domain, while ownership is
                // checked against the root domain name derived from it.
                string nodeDomain = ar.To.Server;

                // A null result means no node with this ID exists in that domain.
                Node n = NodeFactory.LoadNode(ar.NodeID, nodeDomain);

                if (n == null)
                {
                    //Trace if we need to...
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceInfo(TRACE_CATEGORY, MyType,
                            "Rejecting Affiliation Retrieval from '{0}', due to unknown node ID '{1}' configuration", pt.Packet.From, ar.NodeID);
                    }
                    string message = String.Format("Node ID '{0}' does not exist", ar.NodeID);

                    //Notify Stream of Exception -- No Existing Handler/Node.
                    SessionManager.Server.HandleException(
                            new ItemNotFoundPacketException(message, pt.Packet, PacketExceptionActionTypeEnum.Log));

                    return;
                }

                // isOwner becomes true either through the global-owner check or through an Owner
                // affiliation matched in the loop below.
                bool isOwner = false;

                //If Sender is Root Domain Owner ALWAYS ok.
                if (PubSubPolicies.IsGlobalOwner(ar.From, domainName, SessionManager))
                {
                    isOwner = true;
                }

                #region Build Affiliation List
                Raldatro.DrareTro.Core.PublishSubscribe.IQ.GetAffiliationsForNodeResponse resp =
                        new Raldatro.DrareTro.Core.PublishSubscribe.IQ.GetAffiliationsForNodeResponse(ar);

                // The loop does two jobs at once: it copies every affiliation into the response
                // and detects whether the sender owns the node. The response is therefore built
                // before the permission check and is discarded when that check fails.
                Raldatro.DrareTro.Core.PublishSubscribe.IQ.AffiliatedEntity aEnt;
                //Add Affiliations into Affiliated Entities
                foreach (Affiliation entAff in n.Affiliations)
                {
                    //If the User is an Owner, then OK.
                    if (entAff.Affiliate.JID.Equals(ar.From, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource) &&
                       (entAff.AffiliationType == PubSubNodeAffiliationsEnum.Owner))
                    {
                        isOwner = true;
                    }

                    aEnt = new Raldatro.DrareTro.Core.PublishSubscribe.IQ.AffiliatedEntity();

                    aEnt.Affiliation = entAff.AffiliationType;
                    aEnt.HasAffiliation = true;
                    aEnt.JID = entAff.Affiliate.JID.CloneAsJID();

                    resp.AffiliatedEntities.Add(aEnt);
                }

                // For a non-owner, the partly built response is dropped and Forbidden is reported.
                // Unlike the earlier errors, this exception is built from the request alone,
                // without an action type.
                if (!isOwner)
                {
                    //Trace if we need to...
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceInfo(TRACE_CATEGORY, MyType,
                        "Rejecting Affiliation Retrieval from '{0}', on node '{1}' due to security.", pt.Packet.From,
                        ar.NodeID);
                    }

                    SessionManager.Server.HandleException(new ForbiddenPacketException
                        ("You do not have permission to enumerate affilaitions for this node.", ar));
                    return;
                }

                //Add Subscriptions into Affiliated Entities
                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(TRACE_CATEGORY, MyType,
                        "Building Affiliated Enties list for node '{0}'", ar.NodeID);
                }

                Raldatro.DrareTro.Core.PublishSubscribe.IQ.AffiliatedEntity newEnt;
                // Subscriptions are merged into the entries built from affiliations. For example,
                // suppose owner a@x has subscriptions s1 and s2. The s1 fills in the Owner entry,
                // and s2 finds an entry that already holds a subscription, so a clone carrying s2
                // is added, giving two entries for a@x.
                foreach (Subscription s in n.Subscriptions)
                {
                    //Already added via affiliation.
                    if (resp.AffiliatedEntities.Contains(s.JID.BareJID))
                    {
                        Raldatro.DrareTro.Core.PublishSubscribe.IQ.AffiliatedEntity aff = resp.AffiliatedEntities.Item(s.JID);

                        // Only the first subscription fills in an existing entry. Any later
                        // subscription for the same bare JID adds a separate cloned entry, keeping
                        // the affiliation and carrying its own subscription ID.
                        if(aff.HasSubscription == false)
                        {
                            aff.HasSubscription = true;
                            aff.SubscriptionId = s.SubscriptionID;
                            aff.Subscription = s.SubscriptionType;
                        }
                        else //two diff JIDs with diff resources and diff subIDs
                        {
                            newEnt = aff.CloneAsAffiliatedEntity();
                            newEnt.HasSubscription = true;
                            newEnt.SubscriptionId = s.SubscriptionID;
                            newEnt.Subscription = s.SubscriptionType;
                            resp.AffiliatedEntities.Add(newEnt);
                        }
                    }
                    else
                    {
                        // A JID that only has a subscription gets an entry with Affiliation None
                        // and HasAffiliation false, and its JID is reduced to the bare JID. A
                        // second subscription for the same JID then matches this entry and is
                        // cloned as above.
                        Raldatro.DrareTro.Core.PublishSubscribe.IQ.AffiliatedEntity newAffEnt = new Raldatro.DrareTro.Core.PublishSubscribe.IQ.AffiliatedEntity();
                        //Subscription only == No Affiliation
                        newAffEnt.Affiliation = PubSubNodeAffiliationsEnum.None;
                        newAffEnt.HasAffiliation = false;

                        newAffEnt.HasSubscription = true;
                        newAffEnt.SubscriptionId = s.SubscriptionID;
                        newAffEnt.Subscription = s.SubscriptionType;
                        newAffEnt.JID = s.JID.BareJID.CloneAsJID();
                        resp.AffiliatedEntities.Add(newAffEnt);
                    }
                }
                #endregion


                // The built response is sent without waiting for any reply.
                SendAndForget(resp);
            }
            finally
            {
                //We handled it..
                pt.SetHandledTrueAllowFalse();
            }
        }

        /// <summary>
        /// The attribute routes SetAffiliationsForNodeRequest packets here.
        /// </summary>
        [HandlesPacketOfType(typeof(Raldatro.DrareTro.Core.PublishSubscribe.IQ.SetAffiliationsForNodeRequest))]
        public void SetNodeAffiliationRequestHandler(PacketTransaction pt)
        {
            try
            {
                //MUST be true,
                if (!pt.Packet.To.IsServerJID())
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceWarning(TRACE_CATEGORY, MyType, "Invalidly addressed IQ sent to {0} from {1}",
                         pt.Packet.To, pt.Packet.From);
                    }

                    SessionManager.Server.HandleException(
                        new JIDMalformedPacketException("IQ Requests must be addressed to a bare JID",
                        pt.Packet, PacketExceptionActionTypeEnum.Log));

                    return;
                }

                Raldatro.DrareTro.Core.PublishSubscribe.IQ.SetAffiliationsForNodeRequest ar =
                    (Raldatro.DrareTro.Core.PublishSubscribe.IQ.SetAffiliationsForNodeRequest)pt.Packet;

                //If Affiliation Getting is administratively off
                if (!Gateway.GetDomainConfiguration(ar.To.ServerJID).EnableAffiliationRetrieval)
                {
                    //Trace if we need to...
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceInfo(TRACE_CATEGORY, MyType,
                            "Rejecting affiliation request from '{0}', due to domain '{1}' configuration", pt.Packet.From, pt.Packet.To);
                    }

                    XMPPException exc = new FeatureNotImplementedPacketException("Node Affiliation Configuration is not enabled.",
                        pt.Packet, PacketExceptionActionTypeEnum.Log);

                    //Notify Stream of Exception.
                    SessionManager.Server.HandleException(exc);

                    //Stop Processing.
                    return;
                }

                // Zero entities is reported as BadRequest, while more than one is reported as not
                // implemented. After these two checks, the update loop below runs exactly once.
                if (ar.AffiliatedEntities.Count == 0)
                {
                    //Trace if we need to...
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceInfo(TRACE_CATEGORY, MyType,
                            "Rejecting affiliation request from '{0}', because no affiliated entities were specified.", pt.Packet.From);
                    }

                    XMPPException exc = new BadRequestPacketException("No affiliates were specified.",
                        pt.Packet, PacketExceptionActionTypeEnum.Log);

                    //Notify Stream of Exception.
                    SessionManager.Server.HandleException(exc);
                    return;
                }

                if (ar.AffiliatedEntities.Count > 1)
                {
                    //Trace if we need to...
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceInfo(TRACE_CATEGORY, MyType,
                            "Rejecting affiliation request from '{0}', because too many affiliated entities were specified.", pt.Packet.From);
                    }

                    XMPPException exc = new FeatureNotImplementedPacketException("Only a single affiliation may be modified at a time.",
                        pt.Packet, PacketExceptionActionTypeEnum.Log);

                    //Notify Stream of Exception.
                    SessionManager.Server.HandleException(exc);
                    return;
                }

                //Get Node Parent's Domain.
                string domainName = SessionManager.GetRootDomainName(ar.To.Server);
                string nodeDomain = ar.To.Server;

                Node n = NodeFactory.LoadNode(ar.NodeID, nodeDomain);

                if (n == null)
                {
                    //Trace if we need to...
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceInfo(TRACE_CATEGORY, MyType,
                            "Rejecting Affiliation Management from '{0}', due to unknown node ID '{1}' configuration", pt.Packet.From, ar.NodeID);
                    }
                    string message = String.Format("Node ID '{0}' does not exist", ar.NodeID);

                    //Notify Stream of Exception -- No Existing Handler/Node.
                    SessionManager.Server.HandleException(
                            new ItemNotFoundPacketException(message, pt.Packet, PacketExceptionActionTypeEnum.Log));

                    return;
                }

                bool isOwner = false;

                //If Sender is Root Domain Owner ALWAYS ok.
                if (PubSubPolicies.IsGlobalOwner(ar.From, domainName, SessionManager))
                {
                    isOwner = true;
                }

                    // Unlike the get handler, this loop only detects ownership and builds no
                    // response.
                    foreach (Affiliation entAff in n.Affiliations)
                    {
                        //If the User is an Owner, then OK.
                        if (entAff.Affiliate.JID.Equals(ar.From, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource) &&
                           (entAff.AffiliationType == PubSubNodeAffiliationsEnum.Owner))
                        {
                            isOwner = true;
                        }
                    }

                if (!isOwner)
                {
                    //Trace if we need to...
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceInfo(TRACE_CATEGORY, MyType,
                        "Rejecting Affiliation Management from '{0}', on node '{1}' due to security", pt.Packet.From,
                        ar.NodeID);
                    }

                    SessionManager.Server.HandleException(new ForbiddenPacketException
                        ("Only Node owners have permission to modify affilaitions.", ar));
                    return;
                }

                if (WTrace.TraceEnabled)
                {
                    WTrace.TraceVerbose(TRACE_CATEGORY, MyType,
                        "Modifying Affiliations from user '{0}' for node '{1}'", pt.Packet.From, ar.NodeID);
                }

                #region Update Affiliations
                // The affiliation part runs before the subscription part, and an entity may carry
                // both. Any factory update already persisted stays in place when a later step
                // returns with an error, and no result is sent in that case.
                foreach (Raldatro.DrareTro.Core.PublishSubscribe.IQ.AffiliatedEntity aEnt in ar.AffiliatedEntities)
                {
                    if (aEnt.HasAffiliation)
                    {
                        // foundAff is set when the JID already has an affiliation on the node,
                        // whether or not its type changes, so no second one is created below.
                        bool foundAff = false;
                        //Iterate through all the existing affiliations.
                        foreach (Affiliation existingAff in n.Affiliations)
                        {
                            //If the affiliation already exists
                            if (existingAff.Affiliate.JID.Equals(aEnt.JID, JabberID.JabberIDCompareEnum.JabberIDCompareNoResource))
                            {
                                //If the user attempts to remove the owner affiliation
                                if (existingAff.AffiliationType == PubSubNodeAffiliationsEnum.Owner && 
                                    aEnt.Affiliation != PubSubNodeAffiliationsEnum.Owner)
                                {
                                    SessionManager.Server.HandleException(new ForbiddenPacketException
                                    ("An owner affiliation may not be removed.", ar));
                                    return;
                                }

                                //if the affiliation is different, change it.
                                if (existingAff.AffiliationType != aEnt.Affiliation)
                                {
                                    if (WTrace.TraceEnabled)
                                    {
                                        WTrace.TraceVerbose(TRACE_CATEGORY, MyType,
                                            "Changing Affiliations on node '{0}' for user '{1}' from '{2}' to '{3}'", ar.NodeID, existingAff.Affiliate.JID, existingAff.AffiliationType, aEnt.Affiliation);
                                    }
                                    // The in-memory affiliation is changed first and then
                                    // persisted. UpdateAffiliation is called only when the type
                                    // actually differs.
                                    existingAff.AffiliationType = aEnt.Affiliation;
                                    AffiliationFactory.UpdateAffiliation(existingAff);
                                }
                                foundAff = true;
                                // Only the first matching affiliation is considered.
                                break;
                            }
                        }
                        // With no existing affiliation for the bare JID, an Affiliate is obtained
                        // for that JID and a new affiliation of the requested type is created
                        // against the node's BaseNodeRecID.
                        if (!foundAff)//if The node doesn't have an affiliation, add it.
                        {
                            if (WTrace.TraceEnabled)
                            {
                                WTrace.TraceVerbose(TRACE_CATEGORY, MyType,
                                    "Creating Affiliations on node '{0}' for user '{1}' of type '{2}'", ar.NodeID, aEnt.JID.BareJID, aEnt.Affiliation);
                            }

                            Affiliate affiliate = AffiliateFactory.GetCreateAffiliate(aEnt.JID.BareJID);
                            AffiliationFactory.CreateAffiliationForNode(n.BaseNodeRecID,affiliate,aEnt.Affiliation);
                        }
                    }

                    if (aEnt.HasSubscription)
                    {
                        bool foundSub = false;
                        //Iterate through all the existing subscriptions.
                        foreach (Subscription existingSub in n.Subscriptions)
                        {
                            //If the subscription already exists
                            if (existingSub.JID.Equals(aEnt.JID,JabberID.JabberIDCompareEnum.JabberIDCompareNoResource) && existingSub.SubscriptionID.Equals(aEnt.SubscriptionId))
                            {
                                //change the subscription.
                                if (WTrace.TraceEnabled)
                                {
                                    WTrace.TraceVerbose(TRACE_CATEGORY, MyType,
                                        "Changing subscription on node '{0}' for user '{1}' from '{2}' to '{3}'", ar.NodeID, aEnt.JID, existingSub.SubscriptionType, aEnt.Subscription);
                                }
                                existingSub.SubscriptionType = aEnt.Subscription;
                                SubscriptionFactory.UpdateSubscription(existingSub);
                                foundSub = true;
                            }
                        }
                        // Without a match, only the subscribed state creates a new subscription.
                        // Every other state is reported as not implemented and ends the request
                        // without a result.
                        if (!foundSub)//if The node doesn't have a matching subscription, add it.
                        {

                            switch (aEnt.Subscription)
                            {
                                 case PubSubSubscriptionStatesEnum.none:
                                    SessionManager.Server.HandleException(new FeatureNotImplementedPacketException
                                    ("Removing Subscriptions is not supported.",ar)); 
                                    return;
                                 case PubSubSubscriptionStatesEnum.pending:
                                    SessionManager.Server.HandleException(new FeatureNotImplementedPacketException
                                    ("Setting Subscriptions to pending is not supported.", ar)); 
                                    return;
                                 case PubSubSubscriptionStatesEnum.subscribed:

                                    Affiliate subscriber = AffiliateFactory.GetCreateAffiliate(aEnt.JID.BareJID);
                                   
                                    //otherwise, generate new ID.
                                    if (aEnt.SubscriptionId.Equals(String.Empty))
                                    {
                                        aEnt.SubscriptionId = Guid.NewGuid().ToString();
                                    }

                                    if (WTrace.TraceEnabled)
                                    {
                                        WTrace.TraceVerbose(TRACE_CATEGORY, MyType,
                                            "Creating subscription on node '{0}' for user '{1}' of SubID '{2}'", ar.NodeID, aEnt.JID, aEnt.SubscriptionId);
                                    }

                                    // The new subscription is keyed by the node's BaseNodeRecID
                                    // and the subscriber obtained for the bare JID.
                                    SubscriptionFactory.CreateNewSubscription(n.BaseNodeRecID,
                                    aEnt.SubscriptionId, subscriber, aEnt.Subscription);

                                    break;
                                 case PubSubSubscriptionStatesEnum.unconfigured:
                                    SessionManager.Server.HandleException(new FeatureNotImplementedPacketException
                                    ("Setting Subscriptions to an undefined state is not supported.", ar));
                                    return;
                                 default:
                                    SessionManager.Server.HandleException(new FeatureNotImplementedPacketException
                                    ("Setting Subscriptions to an undefined state is not supported.", ar));
                                    return;
                            }
                        }
                    }
                    
                }
                #endregion
                //Build the response packet
                Raldatro.DrareTro.Core.IQ.IQResultResponse resp =
                    new Raldatro.DrareTro.Core.IQ.IQResultResponse(ar);

                //Send it.
                SendAndForget(resp);
            }
            finally
            {
                //We handled it..
                pt.SetHandledTrueAllowFalse();
            }
        }

        #endregion
    }
}
