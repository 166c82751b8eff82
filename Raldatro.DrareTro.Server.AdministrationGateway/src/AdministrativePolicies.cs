/*
 * Holds the policy name strings that the gateway's commands return from PolicyName and that disco
 * code passes to CanUserPerformPolicy to decide what a caller may see or do. They are grouped by
 * area: policies, tracing, reports, users, roles, packet logging, domain settings, roster groups
 * and server-to-server connections.
 */
namespace Raldatro.DrareTro.Server.AdministrationGateway {
    //// Accessor class for all policies applied by the administration gateway.
    ////
    public class AdministrativePolicies {
        /// <summary>
        /// Callers pass the string value, not the member name, to the policy check, so changing a
        /// value changes which policy is checked while renaming a member does not.
        /// </summary>
        public const string Policies_Enumerate = "policies_enumerate";
        public const string Policies_AddRole = "policies_addrole";
        public const string Policies_RemoveRole = "policies_removerole";
        public const string Policies_AdminBroadcastMembers = "admin_broadcast_members";
        public const string Policies_CheckPermissions = "policies_checkpermissions";
        /// <summary>
        /// Returned by ChangeClassTraceLevelCommand.PolicyName, so it gates changing levels on an
        /// open admin trace session.
        /// </summary>
        public const string Trace = "admintrace";
        public const string Reports_Enumerate = "reports_enumerate";
        /// <summary>
        /// Both GetPacketLoggingCommand and GetPacketXML return this, so one grant covers reading a
        /// logged packet's record and its XML.
        /// </summary>
        public const string Reports_Run = "reports_run";
        public const string Clear_History = "clear_history";

        //// "administration.users
        public const string Users_Enumerate = "users_enumerate";
        /// <summary>
        /// UsersDisco offers Create, Delete and Modify features only when the user manager config
        /// supports user management, and Modify alone covers the role, lockout and password
        /// features.
        /// </summary>
        public const string Users_Create = "users_create";
        public const string Users_Delete = "users_delete";
        public const string Users_Modify = "users_modity";
        /// <summary>
        /// UsersDisco checks this apart from the user management flag, so logging settings can be
        /// offered even when users cannot be created or deleted.
        /// </summary>
        public const string Users_ModityLogSettings = "users_modify_log_settings";

        //// Roles
        public const string Roles_Enumerate = "roles_enumerate";
        public const string Roles_Create = "roles_create";
        public const string Roles_Delete = "roles_delete";

        //// Server Settings
        public const string Server_Packet_Logging_Enumerate_Options = "packet_logging_enumerate";
        public const string Server_Packet_Logging_Edit_Options = "packet_edit_enumerate";

        //// Domain Settings
        public const string Domain_Edit_General_Options = "domain_edit_general_options";

        //// Roster group accessors
        public const string RosterGroup_Enumerate = "rostergroup_enumerate";
        public const string RosterGroup_Create = "rostergroup_create";
        public const string RosterGroup_Delete = "rostergroup_delete";
        public const string RosterGroup_Modify = "rostergroup_modify";

        //// Roster group specializes
        public const string RosterGroup_Modify_Global = "rostergroup_modify_global";
        /// <summary>
        /// DeleteRosterGroupItemMemberCommand returns this narrower policy, not RosterGroup_Modify.
        /// </summary>
        public const string RosterGroup_Modify_Members = "rostergroup_modify_members";
        public const string RosterGroup_Modify_Owners = "rostergroup_modify_owners";

        //// s2s management commands
        public const string S2SConnections_Reset = "s2sconnections_reset";
        public const string S2SFilters_Enumerate = "s2sfilters_enumerate";
        public const string S2SFilters_Modify = "s2sfilters_modify";
    }
}
