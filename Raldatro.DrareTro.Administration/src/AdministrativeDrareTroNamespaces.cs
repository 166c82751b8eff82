/*
 * Holds the exact namespace strings the administration protocol uses to name its commands and
 * payloads. They are grouped by area: dataset, policy, role, report and user commands, packet
 * logging and domain settings, roster groups, and server-to-server administration. The code that
 * uses them compares them character for character, so host, path and case must match what the
 * other side uses. Two host spellings appear among them, and each constant must keep its own. The
 * class derives from RegisteredJabberNamespaces and its constructor is protected, so the strings
 * are reached through the type name.
 */
using Raldatro.DrareTro.Core;
namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// This Class contains actual namespace strings for the administration protocol
	/// </summary>

	public class AdministrativeDrareTroNamespaces : RegisteredJabberNamespaces
	{

		////** CONSTANTS FOR SPECIFIC ADMIN NAMESPACES

		// Dataset commands...
		public const string DatasetEnabledCommand = "http://mividor.com/protocol/administration/dataset-enabled-command";

		// Policy Stuff
		public const string EnumeratePolicies = "http://mividor.com/protocol/administration/policies/Enumerate";
		public const string AddRoleToPolicy = "http://mividor.com/protocol/administration/policies/AddRole";
		public const string RemoveRoleFromPolicy = "http://mividor.com/protocol/administration/policies/RemoveRole";
		
		// Role Stuff
		public const string CreateRoles = "http://mividor.com/protocol/administration/roles/create";
		public const string DeleteRoles = "http://mividor.com/protocol/administration/roles/delete";
		public const string EnumerateRoles = "http://mividor.com/protocol/administration/roles/enumerate";

		//Reports
		public const string EnumerateReports = "http://mividor.com/protocol/administration/reports/enumerate";
		
		// User Stuff
		public const string CreateUsers = "http://mividor.com/protocol/administration/users/create";
		public const string DeleteUsers = "http://mividor.com/protocol/administration/users/delete";
		public const string GetUsers = "http://mividor.com/protocol/administration/users/get"; // Gets a list with specified criteria
		public const string EnumerateUserRoles = "http://mividor.com/protocol/administration/users/EnumerateUserRolesr";
		public const string AddRoleToUser = "http://mividor.com/protocol/administration/users/AddRoleToUser";
		public const string RemoveRoleFromUser = "http://mividor.com/protocol/administration/users/RemoveRoleFromUser";
		public const string LockoutUser = "http://mividor.com/protocol/administration/users/LockoutUser";
		public const string ChangeUserPassword = "http://mividor.com/protocol/administration/users/ChangePassword";
		public const string ChangeUserLoggingSettings = "http://mividor.com/protocol/administration/users/EditLoggingSettings";
		/// <summary>
		/// TraceMessagePacket creates its messages element in this namespace, and its MatchesXML
		/// and SetProperties compare against it. Both ends must therefore hold the same string.
		/// </summary>
		public const string AdministrativeTrace = "http://mividor.com/protocol/administration/trace";

		// Report Stuff
		public const string PacketLoggingReport = "http://www.mividor.com/protocol/administration/packetlogging/report";

		// General Server Stuff
		public const string EnumerateServerLoggingSettings = "http://www.mividor.com/protocol/administration/packetlogging/EnumerateSetting";
		/// <summary>
		/// The packet logging namespaces use the www host form. Since matching is exact, changing
		/// one character turns a value into a different namespace.
		/// </summary>
		public const string EditServerLoggingSettings = "http://www.mividor.com/protocol/administration/packetlogging/EditSettings";
		public const string EditDomainGeneralSettings = "http://www.mividor.com/protocol/administration/domain";
		
		// Rostergroups
		public const string CreateRosterGroups = "http://mividor.com/protocol/administration/rostergroups/create";
		public const string DeleteRosterGroups = "http://mividor.com/protocol/administration/rostergroups/delete";
		public const string ModifyRosterGroups = "http://mividor.com/protocol/administration/rostergroups/modify";
		public const string EnumerateRosterGroups = "http://mividor.com/protocol/administration/rostergroups/enumerate";
		public const string ModifyManagedRosterItemGroupMembers = "http://mividor.com/protocol/administration/rostergroups/modifymembers"; // Get & Set
		public const string ModifyManagedRosterOwnerGroupMembers = "http://mividor.com/protocol/administration/rostergroups/modifyowners"; // Get & Set

		// Server2Server namespaces...
		public const string S2SGateway = "http://raldatro.net/protocol/administration/s2s/gateway";
		/// <summary>
		/// S2SConfigurationManager.CheckPermissions tests this constant and the three below against
		/// the gateway's policy. The results become CanResetConnections, CanEnumerateConnections,
		/// CanEnumerateFilters and CanEditFilters.
		/// </summary>
		public const string S2SResetCommand = "http://raldatro.net/protocol/administration/s2s/connections/reset";
		public const string S2SEnumerateConnections = "http://raldatro.net/protocol/administration/s2s/connections/enumerate";
		public const string S2SEnumerateFilters = "http://raldatro.net/protocol/administration/s2s/filters/enumerate";
		public const string S2SModifyFilters = "http://raldatro.net/protocol/administration/s2s/filters/modify";

		/// <summary>
		/// Protected, so instances can only come from derived classes; the constants are used
		/// without an instance.
		/// </summary>
		protected AdministrativeDrareTroNamespaces()
		{}

	}
}
