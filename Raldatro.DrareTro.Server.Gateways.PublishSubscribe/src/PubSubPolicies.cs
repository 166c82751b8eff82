using System;

using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;

namespace Raldatro.DrareTro.Server.Gateways.PublishSubscribe
{
    /// <summary>
    /// Static class which holds the different identifiers for the PubSub policies recognized by the server.
    /// This class will also be responsible to determining whether or not a given user should be able to
    /// carry out a task.
    /// </summary>
    /// <exception cref="ArgumentException">Thrown if parameters in the check methods are invalid.</exception>
    public class PubSubPolicies
    {
        // *********************************
        // Constant variables and Properties
        // *********************************

        /// <summary>
        /// Policy Identifier - Global Owner (i.e. Delete other user's nodes)
        /// </summary>
        public const string GlobalOwner = "PubSub_GlobalOwner";

        /// <summary>
        /// Policy Identifier - Global Publisher (i.e. Publish to other user's nodes)
        /// </summary>
        public const string GlobalPublisher = "PubSub_GlobalPublisher";

        /// <summary>
        /// Policy Identifier - Global Outcast (i.e. Not subscribe to other user's nodes)
        /// </summary>
        public const string GlobalOutcast = "PubSub_GlobalOutcast";

        /// <summary>
        /// Policy Identifier - Create Persistent Nodes
        /// </summary>
        public const string CreatePersistentNodes = "PubSub_CreatePersistentNode";

        /// <summary>
        /// Policy Identifier - Create Instant Nodes
        /// </summary>
        public const string CreateInstantNodes = "PubSub_CreateInstantNode";

        /// <summary>
        /// The private constructor stops instances from being created. All members are static.
        /// </summary>
        private PubSubPolicies() { }

        /// <summary>
        /// Checks to see if the user is able to configure that node. This method will be called when the user
        /// sends a subscription request or a configure node request.
        /// </summary>
        /// <param name="realFullJID">The user who is asking for configuration of the given node. This value must be a full JID.</param>
        /// <param name="serviceRootDomain">The domain name of the PubSub service.</param>
        /// <param name="sm">The current SessionManager instance.</param>
        /// <returns>True if the user has the ability to configure the node (owner, global publisher, etc.)</returns>
        public static bool CanUserConfigureNode(JabberID realFullJID, string serviceRootDomain, SessionManager sm, bool instantNode)
        {
            // instantNode picks which creation policy decides the result. No node-specific
            // ownership is checked here.
            if (instantNode)
                return CanUserCreatePersistentNodes(realFullJID, serviceRootDomain, sm);
            else
                return CanUserCreateInstantNodes(realFullJID, serviceRootDomain, sm);
        }

        /// <summary>
        /// Checks to see if the user is able to create persistent nodes
        /// </summary>
        /// <param name="realFullJID">The user who is asking for configuration of the given node. This value must be a full JID.</param>
        /// <param name="serviceRootDomain">The domain name of the PubSub service.</param>
        /// <param name="sm">The current SessionManager instance.</param>
        /// <returns>True if the user has the ability to create persistent nodes</returns>
        public static bool CanUserCreatePersistentNodes(JabberID realFullJID, string serviceRootDomain, SessionManager sm)
        {
            // CanUserCreatePersistentNodes and the other checks below share CheckPolicy. A null
            // JID throws ArgumentNullException, and a bare JID throws ArgumentException.
            return CheckPolicy(PubSubPolicies.CreatePersistentNodes, realFullJID, serviceRootDomain, sm);
        }

        /// <summary>
        /// Checks to see if the user is able to create instant nodes
        /// </summary>
        /// <param name="realFullJID">The user who is asking for configuration of the given node. This value must be a full JID.</param>
        /// <param name="serviceRootDomain">The domain name of the PubSub service.</param>
        /// <param name="sm">The current SessionManager instance.</param>
        /// <returns>True if the user has the ability to create instant nodes</returns>
        public static bool CanUserCreateInstantNodes(JabberID realFullJID, string serviceRootDomain, SessionManager sm)
        {
            return CheckPolicy(PubSubPolicies.CreateInstantNodes, realFullJID, serviceRootDomain, sm);
        }

        /// <summary>
        /// Checks to see if the user has PubSub_GlobalOwner
        /// </summary>
        /// <param name="realFullJID">The user who is asking for configuration of the given node. This value must be a full JID.</param>
        /// <param name="serviceRootDomain">The domain name of the PubSub service.</param>
        /// <param name="sm">The current SessionManager instance.</param>
        /// <returns>True if the user has the global owner policy.</returns>
        public static bool IsGlobalOwner(JabberID realFullJID, string serviceRootDomain, SessionManager sm)
        {
            return CheckPolicy(PubSubPolicies.GlobalOwner, realFullJID, serviceRootDomain, sm);
        }

        /// <summary>
        /// Checks to see if the user has PubSub_GlobalPublisher
        /// </summary>
        /// <param name="realFullJID">The user who is asking for configuration of the given node. This value must be a full JID.</param>
        /// <param name="serviceRootDomain">The domain name of the PubSub service.</param>
        /// <param name="sm">The current SessionManager instance.</param>
        /// <returns>True if the user should be able to publish to all nodes on the PubSub service.</returns>
        public static bool IsGlobalPublisher(JabberID realFullJID, string serviceRootDomain, SessionManager sm)
        {
            return CheckPolicy(PubSubPolicies.GlobalPublisher, realFullJID, serviceRootDomain, sm);
        }

        /// <summary>
        /// Checks to see if the user has PubSub_GlobalOutcast
        /// </summary>
        /// <param name="realFullJID">The user who is asking for configuration of the given node. This value must be a full JID.</param>
        /// <param name="serviceRootDomain">The domain name of the PubSub service.</param>
        /// <param name="sm">The current SessionManager instance.</param>
        /// <returns>True if the user should be unable to subscribe to any nodes on the PubSub service.</returns>
        public static bool IsGlobalOutcast(JabberID realFullJID, string serviceRootDomain, SessionManager sm)
        {
            // A true result means the user is barred, so callers must treat it as a denial, not as
            // a grant.
            return CheckPolicy(PubSubPolicies.GlobalOutcast, realFullJID, serviceRootDomain, sm);
        }

        /// <summary>
        /// Checks for whether or not a user has permissions to complete a task based off of policyName and other parameters
        /// </summary>
        /// <param name="policyName">The name of the policy we are checking against.</param>
        /// <param name="realFullJID">The user who is asking for configuration of the given node. This value must be a full JID.</param>
        /// <param name="serviceRootDomain">The domain name of the PubSub service.</param>
        /// <param name="sm">The current SessionManager instance.</param>
        /// <returns>True if the user is granted the given policy.</returns>
        private static bool CheckPolicy(string policyName, JabberID realFullJID, string serviceRootDomain, SessionManager sm)
        {
            // The JID is checked before the session manager is used, so bad input fails with an
            // argument error rather than a policy lookup.
            if (realFullJID == null)
                throw new ArgumentNullException("realFullJID");
            // Only a full JID, one that includes the resource, is accepted. A bare JID is rejected
            // even if that user holds the policy.
            if (!realFullJID.IsFullJID())
                throw new ArgumentException("realFullJID must be a full JID");
            // The policy is looked up per service domain, so one user can hold a policy in one
            // domain but not another. sm must not be null.
            return sm.CanUserPerformPolicy(serviceRootDomain, policyName, realFullJID);
        }
    }
}
