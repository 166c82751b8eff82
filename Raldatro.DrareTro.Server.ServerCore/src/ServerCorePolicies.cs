using System.Linq;

namespace Raldatro.DrareTro.Server.ServerCore
{
    /// <summary>
    /// A simple class to hold policy definitions to validate against at different parts of the application.
    /// </summary>
    public class ServerCorePolicies
    {
        /// <summary>
        /// Denies a user from logging in.
        /// </summary>
        public const string Policies_DenyLogin = "deny_login";
        /// <summary>
        /// Can where the User has a policy set can retrieve managed partial Rosters of Groups.
        /// </summary>
        public const string Policies_CanRetrieveManagedRosters = "retrieve_managed_groups";
        /// <summary>
        /// Can only broadcast a message to partial Rosters of Groups.
        /// </summary>
        public const string Policies_CanBroadcastToManagedGroups = "broadcast_managed_groups";
        /// <summary>
        /// Can send broadcast messages to all Group resources.
        /// </summary>
        public const string Policies_CanBroadcastToAllGroupResources = "broadcast_all_group_resources";
        /// <summary>
        /// Can instigate retrieval of Group Member Roster as a background task such as a broadcast.
        /// </summary>
        public const string Policies_AdminBroadcastMembers = "admin_broadcast_members";
        /// <summary>
        /// Can change other User's passwords.
        /// </summary>
        public const string Policies_ChangeUserPasswords = "register_change_passwords";
        /// <summary>
        /// Indicates server-to-server connection enumeration capability.
        /// </summary>
        public const string S2SConnections_Enumerate = "s2sconnections_enumerate";
        /// <summary>
        /// The packet logger's policies: packets of a user who may are not logged, or are logged.
        /// </summary>
        public const string Logging_Disable = PacketLogger.POLICY_DISABLE_LOGGING;
        public const string Logging_Enable = PacketLogger.POLICY_ENABLE_LOGGING;
    }
}
