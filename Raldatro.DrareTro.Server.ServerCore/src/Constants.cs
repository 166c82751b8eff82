/*
 * Integer codes and sizes shared across the server: packet, storage, group member and owner kinds,
 * resource status and sub-status, licensing schemes, role levels and role type IDs, plus markers
 * for absent values.
 */
using System;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.ServerCore
{
    public static class Constants
    {									
	#region Constant Values
  

    public const int MessagePacketType = 101;
    public const int PresencePacketType = 102;
    public const int IQPacketType = 103;

    /// <summary>
    /// Numbers repeat across groups (101 is both MessagePacketType and PrivateStorageType), so a
    /// code only has meaning within its own group.
    /// </summary>
    public const int PrivateStorageType = 101;
    public const int PublicStorageType = 102;

    public const int ManagedGroupMemberType_InternalUser = 101;
    public const int ManagedGroupMemberType_ExternalUser = 102;
    public const int ManagedGroupMemberType_ManagedGroup = 103;

    public const int ManagedGroupMemberType_XMPPRole = 104;
    public const int ManagedGroupMemberType_ActiveDirectoryRole = 105;
    public const int ManagedGroupMemberType_LDAPRole = 106;

    public const int ManagedGroupOwnerType_InternalUser = 101;
    public const int ManagedGroupOwnerType_XMPPRole = 102;
    public const int ManagedGroupOwnerType_ActiveDirectoryRole = 103;
    public const int ManagedGroupOwnerType_LDAPRole = 104;

    public const int UnAvailableResourceStatus = 101;
    /// <summary>
    /// UserResourcesCache marks a resource available only when its ResourceStatusID column equals
    /// this value, 102.
    /// </summary>
    public const int AvailableResourceStatus = 102;

    public const int UnAvailableResourceSubStatus = 101;
    public const int AvailableResourceSubStatus = 102;
    public const int BusyResourceSubStatus = 103;
    public const int WantToChatResourceSubStatus = 104;
    public const int AwayResourceSubStatus= 105;
    public const int ExtendedAwayResourceSubStatus = 106;

    public const int CALLicensingScheme = 101;
    public const int ServerLicensingScheme = 102;
    public const int UnlimitedLicensingScheme = 103;

    /// <summary>
    /// Each non-empty level is a distinct bit (1, 2, 4, 8), so OR-ing levels keeps each one
    /// recoverable, e.g. 1 | 4 = 5 holds regular user and security admin.
    /// </summary>
    public const int EmptyRoleLevel = 0;
    public const int RegularUserRoleLevel = 1;
    public const int PowerUserRoleLevel = 2;
    public const int SecurityAdminRoleLevel = 4;
    public const int SystemAdminRoleLevel = 8;

    public const int RegularUserRoleTypeID = 101;
    public const int PowerUserRoleTypeID = 102;
    public const int SecurityAdminRoleTypeID = 103;
    public const int SystemAdminRoleTypeID = 104;
                                   
		/// <summary>
		/// A fixed date that marks a missing date; NullTimeValue is set to the same value.
		/// </summary>
		public static readonly DateTime NullDateValue = new DateTime(1889, 12, 31);
		public static readonly DateTime NullTimeValue = NullDateValue;

		/// <summary>
		/// -1 marks an absent integer.
		/// </summary>
		public const int NullIntegerValue = -1;
			
		public const int CALLicensingViolationHasOccurred = -60000;

		public const string ActiveDirectoryAuthentication = "active_directory_authentication";
		public const string LDAPAuthentication = "ldap_authentication";

		// CONFIGURATION KEYS

		public const string DefaultConfigManagerSectionName = "DrareTro_Server";

		/// <summary>
		/// Field size limits; JabberIDs.DoesJIDExist checks a JID against the same 200 as
		/// UserJIDFullSize.
		/// </summary>
		public const int UserJIDFullSize = 200;
		public const int DomainValueSize = 152;
		public const int NodeValueSize = 152;
		public const int ResourceValueSize = 152;
		public const int ShortDomainValueSize = 150;
		public const int ThreadIDSize = 50;

		#endregion	
    }
}
