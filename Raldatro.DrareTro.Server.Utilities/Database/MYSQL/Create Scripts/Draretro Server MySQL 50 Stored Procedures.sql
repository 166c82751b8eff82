-- DrareTro Server main database stored procedures, MariaDB / MySQL 5.0+. Run after the creation script, with the target database selected.
-- Every procedure takes OUT pReturnVal (the value the data layer reads as the call's result: the new ID on insert, the rows changed on update/delete,
-- 1/0 for existence checks, the count for counts) and the parameters, without '@', that the server's data layer passes.

DELIMITER $$

DROP PROCEDURE IF EXISTS PRC_ChangeServerStatus$$
CREATE PROCEDURE PRC_ChangeServerStatus(OUT pReturnVal INT, IN pServerID INT, IN pServerStatusID INT)
BEGIN
  UPDATE TBL_SERVERS SET ServerStatusID = pServerStatusID WHERE ServerID = pServerID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteAllServerLicenseLeases$$
CREATE PROCEDURE PRC_DeleteAllServerLicenseLeases(OUT pReturnVal INT)
BEGIN
  DELETE FROM TBL_SERVER_LICENSE_LEASES;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteCluster$$
CREATE PROCEDURE PRC_DeleteCluster(OUT pReturnVal INT, IN pClusterID INT)
BEGIN
  DELETE FROM TBL_CLUSTERS WHERE ClusterID = pClusterID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteClusterLogging$$
CREATE PROCEDURE PRC_DeleteClusterLogging(OUT pReturnVal INT, IN pClusterAuditID INT)
BEGIN
  DELETE FROM TBL_CLUSTER_LOGGING WHERE ClusterAuditID = pClusterAuditID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteGatewayXMPPUser$$
CREATE PROCEDURE PRC_DeleteGatewayXMPPUser(OUT pReturnVal INT, IN pXMPPUserID INT)
BEGIN
  DELETE FROM TBL_XMPP_USERS WHERE XMPPUserID = pXMPPUserID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteGatewayXMPPUserByUserJID$$
CREATE PROCEDURE PRC_DeleteGatewayXMPPUserByUserJID(OUT pReturnVal INT, IN pUserJID VARCHAR(4000))
BEGIN
  DELETE FROM TBL_XMPP_USERS WHERE UserJID = pUserJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteLicense$$
CREATE PROCEDURE PRC_DeleteLicense(OUT pReturnVal INT, IN pLicenseID INT)
BEGIN
  DELETE FROM TBL_LICENSES WHERE LicenseID = pLicenseID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteLicenseViolation$$
CREATE PROCEDURE PRC_DeleteLicenseViolation(OUT pReturnVal INT, IN pLicenseViolationID INT)
BEGIN
  DELETE FROM TBL_LICENSE_VIOLATIONS WHERE LicenseViolationID = pLicenseViolationID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteManagedGroupByID$$
CREATE PROCEDURE PRC_DeleteManagedGroupByID(OUT pReturnVal INT, IN pManagedGroupID INT)
BEGIN
  DELETE k FROM TBL_MANAGED_GROUP_MEMBER_KEY_VALUES k JOIN TBL_MANAGED_GROUP_MEMBERS m ON m.ManagedGroupMemberID = k.ManagedGroupMemberID WHERE m.ManagedGroupID = pManagedGroupID;
  DELETE FROM TBL_MANAGED_GROUP_MEMBERS WHERE ManagedGroupID = pManagedGroupID;
  DELETE k FROM TBL_MANAGED_GROUP_OWNER_KEY_VALUES k JOIN TBL_MANAGED_GROUP_OWNERS o ON o.ManagedGroupOwnerID = k.ManagedGroupOwnerID WHERE o.ManagedGroupID = pManagedGroupID;
  DELETE FROM TBL_MANAGED_GROUP_OWNERS WHERE ManagedGroupID = pManagedGroupID;
  DELETE FROM TBL_MANAGED_GROUPS WHERE ManagedGroupID = pManagedGroupID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteManagedGroupByManagedGroupJID$$
CREATE PROCEDURE PRC_DeleteManagedGroupByManagedGroupJID(OUT pReturnVal INT, IN pManagedGroupJID VARCHAR(4000))
BEGIN
  DECLARE vID INT DEFAULT NULL;
  SELECT ManagedGroupID INTO vID FROM TBL_MANAGED_GROUPS WHERE ManagedGroupJID = pManagedGroupJID;
  DELETE k FROM TBL_MANAGED_GROUP_MEMBER_KEY_VALUES k JOIN TBL_MANAGED_GROUP_MEMBERS m ON m.ManagedGroupMemberID = k.ManagedGroupMemberID WHERE m.ManagedGroupID = vID;
  DELETE FROM TBL_MANAGED_GROUP_MEMBERS WHERE ManagedGroupID = vID;
  DELETE k FROM TBL_MANAGED_GROUP_OWNER_KEY_VALUES k JOIN TBL_MANAGED_GROUP_OWNERS o ON o.ManagedGroupOwnerID = k.ManagedGroupOwnerID WHERE o.ManagedGroupID = vID;
  DELETE FROM TBL_MANAGED_GROUP_OWNERS WHERE ManagedGroupID = vID;
  DELETE FROM TBL_MANAGED_GROUPS WHERE ManagedGroupID = vID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteManagedGroupMember$$
CREATE PROCEDURE PRC_DeleteManagedGroupMember(OUT pReturnVal INT, IN pManagedGroupMemberID INT)
BEGIN
  DELETE FROM TBL_MANAGED_GROUP_MEMBER_KEY_VALUES WHERE ManagedGroupMemberID = pManagedGroupMemberID;
  DELETE FROM TBL_MANAGED_GROUP_MEMBERS WHERE ManagedGroupMemberID = pManagedGroupMemberID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteManagedGroupMemberKeyValueByID$$
CREATE PROCEDURE PRC_DeleteManagedGroupMemberKeyValueByID(OUT pReturnVal INT, IN pManagedGroupMemberKeyValueID INT)
BEGIN
  DELETE FROM TBL_MANAGED_GROUP_MEMBER_KEY_VALUES WHERE ManagedGroupMemberKeyValueID = pManagedGroupMemberKeyValueID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteManagedGroupMemberKeyValueByKeyName$$
CREATE PROCEDURE PRC_DeleteManagedGroupMemberKeyValueByKeyName(OUT pReturnVal INT, IN pManagedGroupMemberID INT, IN pKeyName VARCHAR(4000))
BEGIN
  DELETE FROM TBL_MANAGED_GROUP_MEMBER_KEY_VALUES WHERE ManagedGroupMemberID = pManagedGroupMemberID AND KeyName = pKeyName;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteManagedGroupMemberType$$
CREATE PROCEDURE PRC_DeleteManagedGroupMemberType(OUT pReturnVal INT, IN pManagedGroupMemberTypeID INT)
BEGIN
  DELETE FROM TBL_MANAGED_GROUP_MEMBER_TYPES WHERE ManagedGroupMemberTypeID = pManagedGroupMemberTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteManagedGroupOwner$$
CREATE PROCEDURE PRC_DeleteManagedGroupOwner(OUT pReturnVal INT, IN pManagedGroupOwnerID INT)
BEGIN
  DELETE FROM TBL_MANAGED_GROUP_OWNER_KEY_VALUES WHERE ManagedGroupOwnerID = pManagedGroupOwnerID;
  DELETE FROM TBL_MANAGED_GROUP_OWNERS WHERE ManagedGroupOwnerID = pManagedGroupOwnerID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteManagedGroupOwnerKeyValueByID$$
CREATE PROCEDURE PRC_DeleteManagedGroupOwnerKeyValueByID(OUT pReturnVal INT, IN pManagedGroupOwnerKeyValueID INT)
BEGIN
  DELETE FROM TBL_MANAGED_GROUP_OWNER_KEY_VALUES WHERE ManagedGroupOwnerKeyValueID = pManagedGroupOwnerKeyValueID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteManagedGroupOwnerKeyValueByKeyName$$
CREATE PROCEDURE PRC_DeleteManagedGroupOwnerKeyValueByKeyName(OUT pReturnVal INT, IN pManagedGroupOwnerID INT, IN pKeyName VARCHAR(4000))
BEGIN
  DELETE FROM TBL_MANAGED_GROUP_OWNER_KEY_VALUES WHERE ManagedGroupOwnerID = pManagedGroupOwnerID AND KeyName = pKeyName;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteManagedGroupOwnerType$$
CREATE PROCEDURE PRC_DeleteManagedGroupOwnerType(OUT pReturnVal INT, IN pManagedGroupOwnerTypeID INT)
BEGIN
  DELETE FROM TBL_MANAGED_GROUP_OWNER_TYPES WHERE ManagedGroupOwnerTypeID = pManagedGroupOwnerTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteOldUserResources$$
CREATE PROCEDURE PRC_DeleteOldUserResources(OUT pReturnVal INT, IN pServerID INT)
BEGIN
  DELETE FROM TBL_USER_RESOURCES WHERE ServerID = pServerID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeletePacketLogging$$
CREATE PROCEDURE PRC_DeletePacketLogging(OUT pReturnVal INT, IN pPacketAuditID INT)
BEGIN
  DELETE FROM TBL_BROADCAST_RECIPIENTS WHERE PacketAuditID = pPacketAuditID;
  DELETE FROM TBL_PACKET_LOGGING WHERE PacketAuditID = pPacketAuditID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeletePacketType$$
CREATE PROCEDURE PRC_DeletePacketType(OUT pReturnVal INT, IN pPacketTypeID INT)
BEGIN
  DELETE FROM TBL_PACKET_TYPES WHERE PacketTypeID = pPacketTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteQueuedPacket$$
CREATE PROCEDURE PRC_DeleteQueuedPacket(OUT pReturnVal INT, IN pQueuedPacketID INT)
BEGIN
  DELETE FROM TBL_QUEUED_PACKETS WHERE QueuedPacketID = pQueuedPacketID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteQueuedPacketsByIDList$$
CREATE PROCEDURE PRC_DeleteQueuedPacketsByIDList(OUT pReturnVal INT, IN pDelimiter VARCHAR(4000), IN pQueuedPacketIDList LONGTEXT)
BEGIN
  DELETE FROM TBL_QUEUED_PACKETS
    WHERE LOCATE(CONCAT(pDelimiter, QueuedPacketID, pDelimiter), CONCAT(pDelimiter, pQueuedPacketIDList)) > 0;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteResourceStatus$$
CREATE PROCEDURE PRC_DeleteResourceStatus(OUT pReturnVal INT, IN pResourceStatusID INT)
BEGIN
  DELETE FROM TBL_RESOURCE_STATUSES WHERE ResourceStatusID = pResourceStatusID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteResourceSubStatus$$
CREATE PROCEDURE PRC_DeleteResourceSubStatus(OUT pReturnVal INT, IN pResourceSubStatusID INT)
BEGIN
  DELETE FROM TBL_RESOURCE_SUB_STATUSES WHERE ResourceSubStatusID = pResourceSubStatusID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteResourceType$$
CREATE PROCEDURE PRC_DeleteResourceType(OUT pReturnVal INT, IN pResourceTypeID INT)
BEGIN
  DELETE FROM TBL_RESOURCE_TYPES WHERE ResourceTypeID = pResourceTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteRoleType$$
CREATE PROCEDURE PRC_DeleteRoleType(OUT pReturnVal INT, IN pRoleTypeID INT)
BEGIN
  DELETE FROM TBL_ROLE_TYPE_DESCRIPTIONS WHERE RoleTypeID = pRoleTypeID;
  DELETE FROM TBL_XMPP_USER_ROLES WHERE RoleTypeID = pRoleTypeID;
  DELETE FROM TBL_ROLE_TYPES WHERE RoleTypeID = pRoleTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteRoleTypeDescription$$
CREATE PROCEDURE PRC_DeleteRoleTypeDescription(OUT pReturnVal INT, IN pRoleTypeDescriptionID INT)
BEGIN
  DELETE FROM TBL_ROLE_TYPE_DESCRIPTIONS WHERE RoleTypeDescriptionID = pRoleTypeDescriptionID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteRoleTypeDescriptionByRoleTypeLanguage$$
CREATE PROCEDURE PRC_DeleteRoleTypeDescriptionByRoleTypeLanguage(OUT pReturnVal INT, IN pRoleTypeID INT, IN pLanguage VARCHAR(4000))
BEGIN
  DELETE FROM TBL_ROLE_TYPE_DESCRIPTIONS WHERE RoleTypeID = pRoleTypeID AND Language = pLanguage;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteRoster$$
CREATE PROCEDURE PRC_DeleteRoster(OUT pReturnVal INT, IN pRosterID INT)
BEGIN
  DELETE g FROM TBL_ROSTER_USER_GROUPS g JOIN TBL_ROSTER_USERS ru ON ru.RosterUserID = g.RosterUserID WHERE ru.RosterID = pRosterID;
  DELETE FROM TBL_ROSTER_USERS WHERE RosterID = pRosterID;
  DELETE FROM TBL_ROSTERS WHERE RosterID = pRosterID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteRosterUser$$
CREATE PROCEDURE PRC_DeleteRosterUser(OUT pReturnVal INT, IN pRosterUserID INT)
BEGIN
  DELETE FROM TBL_ROSTER_USER_GROUPS WHERE RosterUserID = pRosterUserID;
  DELETE FROM TBL_ROSTER_USERS WHERE RosterUserID = pRosterUserID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteRosterUserGroup$$
CREATE PROCEDURE PRC_DeleteRosterUserGroup(OUT pReturnVal INT, IN pRosterUserGroupID INT)
BEGIN
  DELETE FROM TBL_ROSTER_USER_GROUPS WHERE RosterUserGroupID = pRosterUserGroupID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteServer$$
CREATE PROCEDURE PRC_DeleteServer(OUT pReturnVal INT, IN pServerID INT)
BEGIN
  DELETE FROM TBL_SERVERS WHERE ServerID = pServerID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteServerLicenseLease$$
CREATE PROCEDURE PRC_DeleteServerLicenseLease(OUT pReturnVal INT, IN pServerLicenseLeaseID INT)
BEGIN
  DELETE FROM TBL_SERVER_LICENSE_LEASES WHERE ServerLicenseLeaseID = pServerLicenseLeaseID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteServerLicenseLeaseByServer$$
CREATE PROCEDURE PRC_DeleteServerLicenseLeaseByServer(OUT pReturnVal INT, IN pServerID INT)
BEGIN
  DELETE FROM TBL_SERVER_LICENSE_LEASES WHERE ServerID = pServerID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteServerLogging$$
CREATE PROCEDURE PRC_DeleteServerLogging(OUT pReturnVal INT, IN pServerAuditID INT)
BEGIN
  DELETE FROM TBL_SERVER_LOGGING WHERE ServerAuditID = pServerAuditID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteServerStatus$$
CREATE PROCEDURE PRC_DeleteServerStatus(OUT pReturnVal INT, IN pServerStatusID INT)
BEGIN
  DELETE FROM TBL_SERVER_STATUSES WHERE ServerStatusID = pServerStatusID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteServerWatchdog$$
CREATE PROCEDURE PRC_DeleteServerWatchdog(OUT pReturnVal INT, IN pServerWatchdogID INT)
BEGIN
  DELETE FROM TBL_SERVER_WATCHDOGS WHERE ServerWatchdogID = pServerWatchdogID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteServerWatchdogByServer$$
CREATE PROCEDURE PRC_DeleteServerWatchdogByServer(OUT pReturnVal INT, IN pServerID INT)
BEGIN
  DELETE FROM TBL_SERVER_WATCHDOGS WHERE ServerID = pServerID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteStorageType$$
CREATE PROCEDURE PRC_DeleteStorageType(OUT pReturnVal INT, IN pStorageTypeID INT)
BEGIN
  DELETE FROM TBL_STORAGE_TYPES WHERE StorageTypeID = pStorageTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteUser$$
CREATE PROCEDURE PRC_DeleteUser(OUT pReturnVal INT, IN pUserJID VARCHAR(4000))
BEGIN
  DELETE FROM TBL_USER_RESOURCES WHERE UserJID = pUserJID;
  DELETE FROM TBL_XMPP_USER_ROLES WHERE UserJID = pUserJID;
  DELETE FROM TBL_USER_STORAGES WHERE UserJID = pUserJID;
  DELETE FROM TBL_USERS WHERE UserJID = pUserJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteUserLogging$$
CREATE PROCEDURE PRC_DeleteUserLogging(OUT pReturnVal INT, IN pUserAuditID INT)
BEGIN
  DELETE FROM TBL_USER_LOGGING WHERE UserAuditID = pUserAuditID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteUserResource$$
CREATE PROCEDURE PRC_DeleteUserResource(OUT pReturnVal INT, IN pUserResourceJID VARCHAR(4000))
BEGIN
  DELETE FROM TBL_USER_RESOURCES WHERE UserResourceJID = pUserResourceJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteUserStorage$$
CREATE PROCEDURE PRC_DeleteUserStorage(OUT pReturnVal INT, IN pUserStorageID INT)
BEGIN
  DELETE FROM TBL_USER_STORAGES WHERE UserStorageID = pUserStorageID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteXMPPUserRole$$
CREATE PROCEDURE PRC_DeleteXMPPUserRole(OUT pReturnVal INT, IN pXMPPUserRoleID INT)
BEGIN
  DELETE FROM TBL_XMPP_USER_ROLES WHERE XMPPUserRoleID = pXMPPUserRoleID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DeleteXMPPUserRoleByUserJIDRoleType$$
CREATE PROCEDURE PRC_DeleteXMPPUserRoleByUserJIDRoleType(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pRoleTypeID INT)
BEGIN
  DELETE FROM TBL_XMPP_USER_ROLES WHERE UserJID = pUserJID AND RoleTypeID = pRoleTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DestroyGatewayXMPPUser$$
CREATE PROCEDURE PRC_DestroyGatewayXMPPUser(OUT pReturnVal INT, IN pUserJID VARCHAR(4000))
BEGIN
  DELETE g FROM TBL_ROSTER_USER_GROUPS g JOIN TBL_ROSTER_USERS ru ON ru.RosterUserID = g.RosterUserID
    JOIN TBL_ROSTERS r ON r.RosterID = ru.RosterID WHERE r.RosterOwnerJID = pUserJID;
  DELETE ru FROM TBL_ROSTER_USERS ru JOIN TBL_ROSTERS r ON r.RosterID = ru.RosterID WHERE r.RosterOwnerJID = pUserJID;
  DELETE FROM TBL_ROSTERS WHERE RosterOwnerJID = pUserJID;
  DELETE FROM TBL_QUEUED_PACKETS WHERE ToUserJID = pUserJID;
  DELETE FROM TBL_USER_RESOURCES WHERE UserJID = pUserJID;
  DELETE FROM TBL_XMPP_USER_ROLES WHERE UserJID = pUserJID;
  DELETE FROM TBL_USER_STORAGES WHERE UserJID = pUserJID;
  DELETE FROM TBL_XMPP_USERS WHERE UserJID = pUserJID;
  DELETE FROM TBL_USERS WHERE UserJID = pUserJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_DoesJIDExist$$
CREATE PROCEDURE PRC_DoesJIDExist(OUT pReturnVal INT, IN pJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT 1 INTO pReturnVal FROM (
      SELECT UserJID AS JID FROM TBL_USERS WHERE UserJID = pJID
      UNION ALL SELECT UserJID FROM TBL_XMPP_USERS WHERE UserJID = pJID
      UNION ALL SELECT ManagedGroupJID FROM TBL_MANAGED_GROUPS WHERE ManagedGroupJID = pJID) j
    LIMIT 1;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertBroadcastRecipient$$
CREATE PROCEDURE PRC_InsertBroadcastRecipient(OUT pReturnVal INT, IN pPacketAuditID INT, IN pFullJID VARCHAR(4000), OUT pBroadcastRecipientID INT)
BEGIN
  INSERT INTO TBL_BROADCAST_RECIPIENTS (PacketAuditID, FullJID)
    VALUES (pPacketAuditID, pFullJID);
  SET pReturnVal = LAST_INSERT_ID();
  SET pBroadcastRecipientID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertCluster$$
CREATE PROCEDURE PRC_InsertCluster(OUT pReturnVal INT, IN pClusterName VARCHAR(4000), IN pClusterDescription VARCHAR(4000), IN pClusterConfigurationSize INT, IN pClusterConfigurationXML LONGTEXT, OUT pClusterID INT)
BEGIN
  INSERT INTO TBL_CLUSTERS (ClusterName, ClusterDescription, ClusterConfigurationSize, ClusterConfigurationXML)
    VALUES (pClusterName, pClusterDescription, pClusterConfigurationSize, pClusterConfigurationXML);
  SET pReturnVal = LAST_INSERT_ID();
  SET pClusterID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertClusterLogging$$
CREATE PROCEDURE PRC_InsertClusterLogging(OUT pReturnVal INT, IN pClusterID INT, IN pClusterPropertyName VARCHAR(4000), IN pClusterPropertyNewValue VARCHAR(4000), IN pClusterPropertyOriginalValue VARCHAR(4000), IN pDateChanged DATETIME, IN pAuthorizedUserJID VARCHAR(4000), OUT pClusterAuditID INT)
BEGIN
  INSERT INTO TBL_CLUSTER_LOGGING (ClusterID, ClusterPropertyName, ClusterPropertyNewValue, ClusterPropertyOriginalValue, DateChanged, AuthorizedUserJID)
    VALUES (pClusterID, pClusterPropertyName, pClusterPropertyNewValue, pClusterPropertyOriginalValue, pDateChanged, pAuthorizedUserJID);
  SET pReturnVal = LAST_INSERT_ID();
  SET pClusterAuditID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertGatewayXMPPUser$$
CREATE PROCEDURE PRC_InsertGatewayXMPPUser(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pUserName VARCHAR(4000), IN pTextPassword VARCHAR(4000), IN pHashPassword VARCHAR(4000), IN pRequiredAuthenticationType VARCHAR(4000), OUT pXMPPUserID INT)
BEGIN
  INSERT INTO TBL_XMPP_USERS (UserJID, UserName, TextPassword, HashPassword, RequiredAuthenticationType)
    VALUES (pUserJID, pUserName, pTextPassword, pHashPassword, pRequiredAuthenticationType);
  SET pReturnVal = LAST_INSERT_ID();
  SET pXMPPUserID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertLicense$$
CREATE PROCEDURE PRC_InsertLicense(OUT pReturnVal INT, IN pLicenseTypeID INT, IN pServerID INT, IN pClusterID INT, IN pIsLicenseValid BOOLEAN, IN pNumberOfCALs INT, IN pLicenseXML LONGTEXT, OUT pLicenseID INT)
BEGIN
  INSERT INTO TBL_LICENSES (LicenseTypeID, ServerID, ClusterID, IsLicenseValid, NumberOfCALs, LicenseXML)
    VALUES (pLicenseTypeID, pServerID, pClusterID, pIsLicenseValid, pNumberOfCALs, pLicenseXML);
  SET pReturnVal = LAST_INSERT_ID();
  SET pLicenseID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertLicenseViolation$$
CREATE PROCEDURE PRC_InsertLicenseViolation(OUT pReturnVal INT, IN pServerID INT, IN pUserJID VARCHAR(4000), IN pUserResourceJID VARCHAR(4000), OUT pLicenseViolationID INT)
BEGIN
  INSERT INTO TBL_LICENSE_VIOLATIONS (ServerID, UserJID, UserResourceJID, ViolationDate)
    VALUES (pServerID, pUserJID, pUserResourceJID, NOW());
  SET pReturnVal = LAST_INSERT_ID();
  SET pLicenseViolationID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertManagedGroup$$
CREATE PROCEDURE PRC_InsertManagedGroup(OUT pReturnVal INT, IN pManagedGroupJID VARCHAR(4000), IN pDisplayName VARCHAR(4000), IN pDomainName VARCHAR(4000), IN pDescription VARCHAR(4000), IN pBroadcastEnabled BOOLEAN, IN pBroadcastOffline BOOLEAN, IN pPrioritizedGroup BOOLEAN, OUT pManagedGroupID INT)
BEGIN
  INSERT INTO TBL_MANAGED_GROUPS (ManagedGroupJID, DisplayName, DomainName, Description, BroadcastEnabled, BroadcastOffline, PrioritizedGroup)
    VALUES (pManagedGroupJID, pDisplayName, pDomainName, pDescription, pBroadcastEnabled, pBroadcastOffline, pPrioritizedGroup);
  SET pReturnVal = LAST_INSERT_ID();
  SET pManagedGroupID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertManagedGroupMember$$
CREATE PROCEDURE PRC_InsertManagedGroupMember(OUT pReturnVal INT, IN pManagedGroupMemberTypeID INT, IN pManagedGroupID INT, IN pDisplayName VARCHAR(4000), IN pContainedInternalUserJID VARCHAR(4000), IN pContainedExternalUserJID VARCHAR(4000), IN pContainedManagedGroupJID VARCHAR(4000), IN pContainedRoleName VARCHAR(4000), OUT pManagedGroupMemberID INT)
BEGIN
  INSERT INTO TBL_MANAGED_GROUP_MEMBERS (ManagedGroupMemberTypeID, ManagedGroupID, DisplayName, ContainedInternalUserJID, ContainedExternalUserJID, ContainedManagedGroupJID, ContainedRoleName)
    VALUES (pManagedGroupMemberTypeID, pManagedGroupID, pDisplayName, pContainedInternalUserJID, pContainedExternalUserJID, pContainedManagedGroupJID, pContainedRoleName);
  SET pReturnVal = LAST_INSERT_ID();
  SET pManagedGroupMemberID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertManagedGroupMemberKeyValue$$
CREATE PROCEDURE PRC_InsertManagedGroupMemberKeyValue(OUT pReturnVal INT, IN pManagedGroupMemberID INT, IN pKeyName VARCHAR(4000), IN pKeyValue VARCHAR(4000), IN pKeyLongValue LONGTEXT, OUT pManagedGroupMemberKeyValueID INT)
BEGIN
  INSERT INTO TBL_MANAGED_GROUP_MEMBER_KEY_VALUES (ManagedGroupMemberID, KeyName, KeyValue, KeyLongValue)
    VALUES (pManagedGroupMemberID, pKeyName, pKeyValue, pKeyLongValue);
  SET pReturnVal = LAST_INSERT_ID();
  SET pManagedGroupMemberKeyValueID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertManagedGroupMemberType$$
CREATE PROCEDURE PRC_InsertManagedGroupMemberType(OUT pReturnVal INT, IN pManagedGroupMemberTypeName VARCHAR(4000), IN pManagedGroupMemberTypeDescription VARCHAR(4000), IN pActive BOOLEAN, OUT pManagedGroupMemberTypeID INT)
BEGIN
  INSERT INTO TBL_MANAGED_GROUP_MEMBER_TYPES (ManagedGroupMemberTypeName, ManagedGroupMemberTypeDescription, Active)
    VALUES (pManagedGroupMemberTypeName, pManagedGroupMemberTypeDescription, pActive);
  SET pReturnVal = LAST_INSERT_ID();
  SET pManagedGroupMemberTypeID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertManagedGroupOwner$$
CREATE PROCEDURE PRC_InsertManagedGroupOwner(OUT pReturnVal INT, IN pManagedGroupOwnerTypeID INT, IN pManagedGroupID INT, IN pOwnerUserJID VARCHAR(4000), IN pOwnerRoleName VARCHAR(4000), OUT pManagedGroupOwnerID INT)
BEGIN
  INSERT INTO TBL_MANAGED_GROUP_OWNERS (ManagedGroupOwnerTypeID, ManagedGroupID, OwnerUserJID, OwnerRoleName)
    VALUES (pManagedGroupOwnerTypeID, pManagedGroupID, pOwnerUserJID, pOwnerRoleName);
  SET pReturnVal = LAST_INSERT_ID();
  SET pManagedGroupOwnerID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertManagedGroupOwnerKeyValue$$
CREATE PROCEDURE PRC_InsertManagedGroupOwnerKeyValue(OUT pReturnVal INT, IN pManagedGroupOwnerID INT, IN pKeyName VARCHAR(4000), IN pKeyValue VARCHAR(4000), IN pKeyLongValue LONGTEXT, OUT pManagedGroupOwnerKeyValueID INT)
BEGIN
  INSERT INTO TBL_MANAGED_GROUP_OWNER_KEY_VALUES (ManagedGroupOwnerID, KeyName, KeyValue, KeyLongValue)
    VALUES (pManagedGroupOwnerID, pKeyName, pKeyValue, pKeyLongValue);
  SET pReturnVal = LAST_INSERT_ID();
  SET pManagedGroupOwnerKeyValueID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertManagedGroupOwnerType$$
CREATE PROCEDURE PRC_InsertManagedGroupOwnerType(OUT pReturnVal INT, IN pManagedGroupOwnerTypeName VARCHAR(4000), IN pManagedGroupOwnerTypeDescription VARCHAR(4000), IN pActive BOOLEAN, OUT pManagedGroupOwnerTypeID INT)
BEGIN
  INSERT INTO TBL_MANAGED_GROUP_OWNER_TYPES (ManagedGroupOwnerTypeName, ManagedGroupOwnerTypeDescription, Active)
    VALUES (pManagedGroupOwnerTypeName, pManagedGroupOwnerTypeDescription, pActive);
  SET pReturnVal = LAST_INSERT_ID();
  SET pManagedGroupOwnerTypeID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertManagedGroupRoleMemberOwner$$
CREATE PROCEDURE PRC_InsertManagedGroupRoleMemberOwner(OUT pReturnVal INT, IN pManagedGroupJID VARCHAR(4000), IN pDisplayName VARCHAR(4000), IN pDomainName VARCHAR(4000), IN pDescription VARCHAR(4000), IN pBroadcastEnabled BOOLEAN, IN pBroadcastOffline BOOLEAN, IN pPrioritizedGroup BOOLEAN, IN pContainedRoleName VARCHAR(4000), IN pManagedGroupMemberTypeID INT, IN pManagedGroupOwnerTypeID INT, OUT pManagedGroupID INT)
BEGIN
  INSERT INTO TBL_MANAGED_GROUPS (ManagedGroupJID, DisplayName, DomainName, Description, BroadcastEnabled, BroadcastOffline, PrioritizedGroup)
    VALUES (pManagedGroupJID, pDisplayName, pDomainName, pDescription, pBroadcastEnabled, pBroadcastOffline, pPrioritizedGroup);
  SET pManagedGroupID = LAST_INSERT_ID();
  INSERT INTO TBL_MANAGED_GROUP_MEMBERS (ManagedGroupMemberTypeID, ManagedGroupID, DisplayName, ContainedRoleName)
    VALUES (pManagedGroupMemberTypeID, pManagedGroupID, pContainedRoleName, pContainedRoleName);
  INSERT INTO TBL_MANAGED_GROUP_OWNERS (ManagedGroupOwnerTypeID, ManagedGroupID, OwnerRoleName)
    VALUES (pManagedGroupOwnerTypeID, pManagedGroupID, pContainedRoleName);
  SET pReturnVal = pManagedGroupID;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertPacketLogging$$
CREATE PROCEDURE PRC_InsertPacketLogging(OUT pReturnVal INT, IN pPacketTypeID INT, IN pThreadID VARCHAR(4000), IN pFromUserJIDFull VARCHAR(4000), IN pFromUserJIDDomain VARCHAR(4000), IN pFromUserJIDNode VARCHAR(4000), IN pFromUserJIDResource VARCHAR(4000), IN pToUserJIDFull VARCHAR(4000), IN pToUserJIDDomain VARCHAR(4000), IN pToUserJIDNode VARCHAR(4000), IN pToUserJIDResource VARCHAR(4000), IN pDatePacketSent DATETIME, IN pPacketSize INT, IN pPacketXML LONGTEXT, OUT pPacketAuditID INT)
BEGIN
  INSERT INTO TBL_PACKET_LOGGING (PacketTypeID, ThreadID, FromUserJIDFull, FromUserJIDDomain, FromUserJIDNode, FromUserJIDResource, ToUserJIDFull, ToUserJIDDomain, ToUserJIDNode, ToUserJIDResource, DatePacketSent, PacketSize, PacketXML)
    VALUES (pPacketTypeID, pThreadID, pFromUserJIDFull, pFromUserJIDDomain, pFromUserJIDNode, pFromUserJIDResource, pToUserJIDFull, pToUserJIDDomain, pToUserJIDNode, pToUserJIDResource, pDatePacketSent, pPacketSize, pPacketXML);
  SET pReturnVal = LAST_INSERT_ID();
  SET pPacketAuditID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertPacketType$$
CREATE PROCEDURE PRC_InsertPacketType(OUT pReturnVal INT, IN pPacketTypeName VARCHAR(4000), IN pPacketTypeDescription VARCHAR(4000), IN pActive BOOLEAN, OUT pPacketTypeID INT)
BEGIN
  INSERT INTO TBL_PACKET_TYPES (PacketTypeName, PacketTypeDescription, Active)
    VALUES (pPacketTypeName, pPacketTypeDescription, pActive);
  SET pReturnVal = LAST_INSERT_ID();
  SET pPacketTypeID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertQueuedPacket$$
CREATE PROCEDURE PRC_InsertQueuedPacket(OUT pReturnVal INT, IN pPacketTypeID INT, IN pFromUserJID VARCHAR(4000), IN pToUserJID VARCHAR(4000), IN pDatePacketQueued DATETIME, IN pPacketSize INT, IN pPacketXML LONGTEXT, OUT pQueuedPacketID INT)
BEGIN
  INSERT INTO TBL_QUEUED_PACKETS (PacketTypeID, FromUserJID, ToUserJID, DatePacketQueued, PacketSize, PacketXML)
    VALUES (pPacketTypeID, pFromUserJID, pToUserJID, pDatePacketQueued, pPacketSize, pPacketXML);
  SET pReturnVal = LAST_INSERT_ID();
  SET pQueuedPacketID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertResourceStatus$$
CREATE PROCEDURE PRC_InsertResourceStatus(OUT pReturnVal INT, IN pResourceStatusName VARCHAR(4000), IN pResourceStatusDescription VARCHAR(4000), IN pActive BOOLEAN, OUT pResourceStatusID INT)
BEGIN
  INSERT INTO TBL_RESOURCE_STATUSES (ResourceStatusName, ResourceStatusDescription, Active)
    VALUES (pResourceStatusName, pResourceStatusDescription, pActive);
  SET pReturnVal = LAST_INSERT_ID();
  SET pResourceStatusID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertResourceSubStatus$$
CREATE PROCEDURE PRC_InsertResourceSubStatus(OUT pReturnVal INT, IN pResourceSubStatusName VARCHAR(4000), IN pResourceSubStatusDescription VARCHAR(4000), IN pActive BOOLEAN, OUT pResourceSubStatusID INT)
BEGIN
  INSERT INTO TBL_RESOURCE_SUB_STATUSES (ResourceSubStatusName, ResourceSubStatusDescription, Active)
    VALUES (pResourceSubStatusName, pResourceSubStatusDescription, pActive);
  SET pReturnVal = LAST_INSERT_ID();
  SET pResourceSubStatusID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertResourceType$$
CREATE PROCEDURE PRC_InsertResourceType(OUT pReturnVal INT, IN pResourceTypeName VARCHAR(4000), IN pResourceTypeDescription VARCHAR(4000), IN pActive BOOLEAN, OUT pResourceTypeID INT)
BEGIN
  INSERT INTO TBL_RESOURCE_TYPES (ResourceTypeName, ResourceTypeDescription, Active)
    VALUES (pResourceTypeName, pResourceTypeDescription, pActive);
  SET pReturnVal = LAST_INSERT_ID();
  SET pResourceTypeID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertRoleType$$
CREATE PROCEDURE PRC_InsertRoleType(OUT pReturnVal INT, IN pRoleTypeName VARCHAR(4000), IN pDomainName VARCHAR(4000), IN pActive BOOLEAN, OUT pRoleTypeID INT)
BEGIN
  INSERT INTO TBL_ROLE_TYPES (RoleTypeName, DomainName, Active)
    VALUES (pRoleTypeName, pDomainName, pActive);
  SET pReturnVal = LAST_INSERT_ID();
  SET pRoleTypeID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertRoleTypeDescription$$
CREATE PROCEDURE PRC_InsertRoleTypeDescription(OUT pReturnVal INT, IN pRoleTypeID INT, IN pLanguage VARCHAR(4000), IN pRoleTypeDescription VARCHAR(4000), OUT pRoleTypeDescriptionID INT)
BEGIN
  INSERT INTO TBL_ROLE_TYPE_DESCRIPTIONS (RoleTypeID, Language, RoleTypeDescription)
    VALUES (pRoleTypeID, pLanguage, pRoleTypeDescription);
  SET pReturnVal = LAST_INSERT_ID();
  SET pRoleTypeDescriptionID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertRoster$$
CREATE PROCEDURE PRC_InsertRoster(OUT pReturnVal INT, IN pRosterOwnerJID VARCHAR(4000), OUT pRosterID INT)
BEGIN
  INSERT INTO TBL_ROSTERS (RosterOwnerJID)
    VALUES (pRosterOwnerJID);
  SET pReturnVal = LAST_INSERT_ID();
  SET pRosterID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertRosterUser$$
CREATE PROCEDURE PRC_InsertRosterUser(OUT pReturnVal INT, IN pRosterID INT, IN pSubscribeType VARCHAR(4000), IN pUserJID VARCHAR(4000), IN pUserName VARCHAR(4000), OUT pRosterUserID INT)
BEGIN
  INSERT INTO TBL_ROSTER_USERS (RosterID, SubscribeType, UserJID, UserName)
    VALUES (pRosterID, pSubscribeType, pUserJID, pUserName);
  SET pReturnVal = LAST_INSERT_ID();
  SET pRosterUserID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertRosterUserGroup$$
CREATE PROCEDURE PRC_InsertRosterUserGroup(OUT pReturnVal INT, IN pRosterUserID INT, IN pGroupName VARCHAR(4000), OUT pRosterUserGroupID INT)
BEGIN
  INSERT INTO TBL_ROSTER_USER_GROUPS (RosterUserID, GroupName)
    VALUES (pRosterUserID, pGroupName);
  SET pReturnVal = LAST_INSERT_ID();
  SET pRosterUserGroupID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertServer$$
CREATE PROCEDURE PRC_InsertServer(OUT pReturnVal INT, IN pServerName VARCHAR(4000), IN pMachineName VARCHAR(4000), IN pDomainName VARCHAR(4000), IN pServerStatusID INT, IN pClusterID INT, IN pServerDescription VARCHAR(4000), IN pServerConfigurationSize INT, IN pServerConfigurationXML LONGTEXT, OUT pServerID INT)
BEGIN
  INSERT INTO TBL_SERVERS (ServerName, MachineName, DomainName, ServerStatusID, ClusterID, ServerDescription, ServerConfigurationSize, ServerConfigurationXML)
    VALUES (pServerName, pMachineName, pDomainName, pServerStatusID, pClusterID, pServerDescription, pServerConfigurationSize, pServerConfigurationXML);
  SET pReturnVal = LAST_INSERT_ID();
  SET pServerID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertServerLicenseLease$$
CREATE PROCEDURE PRC_InsertServerLicenseLease(OUT pReturnVal INT, IN pServerID INT, IN pLicenseID INT, IN pLeaseStartDate DATETIME, IN pLeaseExpirationDate DATETIME, OUT pServerLicenseLeaseID INT)
BEGIN
  INSERT INTO TBL_SERVER_LICENSE_LEASES (ServerID, LicenseID, LeaseStartDate, LeaseExpirationDate)
    VALUES (pServerID, pLicenseID, pLeaseStartDate, pLeaseExpirationDate);
  SET pReturnVal = LAST_INSERT_ID();
  SET pServerLicenseLeaseID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertServerLogging$$
CREATE PROCEDURE PRC_InsertServerLogging(OUT pReturnVal INT, IN pServerID INT, IN pServerPropertyName VARCHAR(4000), IN pServerPropertyNewValue VARCHAR(4000), IN pServerPropertyOriginalValue VARCHAR(4000), IN pDateChanged DATETIME, IN pAuthorizedUserJID VARCHAR(4000), OUT pServerAuditID INT)
BEGIN
  INSERT INTO TBL_SERVER_LOGGING (ServerID, ServerPropertyName, ServerPropertyNewValue, ServerPropertyOriginalValue, DateChanged, AuthorizedUserJID)
    VALUES (pServerID, pServerPropertyName, pServerPropertyNewValue, pServerPropertyOriginalValue, pDateChanged, pAuthorizedUserJID);
  SET pReturnVal = LAST_INSERT_ID();
  SET pServerAuditID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertServerStatus$$
CREATE PROCEDURE PRC_InsertServerStatus(OUT pReturnVal INT, IN pServerStatusName VARCHAR(4000), IN pServerStatusDescription VARCHAR(4000), IN pActive BOOLEAN, OUT pServerStatusID INT)
BEGIN
  INSERT INTO TBL_SERVER_STATUSES (ServerStatusName, ServerStatusDescription, Active)
    VALUES (pServerStatusName, pServerStatusDescription, pActive);
  SET pReturnVal = LAST_INSERT_ID();
  SET pServerStatusID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertServerWatchdog$$
CREATE PROCEDURE PRC_InsertServerWatchdog(OUT pReturnVal INT, IN pServerID INT, IN pLastCheckedInDate DATETIME, IN pMaxDateIntervalMinutes INT)
BEGIN
  INSERT INTO TBL_SERVER_WATCHDOGS (ServerID, LastCheckedInDate, MaxDateIntervalMinutes)
    VALUES (pServerID, pLastCheckedInDate, pMaxDateIntervalMinutes);
  SET pReturnVal = LAST_INSERT_ID();
END$$

DROP PROCEDURE IF EXISTS PRC_InsertStorageType$$
CREATE PROCEDURE PRC_InsertStorageType(OUT pReturnVal INT, IN pStorageTypeName VARCHAR(4000), IN pStorageTypeDescription VARCHAR(4000), IN pActive BOOLEAN, OUT pStorageTypeID INT)
BEGIN
  INSERT INTO TBL_STORAGE_TYPES (StorageTypeName, StorageTypeDescription, Active)
    VALUES (pStorageTypeName, pStorageTypeDescription, pActive);
  SET pReturnVal = LAST_INSERT_ID();
  SET pStorageTypeID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertUser$$
CREATE PROCEDURE PRC_InsertUser(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pUserJIDDomain VARCHAR(4000), IN pUserJIDNode VARCHAR(4000), IN pLastLoginDate DATETIME, IN pLastLogoffDate DATETIME, OUT pUserID INT)
BEGIN
  INSERT INTO TBL_USERS (UserJID, UserJIDDomain, UserJIDNode, LastLoginDate, LastLogoffDate)
    VALUES (pUserJID, pUserJIDDomain, pUserJIDNode, pLastLoginDate, pLastLogoffDate);
  SET pReturnVal = LAST_INSERT_ID();
  SET pUserID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertUserLogging$$
CREATE PROCEDURE PRC_InsertUserLogging(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pUserPropertyName VARCHAR(4000), IN pUserPropertyNewValue VARCHAR(4000), IN pUserPropertyOriginalValue VARCHAR(4000), IN pDateChanged DATETIME, IN pAuthorizedUserJID VARCHAR(4000), OUT pUserAuditID INT)
BEGIN
  INSERT INTO TBL_USER_LOGGING (UserJID, UserPropertyName, UserPropertyNewValue, UserPropertyOriginalValue, DateChanged, AuthorizedUserJID)
    VALUES (pUserJID, pUserPropertyName, pUserPropertyNewValue, pUserPropertyOriginalValue, pDateChanged, pAuthorizedUserJID);
  SET pReturnVal = LAST_INSERT_ID();
  SET pUserAuditID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertUserResource$$
CREATE PROCEDURE PRC_InsertUserResource(OUT pReturnVal INT, IN pUserResourceJID VARCHAR(4000), IN pUserJID VARCHAR(4000), IN pServerID INT, IN pResourceStatusID INT, IN pResourceSubStatusID INT, IN pResourceStatusFreeText VARCHAR(4000), IN pRetrievedRoster BOOLEAN, IN pResourceTypeID INT, IN pPriority INT, IN pLastActivityTime DATETIME, IN pLastPresencePacketDate DATETIME, IN pLastPresencePacketSize INT, IN pLastPresencePacketXML LONGTEXT, OUT pUserResourceID INT)
BEGIN
  INSERT INTO TBL_USER_RESOURCES (UserResourceJID, UserJID, ServerID, ResourceStatusID, ResourceSubStatusID, ResourceStatusFreeText, RetrievedRoster, ResourceTypeID, Priority, LastActivityTime, LastPresencePacketDate, LastPresencePacketSize, LastPresencePacketXML)
    VALUES (pUserResourceJID, pUserJID, pServerID, pResourceStatusID, pResourceSubStatusID, pResourceStatusFreeText, pRetrievedRoster, pResourceTypeID, pPriority, pLastActivityTime, pLastPresencePacketDate, pLastPresencePacketSize, pLastPresencePacketXML);
  SET pReturnVal = LAST_INSERT_ID();
  SET pUserResourceID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertUserStorage$$
CREATE PROCEDURE PRC_InsertUserStorage(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pStorageTypeID INT, IN pStorageNamespace VARCHAR(4000), IN pStorageSize INT, IN pStorageXML LONGTEXT, OUT pUserStorageID INT)
BEGIN
  INSERT INTO TBL_USER_STORAGES (UserJID, StorageTypeID, StorageNamespace, StorageSize, StorageXML)
    VALUES (pUserJID, pStorageTypeID, pStorageNamespace, pStorageSize, pStorageXML);
  SET pReturnVal = LAST_INSERT_ID();
  SET pUserStorageID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InsertXMPPUserRole$$
CREATE PROCEDURE PRC_InsertXMPPUserRole(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pRoleTypeID INT, IN pCreatedDate DATETIME, OUT pXMPPUserRoleID INT)
BEGIN
  INSERT INTO TBL_XMPP_USER_ROLES (UserJID, RoleTypeID, CreatedDate)
    VALUES (pUserJID, pRoleTypeID, pCreatedDate);
  SET pReturnVal = LAST_INSERT_ID();
  SET pXMPPUserRoleID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_InvalidateLicense$$
CREATE PROCEDURE PRC_InvalidateLicense(OUT pReturnVal INT, IN pLicenseID INT)
BEGIN
  UPDATE TBL_LICENSES SET IsLicenseValid = 0 WHERE LicenseID = pLicenseID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_RPT_ReadLicenseViolations$$
CREATE PROCEDURE PRC_RPT_ReadLicenseViolations(OUT pReturnVal INT, IN pStartDate DATETIME, IN pEndDate DATETIME)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_LICENSE_VIOLATIONS WHERE ViolationDate BETWEEN pStartDate AND pEndDate ORDER BY ViolationDate;
END$$

DROP PROCEDURE IF EXISTS PRC_RPT_ReadPacketLogging$$
CREATE PROCEDURE PRC_RPT_ReadPacketLogging(OUT pReturnVal INT, IN pPacketTypeID INT, IN pThreadID VARCHAR(4000), IN pFromUserJIDDomain VARCHAR(4000), IN pFromUserJIDNode VARCHAR(4000), IN pFromUserJIDResource VARCHAR(4000), IN pToUserJIDDomain VARCHAR(4000), IN pToUserJIDNode VARCHAR(4000), IN pToUserJIDResource VARCHAR(4000), IN pDatePacketSentStartDate DATETIME, IN pDatePacketSentEndDate DATETIME, IN pPacketMinSizeLimit INT, IN pPacketMaxSizeLimit INT, IN pMaxPacketsReturned INT)
BEGIN
  DECLARE vCount INT DEFAULT 2147483647;
  IF pMaxPacketsReturned > 0 THEN SET vCount = pMaxPacketsReturned; END IF;
  SET pReturnVal = 0;
  SELECT * FROM TBL_PACKET_LOGGING
    WHERE (pPacketTypeID IS NULL OR pPacketTypeID <= 0 OR PacketTypeID = pPacketTypeID)
      AND (pThreadID IS NULL OR pThreadID = '' OR ThreadID = pThreadID)
      AND (pDatePacketSentStartDate IS NULL OR DatePacketSent >= pDatePacketSentStartDate)
      AND (pDatePacketSentEndDate IS NULL OR DatePacketSent <= pDatePacketSentEndDate)
      AND (pPacketMinSizeLimit IS NULL OR pPacketMinSizeLimit <= 0 OR PacketSize >= pPacketMinSizeLimit)
      AND (pPacketMaxSizeLimit IS NULL OR pPacketMaxSizeLimit <= 0 OR PacketSize <= pPacketMaxSizeLimit)
      AND (pFromUserJIDDomain IS NULL OR pFromUserJIDDomain = '' OR FromUserJIDDomain = pFromUserJIDDomain) AND (pFromUserJIDNode IS NULL OR pFromUserJIDNode = '' OR FromUserJIDNode = pFromUserJIDNode) AND (pFromUserJIDResource IS NULL OR pFromUserJIDResource = '' OR FromUserJIDResource = pFromUserJIDResource) AND (pToUserJIDDomain IS NULL OR pToUserJIDDomain = '' OR ToUserJIDDomain = pToUserJIDDomain) AND (pToUserJIDNode IS NULL OR pToUserJIDNode = '' OR ToUserJIDNode = pToUserJIDNode) AND (pToUserJIDResource IS NULL OR pToUserJIDResource = '' OR ToUserJIDResource = pToUserJIDResource)
    ORDER BY DatePacketSent, PacketAuditID LIMIT vCount;
END$$

DROP PROCEDURE IF EXISTS PRC_RPT_ReadTopActiveUsers$$
CREATE PROCEDURE PRC_RPT_ReadTopActiveUsers(OUT pReturnVal INT, IN pStartDate DATETIME, IN pEndDate DATETIME)
BEGIN
  SET pReturnVal = 0;
  SELECT u.UserJID, u.LastLoginDate, u.LastLogoffDate FROM TBL_USERS u
    WHERE u.LastLoginDate BETWEEN pStartDate AND pEndDate
    ORDER BY u.LastLoginDate DESC LIMIT 100;
END$$

DROP PROCEDURE IF EXISTS PRC_RPT_ReadTopInActiveUsers$$
CREATE PROCEDURE PRC_RPT_ReadTopInActiveUsers(OUT pReturnVal INT, IN pStartDate DATETIME, IN pEndDate DATETIME)
BEGIN
  SET pReturnVal = 0;
  SELECT u.UserJID, u.LastLoginDate, u.LastLogoffDate FROM TBL_USERS u
    WHERE u.LastLoginDate IS NULL OR u.LastLoginDate NOT BETWEEN pStartDate AND pEndDate
    ORDER BY u.LastLoginDate LIMIT 100;
END$$

DROP PROCEDURE IF EXISTS PRC_RPT_ReadTopStorageUsers$$
CREATE PROCEDURE PRC_RPT_ReadTopStorageUsers(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT s.UserJID, SUM(s.StorageSize) AS StorageSize, COUNT(*) AS StorageCount FROM TBL_USER_STORAGES s
    GROUP BY s.UserJID ORDER BY StorageSize DESC LIMIT 100;
END$$

DROP PROCEDURE IF EXISTS PRC_RPT_ReadUsersOnline$$
CREATE PROCEDURE PRC_RPT_ReadUsersOnline(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT ur.UserResourceID, ur.UserResourceJID, ur.UserJID, ur.ServerID, s.ServerName, ur.ResourceStatusID, ur.ResourceSubStatusID,
         ur.ResourceStatusFreeText, ur.RetrievedRoster, ur.ResourceTypeID, ur.Priority, ur.LastActivityTime, ur.LastPresencePacketDate,
         ur.LastPresencePacketSize, ur.LastPresencePacketXML
    FROM TBL_USER_RESOURCES ur LEFT JOIN TBL_SERVERS s ON s.ServerID = ur.ServerID
    WHERE ur.ResourceStatusID = 102 ORDER BY ur.UserJID, ur.UserResourceJID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadAllServerWatchdoges$$
CREATE PROCEDURE PRC_ReadAllServerWatchdoges(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_SERVER_WATCHDOGS ORDER BY ServerWatchdogID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadAllUserResources$$
CREATE PROCEDURE PRC_ReadAllUserResources(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT ur.UserResourceID, ur.UserResourceJID, ur.UserJID, ur.ServerID, s.ServerName, ur.ResourceStatusID, ur.ResourceSubStatusID,
         ur.ResourceStatusFreeText, ur.RetrievedRoster, ur.ResourceTypeID, ur.Priority, ur.LastActivityTime, ur.LastPresencePacketDate,
         ur.LastPresencePacketSize, ur.LastPresencePacketXML
    FROM TBL_USER_RESOURCES ur LEFT JOIN TBL_SERVERS s ON s.ServerID = ur.ServerID
    ORDER BY ur.UserResourceID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadAllUsers$$
CREATE PROCEDURE PRC_ReadAllUsers(OUT pReturnVal INT, IN pMaxRecordsReturned INT, IN pPageSize INT, IN pPageNumber INT)
BEGIN
  DECLARE vOffset INT DEFAULT 0;
  DECLARE vCount INT DEFAULT 2147483647;
  IF pPageSize > 0 THEN
    SET vOffset = (GREATEST(IFNULL(pPageNumber, 1), 1) - 1) * pPageSize;
    SET vCount = pPageSize;
  END IF;
  IF pMaxRecordsReturned > 0 THEN
    SET vCount = LEAST(vCount, GREATEST(pMaxRecordsReturned - vOffset, 0));
  END IF;
  SET pReturnVal = 0;
  SELECT u.UserID, u.UserJID, u.UserJIDDomain, u.UserJIDNode, u.LastLoginDate, u.LastLogoffDate FROM TBL_USERS u ORDER BY u.UserJID LIMIT vOffset, vCount;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadBroadcastRecipients$$
CREATE PROCEDURE PRC_ReadBroadcastRecipients(OUT pReturnVal INT, IN pPacketAuditID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_BROADCAST_RECIPIENTS WHERE PacketAuditID = pPacketAuditID ORDER BY BroadcastRecipientID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadClusterByID$$
CREATE PROCEDURE PRC_ReadClusterByID(OUT pReturnVal INT, IN pClusterID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_CLUSTERS WHERE ClusterID = pClusterID ORDER BY ClusterID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadClusterByName$$
CREATE PROCEDURE PRC_ReadClusterByName(OUT pReturnVal INT, IN pClusterName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_CLUSTERS WHERE ClusterName = pClusterName ORDER BY ClusterID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadClusterLoggingByClusterID$$
CREATE PROCEDURE PRC_ReadClusterLoggingByClusterID(OUT pReturnVal INT, IN pClusterID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_CLUSTER_LOGGING WHERE ClusterID = pClusterID ORDER BY ClusterAuditID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadClusterLoggingByID$$
CREATE PROCEDURE PRC_ReadClusterLoggingByID(OUT pReturnVal INT, IN pClusterAuditID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_CLUSTER_LOGGING WHERE ClusterAuditID = pClusterAuditID ORDER BY ClusterAuditID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadClusters$$
CREATE PROCEDURE PRC_ReadClusters(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_CLUSTERS ORDER BY ClusterID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadGatewayXMPPUserByID$$
CREATE PROCEDURE PRC_ReadGatewayXMPPUserByID(OUT pReturnVal INT, IN pXMPPUserID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT x.XMPPUserID, x.UserJID, x.UserName, x.TextPassword, x.HashPassword, x.RequiredAuthenticationType
    FROM TBL_XMPP_USERS x WHERE x.XMPPUserID = pXMPPUserID;
  SELECT xr.XMPPUserRoleID, x.XMPPUserID, xr.UserJID, xr.RoleTypeID, rt.RoleTypeName, rt.DomainName
    FROM TBL_XMPP_USERS x
    JOIN TBL_XMPP_USER_ROLES xr ON xr.UserJID = x.UserJID
    JOIN TBL_ROLE_TYPES rt ON rt.RoleTypeID = xr.RoleTypeID
    WHERE x.XMPPUserID = pXMPPUserID ORDER BY xr.XMPPUserRoleID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadGatewayXMPPUserByUserJID$$
CREATE PROCEDURE PRC_ReadGatewayXMPPUserByUserJID(OUT pReturnVal INT, IN pUserJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT x.XMPPUserID, x.UserJID, x.UserName, x.TextPassword, x.HashPassword, x.RequiredAuthenticationType
    FROM TBL_XMPP_USERS x WHERE x.UserJID = pUserJID;
  SELECT xr.XMPPUserRoleID, x.XMPPUserID, xr.UserJID, xr.RoleTypeID, rt.RoleTypeName, rt.DomainName
    FROM TBL_XMPP_USERS x
    JOIN TBL_XMPP_USER_ROLES xr ON xr.UserJID = x.UserJID
    JOIN TBL_ROLE_TYPES rt ON rt.RoleTypeID = xr.RoleTypeID
    WHERE x.UserJID = pUserJID ORDER BY xr.XMPPUserRoleID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadLatestDraretroDatabaseVersion$$
CREATE PROCEDURE PRC_ReadLatestDraretroDatabaseVersion(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT MAX(DatabaseVersion) AS MaxDatabaseVersion FROM TBL_DRARETRO_VERSIONS;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadLicenseByID$$
CREATE PROCEDURE PRC_ReadLicenseByID(OUT pReturnVal INT, IN pLicenseID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_LICENSES WHERE LicenseID = pLicenseID ORDER BY LicenseID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadLicenseViolations$$
CREATE PROCEDURE PRC_ReadLicenseViolations(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_LICENSE_VIOLATIONS ORDER BY LicenseViolationID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadLicenseViolationsByServerID$$
CREATE PROCEDURE PRC_ReadLicenseViolationsByServerID(OUT pReturnVal INT, IN pServerID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_LICENSE_VIOLATIONS WHERE ServerID = pServerID ORDER BY LicenseViolationID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadLicenseViolationsByUserJID$$
CREATE PROCEDURE PRC_ReadLicenseViolationsByUserJID(OUT pReturnVal INT, IN pUserJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_LICENSE_VIOLATIONS WHERE UserJID = pUserJID ORDER BY LicenseViolationID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadLicensedServers$$
CREATE PROCEDURE PRC_ReadLicensedServers(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT s.* FROM TBL_SERVERS s
    WHERE EXISTS (SELECT 1 FROM TBL_LICENSES l WHERE l.ServerID = s.ServerID AND l.IsLicenseValid = 1)
    ORDER BY s.ServerID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadLicenses$$
CREATE PROCEDURE PRC_ReadLicenses(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_LICENSES ORDER BY LicenseID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadLicensesByServerID$$
CREATE PROCEDURE PRC_ReadLicensesByServerID(OUT pReturnVal INT, IN pServerID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_LICENSES WHERE ServerID = pServerID ORDER BY LicenseID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupByID$$
CREATE PROCEDURE PRC_ReadManagedGroupByID(OUT pReturnVal INT, IN pManagedGroupID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUPS WHERE ManagedGroupID = pManagedGroupID ORDER BY ManagedGroupID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupByManagedGroupJID$$
CREATE PROCEDURE PRC_ReadManagedGroupByManagedGroupJID(OUT pReturnVal INT, IN pManagedGroupJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUPS WHERE ManagedGroupJID = pManagedGroupJID ORDER BY ManagedGroupID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupMemberByID$$
CREATE PROCEDURE PRC_ReadManagedGroupMemberByID(OUT pReturnVal INT, IN pManagedGroupMemberID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_MEMBERS WHERE ManagedGroupMemberID = pManagedGroupMemberID ORDER BY ManagedGroupMemberID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupMemberKeyValueByID$$
CREATE PROCEDURE PRC_ReadManagedGroupMemberKeyValueByID(OUT pReturnVal INT, IN pManagedGroupMemberKeyValueID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_MEMBER_KEY_VALUES WHERE ManagedGroupMemberKeyValueID = pManagedGroupMemberKeyValueID ORDER BY ManagedGroupMemberKeyValueID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupMemberKeyValueByKeyName$$
CREATE PROCEDURE PRC_ReadManagedGroupMemberKeyValueByKeyName(OUT pReturnVal INT, IN pManagedGroupMemberID INT, IN pKeyName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_MEMBER_KEY_VALUES WHERE ManagedGroupMemberID = pManagedGroupMemberID AND KeyName = pKeyName ORDER BY ManagedGroupMemberKeyValueID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupMemberKeyValues$$
CREATE PROCEDURE PRC_ReadManagedGroupMemberKeyValues(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_MEMBER_KEY_VALUES ORDER BY ManagedGroupMemberKeyValueID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupMemberKeyValuesByManagedGroupMember$$
CREATE PROCEDURE PRC_ReadManagedGroupMemberKeyValuesByManagedGroupMember(OUT pReturnVal INT, IN pManagedGroupMemberID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_MEMBER_KEY_VALUES WHERE ManagedGroupMemberID = pManagedGroupMemberID ORDER BY ManagedGroupMemberKeyValueID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupMemberTypeByID$$
CREATE PROCEDURE PRC_ReadManagedGroupMemberTypeByID(OUT pReturnVal INT, IN pManagedGroupMemberTypeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_MEMBER_TYPES WHERE ManagedGroupMemberTypeID = pManagedGroupMemberTypeID ORDER BY ManagedGroupMemberTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupMemberTypeByName$$
CREATE PROCEDURE PRC_ReadManagedGroupMemberTypeByName(OUT pReturnVal INT, IN pManagedGroupMemberTypeName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_MEMBER_TYPES WHERE ManagedGroupMemberTypeName = pManagedGroupMemberTypeName ORDER BY ManagedGroupMemberTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupMemberTypes$$
CREATE PROCEDURE PRC_ReadManagedGroupMemberTypes(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_MEMBER_TYPES ORDER BY ManagedGroupMemberTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupMembers$$
CREATE PROCEDURE PRC_ReadManagedGroupMembers(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_MEMBERS ORDER BY ManagedGroupMemberID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupMembersByManagedGroupID$$
CREATE PROCEDURE PRC_ReadManagedGroupMembersByManagedGroupID(OUT pReturnVal INT, IN pManagedGroupID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_MEMBERS WHERE ManagedGroupID = pManagedGroupID ORDER BY ManagedGroupMemberID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupOwnerByID$$
CREATE PROCEDURE PRC_ReadManagedGroupOwnerByID(OUT pReturnVal INT, IN pManagedGroupOwnerID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_OWNERS WHERE ManagedGroupOwnerID = pManagedGroupOwnerID ORDER BY ManagedGroupOwnerID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupOwnerKeyValueByID$$
CREATE PROCEDURE PRC_ReadManagedGroupOwnerKeyValueByID(OUT pReturnVal INT, IN pManagedGroupOwnerKeyValueID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_OWNER_KEY_VALUES WHERE ManagedGroupOwnerKeyValueID = pManagedGroupOwnerKeyValueID ORDER BY ManagedGroupOwnerKeyValueID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupOwnerKeyValueByKeyName$$
CREATE PROCEDURE PRC_ReadManagedGroupOwnerKeyValueByKeyName(OUT pReturnVal INT, IN pManagedGroupOwnerID INT, IN pKeyName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_OWNER_KEY_VALUES WHERE ManagedGroupOwnerID = pManagedGroupOwnerID AND KeyName = pKeyName ORDER BY ManagedGroupOwnerKeyValueID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupOwnerKeyValues$$
CREATE PROCEDURE PRC_ReadManagedGroupOwnerKeyValues(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_OWNER_KEY_VALUES ORDER BY ManagedGroupOwnerKeyValueID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupOwnerKeyValuesByManagedGroupOwner$$
CREATE PROCEDURE PRC_ReadManagedGroupOwnerKeyValuesByManagedGroupOwner(OUT pReturnVal INT, IN pManagedGroupOwnerID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_OWNER_KEY_VALUES WHERE ManagedGroupOwnerID = pManagedGroupOwnerID ORDER BY ManagedGroupOwnerKeyValueID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupOwnerTypeByID$$
CREATE PROCEDURE PRC_ReadManagedGroupOwnerTypeByID(OUT pReturnVal INT, IN pManagedGroupOwnerTypeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_OWNER_TYPES WHERE ManagedGroupOwnerTypeID = pManagedGroupOwnerTypeID ORDER BY ManagedGroupOwnerTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupOwnerTypeByName$$
CREATE PROCEDURE PRC_ReadManagedGroupOwnerTypeByName(OUT pReturnVal INT, IN pManagedGroupOwnerTypeName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_OWNER_TYPES WHERE ManagedGroupOwnerTypeName = pManagedGroupOwnerTypeName ORDER BY ManagedGroupOwnerTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupOwnerTypes$$
CREATE PROCEDURE PRC_ReadManagedGroupOwnerTypes(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_OWNER_TYPES ORDER BY ManagedGroupOwnerTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupOwners$$
CREATE PROCEDURE PRC_ReadManagedGroupOwners(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_OWNERS ORDER BY ManagedGroupOwnerID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupOwnersByManagedGroupID$$
CREATE PROCEDURE PRC_ReadManagedGroupOwnersByManagedGroupID(OUT pReturnVal INT, IN pManagedGroupID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUP_OWNERS WHERE ManagedGroupID = pManagedGroupID ORDER BY ManagedGroupOwnerID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupTreeByID$$
CREATE PROCEDURE PRC_ReadManagedGroupTreeByID(OUT pReturnVal INT, IN pManagedGroupID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT g.* FROM TBL_MANAGED_GROUPS g WHERE g.ManagedGroupID = pManagedGroupID;
  SELECT m.* FROM TBL_MANAGED_GROUP_MEMBERS m JOIN TBL_MANAGED_GROUPS g ON g.ManagedGroupID = m.ManagedGroupID WHERE g.ManagedGroupID = pManagedGroupID ORDER BY m.ManagedGroupMemberID;
  SELECT k.* FROM TBL_MANAGED_GROUP_MEMBER_KEY_VALUES k JOIN TBL_MANAGED_GROUP_MEMBERS m ON m.ManagedGroupMemberID = k.ManagedGroupMemberID
    JOIN TBL_MANAGED_GROUPS g ON g.ManagedGroupID = m.ManagedGroupID WHERE g.ManagedGroupID = pManagedGroupID ORDER BY k.ManagedGroupMemberKeyValueID;
  SELECT o.* FROM TBL_MANAGED_GROUP_OWNERS o JOIN TBL_MANAGED_GROUPS g ON g.ManagedGroupID = o.ManagedGroupID WHERE g.ManagedGroupID = pManagedGroupID ORDER BY o.ManagedGroupOwnerID;
  SELECT k.* FROM TBL_MANAGED_GROUP_OWNER_KEY_VALUES k JOIN TBL_MANAGED_GROUP_OWNERS o ON o.ManagedGroupOwnerID = k.ManagedGroupOwnerID
    JOIN TBL_MANAGED_GROUPS g ON g.ManagedGroupID = o.ManagedGroupID WHERE g.ManagedGroupID = pManagedGroupID ORDER BY k.ManagedGroupOwnerKeyValueID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupTreeByManagedGroupJID$$
CREATE PROCEDURE PRC_ReadManagedGroupTreeByManagedGroupJID(OUT pReturnVal INT, IN pManagedGroupJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT g.* FROM TBL_MANAGED_GROUPS g WHERE g.ManagedGroupJID = pManagedGroupJID;
  SELECT m.* FROM TBL_MANAGED_GROUP_MEMBERS m JOIN TBL_MANAGED_GROUPS g ON g.ManagedGroupID = m.ManagedGroupID WHERE g.ManagedGroupJID = pManagedGroupJID ORDER BY m.ManagedGroupMemberID;
  SELECT k.* FROM TBL_MANAGED_GROUP_MEMBER_KEY_VALUES k JOIN TBL_MANAGED_GROUP_MEMBERS m ON m.ManagedGroupMemberID = k.ManagedGroupMemberID
    JOIN TBL_MANAGED_GROUPS g ON g.ManagedGroupID = m.ManagedGroupID WHERE g.ManagedGroupJID = pManagedGroupJID ORDER BY k.ManagedGroupMemberKeyValueID;
  SELECT o.* FROM TBL_MANAGED_GROUP_OWNERS o JOIN TBL_MANAGED_GROUPS g ON g.ManagedGroupID = o.ManagedGroupID WHERE g.ManagedGroupJID = pManagedGroupJID ORDER BY o.ManagedGroupOwnerID;
  SELECT k.* FROM TBL_MANAGED_GROUP_OWNER_KEY_VALUES k JOIN TBL_MANAGED_GROUP_OWNERS o ON o.ManagedGroupOwnerID = k.ManagedGroupOwnerID
    JOIN TBL_MANAGED_GROUPS g ON g.ManagedGroupID = o.ManagedGroupID WHERE g.ManagedGroupJID = pManagedGroupJID ORDER BY k.ManagedGroupOwnerKeyValueID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroups$$
CREATE PROCEDURE PRC_ReadManagedGroups(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUPS ORDER BY ManagedGroupID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupsByContainedManagedGroupJID$$
CREATE PROCEDURE PRC_ReadManagedGroupsByContainedManagedGroupJID(OUT pReturnVal INT, IN pContainedManagedGroupJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT g.* FROM TBL_MANAGED_GROUPS g
    WHERE EXISTS (SELECT 1 FROM TBL_MANAGED_GROUP_MEMBERS m WHERE m.ManagedGroupID = g.ManagedGroupID AND m.ContainedManagedGroupJID = pContainedManagedGroupJID)
    ORDER BY g.ManagedGroupID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupsByContainedRoleName$$
CREATE PROCEDURE PRC_ReadManagedGroupsByContainedRoleName(OUT pReturnVal INT, IN pContainedRoleName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT g.* FROM TBL_MANAGED_GROUPS g
    WHERE EXISTS (SELECT 1 FROM TBL_MANAGED_GROUP_MEMBERS m WHERE m.ManagedGroupID = g.ManagedGroupID AND m.ContainedRoleName = pContainedRoleName)
    ORDER BY g.ManagedGroupID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupsByContainedRoleNamesList$$
CREATE PROCEDURE PRC_ReadManagedGroupsByContainedRoleNamesList(OUT pReturnVal INT, IN pDelimiter VARCHAR(4000), IN pContainedRoleNamesList LONGTEXT)
BEGIN
  SET pReturnVal = 0;
  SELECT g.* FROM TBL_MANAGED_GROUPS g
    WHERE EXISTS (SELECT 1 FROM TBL_MANAGED_GROUP_MEMBERS m WHERE m.ManagedGroupID = g.ManagedGroupID AND m.ContainedRoleName IS NOT NULL AND m.ContainedRoleName <> ''
        AND LOCATE(CONCAT(pDelimiter, m.ContainedRoleName, pDelimiter), CONCAT(pDelimiter, pContainedRoleNamesList)) > 0)
    ORDER BY g.ManagedGroupID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupsByContainedUserJID$$
CREATE PROCEDURE PRC_ReadManagedGroupsByContainedUserJID(OUT pReturnVal INT, IN pContainedUserJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT g.* FROM TBL_MANAGED_GROUPS g
    WHERE EXISTS (SELECT 1 FROM TBL_MANAGED_GROUP_MEMBERS m WHERE m.ManagedGroupID = g.ManagedGroupID AND (m.ContainedInternalUserJID = pContainedUserJID OR m.ContainedExternalUserJID = pContainedUserJID))
    ORDER BY g.ManagedGroupID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadManagedGroupsByDomain$$
CREATE PROCEDURE PRC_ReadManagedGroupsByDomain(OUT pReturnVal INT, IN pDomainName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MANAGED_GROUPS WHERE DomainName = pDomainName ORDER BY ManagedGroupID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadPacketLoggingByID$$
CREATE PROCEDURE PRC_ReadPacketLoggingByID(OUT pReturnVal INT, IN pPacketAuditID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PACKET_LOGGING WHERE PacketAuditID = pPacketAuditID ORDER BY PacketAuditID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadPacketLoggingFromUserJIDDomains$$
CREATE PROCEDURE PRC_ReadPacketLoggingFromUserJIDDomains(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT DISTINCT FromUserJIDDomain AS Domain FROM TBL_PACKET_LOGGING WHERE FromUserJIDDomain IS NOT NULL ORDER BY Domain;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadPacketLoggingToUserJIDDomains$$
CREATE PROCEDURE PRC_ReadPacketLoggingToUserJIDDomains(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT DISTINCT ToUserJIDDomain AS Domain FROM TBL_PACKET_LOGGING WHERE ToUserJIDDomain IS NOT NULL ORDER BY Domain;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadPacketLoggingUserJIDDomains$$
CREATE PROCEDURE PRC_ReadPacketLoggingUserJIDDomains(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT Domain FROM (SELECT FromUserJIDDomain AS Domain FROM TBL_PACKET_LOGGING
                      UNION SELECT ToUserJIDDomain FROM TBL_PACKET_LOGGING) d
    WHERE Domain IS NOT NULL ORDER BY Domain;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadPacketLoggingWithPaging$$
CREATE PROCEDURE PRC_ReadPacketLoggingWithPaging(OUT pReturnVal INT, IN pPacketTypeID INT, IN pThreadID VARCHAR(4000), IN pUserJIDDomain1 VARCHAR(4000), IN pUserJIDNode1 VARCHAR(4000), IN pUserJIDResource1 VARCHAR(4000), IN pUserJIDDomain2 VARCHAR(4000), IN pUserJIDNode2 VARCHAR(4000), IN pUserJIDResource2 VARCHAR(4000), IN pDatePacketSentStartDate DATETIME, IN pDatePacketSentEndDate DATETIME, IN pPacketMinSizeLimit INT, IN pPacketMaxSizeLimit INT, IN pMaxPacketsReturned INT, IN pPageSize INT, IN pPageNumber INT)
BEGIN
  DECLARE vOffset INT DEFAULT 0;
  DECLARE vCount INT DEFAULT 2147483647;
  IF pPageSize > 0 THEN
    SET vOffset = (GREATEST(IFNULL(pPageNumber, 1), 1) - 1) * pPageSize;
    SET vCount = pPageSize;
  END IF;
  IF pMaxPacketsReturned > 0 THEN
    SET vCount = LEAST(vCount, GREATEST(pMaxPacketsReturned - vOffset, 0));
  END IF;
  SET pReturnVal = 0;
  SELECT *, COUNT(*) OVER () AS ActualMaxRecords FROM TBL_PACKET_LOGGING
    WHERE (pPacketTypeID IS NULL OR pPacketTypeID <= 0 OR PacketTypeID = pPacketTypeID)
      AND (pThreadID IS NULL OR pThreadID = '' OR ThreadID = pThreadID)
      AND (pDatePacketSentStartDate IS NULL OR DatePacketSent >= pDatePacketSentStartDate)
      AND (pDatePacketSentEndDate IS NULL OR DatePacketSent <= pDatePacketSentEndDate)
      AND (pPacketMinSizeLimit IS NULL OR pPacketMinSizeLimit <= 0 OR PacketSize >= pPacketMinSizeLimit)
      AND (pPacketMaxSizeLimit IS NULL OR pPacketMaxSizeLimit <= 0 OR PacketSize <= pPacketMaxSizeLimit)
      AND (((pUserJIDDomain1 IS NULL OR pUserJIDDomain1 = '' OR FromUserJIDDomain = pUserJIDDomain1) AND (pUserJIDNode1 IS NULL OR pUserJIDNode1 = '' OR FromUserJIDNode = pUserJIDNode1) AND (pUserJIDResource1 IS NULL OR pUserJIDResource1 = '' OR FromUserJIDResource = pUserJIDResource1) AND (pUserJIDDomain2 IS NULL OR pUserJIDDomain2 = '' OR ToUserJIDDomain = pUserJIDDomain2) AND (pUserJIDNode2 IS NULL OR pUserJIDNode2 = '' OR ToUserJIDNode = pUserJIDNode2) AND (pUserJIDResource2 IS NULL OR pUserJIDResource2 = '' OR ToUserJIDResource = pUserJIDResource2))
        OR ((pUserJIDDomain2 IS NULL OR pUserJIDDomain2 = '' OR FromUserJIDDomain = pUserJIDDomain2) AND (pUserJIDNode2 IS NULL OR pUserJIDNode2 = '' OR FromUserJIDNode = pUserJIDNode2) AND (pUserJIDResource2 IS NULL OR pUserJIDResource2 = '' OR FromUserJIDResource = pUserJIDResource2) AND (pUserJIDDomain1 IS NULL OR pUserJIDDomain1 = '' OR ToUserJIDDomain = pUserJIDDomain1) AND (pUserJIDNode1 IS NULL OR pUserJIDNode1 = '' OR ToUserJIDNode = pUserJIDNode1) AND (pUserJIDResource1 IS NULL OR pUserJIDResource1 = '' OR ToUserJIDResource = pUserJIDResource1)))
    ORDER BY DatePacketSent, PacketAuditID LIMIT vOffset, vCount;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadPacketTypeByID$$
CREATE PROCEDURE PRC_ReadPacketTypeByID(OUT pReturnVal INT, IN pPacketTypeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PACKET_TYPES WHERE PacketTypeID = pPacketTypeID ORDER BY PacketTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadPacketTypeByName$$
CREATE PROCEDURE PRC_ReadPacketTypeByName(OUT pReturnVal INT, IN pPacketTypeName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PACKET_TYPES WHERE PacketTypeName = pPacketTypeName ORDER BY PacketTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadPacketTypes$$
CREATE PROCEDURE PRC_ReadPacketTypes(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PACKET_TYPES ORDER BY PacketTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadQueuedPacketsByToUserJID$$
CREATE PROCEDURE PRC_ReadQueuedPacketsByToUserJID(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pPacketSizeLimit INT)
BEGIN
  SET pReturnVal = 0;
  SELECT QueuedPacketID, PacketTypeID, FromUserJID, ToUserJID, DatePacketQueued, PacketSize, PacketXML
    FROM (SELECT q.*, SUM(q.PacketSize) OVER (ORDER BY q.QueuedPacketID) AS RunningSize
            FROM TBL_QUEUED_PACKETS q WHERE q.ToUserJID = pUserJID) t
    WHERE pPacketSizeLimit IS NULL OR pPacketSizeLimit <= 0 OR t.RunningSize <= pPacketSizeLimit
    ORDER BY QueuedPacketID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadResourceStatusByID$$
CREATE PROCEDURE PRC_ReadResourceStatusByID(OUT pReturnVal INT, IN pResourceStatusID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_RESOURCE_STATUSES WHERE ResourceStatusID = pResourceStatusID ORDER BY ResourceStatusID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadResourceStatusByName$$
CREATE PROCEDURE PRC_ReadResourceStatusByName(OUT pReturnVal INT, IN pResourceStatusName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_RESOURCE_STATUSES WHERE ResourceStatusName = pResourceStatusName ORDER BY ResourceStatusID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadResourceStatuses$$
CREATE PROCEDURE PRC_ReadResourceStatuses(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_RESOURCE_STATUSES ORDER BY ResourceStatusID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadResourceSubStatusByID$$
CREATE PROCEDURE PRC_ReadResourceSubStatusByID(OUT pReturnVal INT, IN pResourceSubStatusID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_RESOURCE_SUB_STATUSES WHERE ResourceSubStatusID = pResourceSubStatusID ORDER BY ResourceSubStatusID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadResourceSubStatusByName$$
CREATE PROCEDURE PRC_ReadResourceSubStatusByName(OUT pReturnVal INT, IN pResourceSubStatusName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_RESOURCE_SUB_STATUSES WHERE ResourceSubStatusName = pResourceSubStatusName ORDER BY ResourceSubStatusID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadResourceSubStatuses$$
CREATE PROCEDURE PRC_ReadResourceSubStatuses(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_RESOURCE_SUB_STATUSES ORDER BY ResourceSubStatusID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadResourceTypeByID$$
CREATE PROCEDURE PRC_ReadResourceTypeByID(OUT pReturnVal INT, IN pResourceTypeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_RESOURCE_TYPES WHERE ResourceTypeID = pResourceTypeID ORDER BY ResourceTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadResourceTypeByName$$
CREATE PROCEDURE PRC_ReadResourceTypeByName(OUT pReturnVal INT, IN pResourceTypeName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_RESOURCE_TYPES WHERE ResourceTypeName = pResourceTypeName ORDER BY ResourceTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadResourceTypes$$
CREATE PROCEDURE PRC_ReadResourceTypes(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_RESOURCE_TYPES ORDER BY ResourceTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadRoleTypeByID$$
CREATE PROCEDURE PRC_ReadRoleTypeByID(OUT pReturnVal INT, IN pRoleTypeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_ROLE_TYPES WHERE RoleTypeID = pRoleTypeID ORDER BY RoleTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadRoleTypeByName$$
CREATE PROCEDURE PRC_ReadRoleTypeByName(OUT pReturnVal INT, IN pRoleTypeName VARCHAR(4000), IN pDomainName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_ROLE_TYPES WHERE RoleTypeName = pRoleTypeName AND DomainName = pDomainName ORDER BY RoleTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadRoleTypeDescriptionByID$$
CREATE PROCEDURE PRC_ReadRoleTypeDescriptionByID(OUT pReturnVal INT, IN pRoleTypeDescriptionID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_ROLE_TYPE_DESCRIPTIONS WHERE RoleTypeDescriptionID = pRoleTypeDescriptionID ORDER BY RoleTypeDescriptionID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadRoleTypeDescriptionByRoleTypeLanguage$$
CREATE PROCEDURE PRC_ReadRoleTypeDescriptionByRoleTypeLanguage(OUT pReturnVal INT, IN pRoleTypeID INT, IN pLanguage VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_ROLE_TYPE_DESCRIPTIONS WHERE RoleTypeID = pRoleTypeID AND Language = pLanguage ORDER BY RoleTypeDescriptionID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadRoleTypeDescriptions$$
CREATE PROCEDURE PRC_ReadRoleTypeDescriptions(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_ROLE_TYPE_DESCRIPTIONS ORDER BY RoleTypeDescriptionID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadRoleTypeDescriptionsByLanguage$$
CREATE PROCEDURE PRC_ReadRoleTypeDescriptionsByLanguage(OUT pReturnVal INT, IN pLanguage VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_ROLE_TYPE_DESCRIPTIONS WHERE Language = pLanguage ORDER BY RoleTypeDescriptionID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadRoleTypeDescriptionsByRoleType$$
CREATE PROCEDURE PRC_ReadRoleTypeDescriptionsByRoleType(OUT pReturnVal INT, IN pRoleTypeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_ROLE_TYPE_DESCRIPTIONS WHERE RoleTypeID = pRoleTypeID ORDER BY RoleTypeDescriptionID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadRoleTypes$$
CREATE PROCEDURE PRC_ReadRoleTypes(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_ROLE_TYPES ORDER BY RoleTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadRoleTypesByDomain$$
CREATE PROCEDURE PRC_ReadRoleTypesByDomain(OUT pReturnVal INT, IN pDomainName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_ROLE_TYPES WHERE DomainName = pDomainName ORDER BY RoleTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadRosterOwnersWithUserPending$$
CREATE PROCEDURE PRC_ReadRosterOwnersWithUserPending(OUT pReturnVal INT, IN pUserJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT r.RosterID, r.RosterOwnerJID, ru.RosterUserID, ru.UserJID, ru.SubscribeType, ru.PendingIn, ru.PendingOut
    FROM TBL_ROSTER_USERS ru JOIN TBL_ROSTERS r ON r.RosterID = ru.RosterID
    WHERE ru.UserJID = pUserJID AND (ru.PendingIn = 1 OR ru.PendingOut = 1)
    ORDER BY ru.RosterUserID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadRosterUserGroupsByUserJID$$
CREATE PROCEDURE PRC_ReadRosterUserGroupsByUserJID(OUT pReturnVal INT, IN pUserJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT g.RosterUserGroupID, g.RosterUserID, g.GroupName, ru.RosterID, ru.UserJID
    FROM TBL_ROSTER_USER_GROUPS g
    JOIN TBL_ROSTER_USERS ru ON ru.RosterUserID = g.RosterUserID
    JOIN TBL_ROSTERS r ON r.RosterID = ru.RosterID
    WHERE r.RosterOwnerJID = pUserJID ORDER BY g.RosterUserGroupID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadRosterUsersByUserJID$$
CREATE PROCEDURE PRC_ReadRosterUsersByUserJID(OUT pReturnVal INT, IN pUserJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT DISTINCT ur.ServerID, ur.UserResourceJID
    FROM TBL_ROSTERS r
    JOIN TBL_ROSTER_USERS ru ON ru.RosterID = r.RosterID
    JOIN TBL_USER_RESOURCES ur ON ur.UserJID = ru.UserJID
    WHERE r.RosterOwnerJID = pUserJID AND ru.SubscribeType IN ('from', 'both') AND ur.ResourceStatusID = 102;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadServerByID$$
CREATE PROCEDURE PRC_ReadServerByID(OUT pReturnVal INT, IN pServerID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_SERVERS WHERE ServerID = pServerID ORDER BY ServerID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadServerByName$$
CREATE PROCEDURE PRC_ReadServerByName(OUT pReturnVal INT, IN pServerName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_SERVERS WHERE ServerName = pServerName ORDER BY ServerID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadServerLoggingByID$$
CREATE PROCEDURE PRC_ReadServerLoggingByID(OUT pReturnVal INT, IN pServerAuditID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_SERVER_LOGGING WHERE ServerAuditID = pServerAuditID ORDER BY ServerAuditID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadServerLoggingByServerID$$
CREATE PROCEDURE PRC_ReadServerLoggingByServerID(OUT pReturnVal INT, IN pServerID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_SERVER_LOGGING WHERE ServerID = pServerID ORDER BY ServerAuditID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadServerStatusByID$$
CREATE PROCEDURE PRC_ReadServerStatusByID(OUT pReturnVal INT, IN pServerStatusID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_SERVER_STATUSES WHERE ServerStatusID = pServerStatusID ORDER BY ServerStatusID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadServerStatusByName$$
CREATE PROCEDURE PRC_ReadServerStatusByName(OUT pReturnVal INT, IN pServerStatusName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_SERVER_STATUSES WHERE ServerStatusName = pServerStatusName ORDER BY ServerStatusID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadServerStatuses$$
CREATE PROCEDURE PRC_ReadServerStatuses(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_SERVER_STATUSES ORDER BY ServerStatusID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadServerWatchdogByID$$
CREATE PROCEDURE PRC_ReadServerWatchdogByID(OUT pReturnVal INT, IN pServerWatchdogID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_SERVER_WATCHDOGS WHERE ServerWatchdogID = pServerWatchdogID ORDER BY ServerWatchdogID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadServerWatchdogByServerID$$
CREATE PROCEDURE PRC_ReadServerWatchdogByServerID(OUT pReturnVal INT, IN pServerID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_SERVER_WATCHDOGS WHERE ServerID = pServerID ORDER BY ServerWatchdogID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadServers$$
CREATE PROCEDURE PRC_ReadServers(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_SERVERS ORDER BY ServerID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadStorageTypeByID$$
CREATE PROCEDURE PRC_ReadStorageTypeByID(OUT pReturnVal INT, IN pStorageTypeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_STORAGE_TYPES WHERE StorageTypeID = pStorageTypeID ORDER BY StorageTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadStorageTypeByName$$
CREATE PROCEDURE PRC_ReadStorageTypeByName(OUT pReturnVal INT, IN pStorageTypeName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_STORAGE_TYPES WHERE StorageTypeName = pStorageTypeName ORDER BY StorageTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadStorageTypes$$
CREATE PROCEDURE PRC_ReadStorageTypes(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_STORAGE_TYPES ORDER BY StorageTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadUserByID$$
CREATE PROCEDURE PRC_ReadUserByID(OUT pReturnVal INT, IN pUserID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_USERS WHERE UserID = pUserID ORDER BY UserID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadUserByUserJID$$
CREATE PROCEDURE PRC_ReadUserByUserJID(OUT pReturnVal INT, IN pUserJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_USERS WHERE UserJID = pUserJID ORDER BY UserID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadUserDataOnStatusChange$$
CREATE PROCEDURE PRC_ReadUserDataOnStatusChange(OUT pReturnVal INT, IN pUserResourceJID VARCHAR(4000), IN pUserJID VARCHAR(4000), IN pServerID INT, IN pResourceStatusID INT, IN pResourceSubStatusID INT, IN pResourceStatusFreeText VARCHAR(4000), IN pRetrievedRoster BOOLEAN, IN pResourceTypeID INT, IN pPriority INT, IN pLastActivityTime DATETIME, IN pLastPresencePacketDate DATETIME, IN pLastPresencePacketSize INT, IN pLastPresencePacketXML LONGTEXT, IN pPacketSizeLimit INT, IN pDelimiter VARCHAR(4000), IN pUserRolesList LONGTEXT)
BEGIN
  INSERT INTO TBL_USER_RESOURCES (UserResourceJID, UserJID, ServerID, ResourceStatusID, ResourceSubStatusID, ResourceStatusFreeText,
      RetrievedRoster, ResourceTypeID, Priority, LastActivityTime, LastPresencePacketDate, LastPresencePacketSize, LastPresencePacketXML)
    VALUES (pUserResourceJID, pUserJID, pServerID, pResourceStatusID, pResourceSubStatusID, pResourceStatusFreeText,
      pRetrievedRoster, pResourceTypeID, pPriority, pLastActivityTime, pLastPresencePacketDate, pLastPresencePacketSize, pLastPresencePacketXML)
    ON DUPLICATE KEY UPDATE UserJID = pUserJID, ServerID = pServerID, ResourceStatusID = pResourceStatusID,
      ResourceSubStatusID = pResourceSubStatusID, ResourceStatusFreeText = pResourceStatusFreeText, RetrievedRoster = pRetrievedRoster,
      ResourceTypeID = pResourceTypeID, Priority = pPriority, LastActivityTime = pLastActivityTime, LastPresencePacketDate = pLastPresencePacketDate,
      LastPresencePacketSize = pLastPresencePacketSize, LastPresencePacketXML = pLastPresencePacketXML;
  SET pReturnVal = 0;
  INSERT INTO TBL_ROSTERS (RosterOwnerJID)
    SELECT pUserJID FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM TBL_ROSTERS WHERE RosterOwnerJID = pUserJID);
  SELECT QueuedPacketID, PacketTypeID, FromUserJID, ToUserJID, DatePacketQueued, PacketSize, PacketXML
    FROM (SELECT q.*, SUM(q.PacketSize) OVER (ORDER BY q.QueuedPacketID) AS RunningSize
            FROM TBL_QUEUED_PACKETS q WHERE q.ToUserJID = pUserJID) t
    WHERE pPacketSizeLimit IS NULL OR pPacketSizeLimit <= 0 OR t.RunningSize <= pPacketSizeLimit
    ORDER BY QueuedPacketID;
  SELECT r.RosterID, r.RosterOwnerJID, ru.RosterUserID, ru.UserJID, ru.UserName, ru.SubscribeType, ru.PendingIn, ru.PendingOut,
         g.RosterUserGroupID, g.GroupName, (u.UserID IS NOT NULL) AS IsRosterUserLocal
    FROM TBL_ROSTERS r
    LEFT JOIN TBL_ROSTER_USERS ru ON ru.RosterID = r.RosterID
    LEFT JOIN TBL_ROSTER_USER_GROUPS g ON g.RosterUserID = ru.RosterUserID
    LEFT JOIN TBL_USERS u ON u.UserJID = ru.UserJID
    WHERE r.RosterOwnerJID = pUserJID
    ORDER BY ru.RosterUserID, g.RosterUserGroupID;
  SELECT DISTINCT ur.ServerID, ur.UserResourceJID
    FROM TBL_ROSTERS r
    JOIN TBL_ROSTER_USERS ru ON ru.RosterID = r.RosterID
    JOIN TBL_USER_RESOURCES ur ON ur.UserJID = ru.UserJID
    WHERE r.RosterOwnerJID = pUserJID AND ru.SubscribeType IN ('from', 'both') AND ur.ResourceStatusID = 102;
  SELECT DISTINCT m.ManagedGroupID, g.ManagedGroupJID
    FROM TBL_MANAGED_GROUP_MEMBERS m JOIN TBL_MANAGED_GROUPS g ON g.ManagedGroupID = m.ManagedGroupID
    WHERE m.ContainedInternalUserJID = pUserJID OR m.ContainedExternalUserJID = pUserJID;
  SELECT DISTINCT m.ManagedGroupID, m.ContainedRoleName
    FROM TBL_MANAGED_GROUP_MEMBERS m
    WHERE m.ContainedRoleName IS NOT NULL AND m.ContainedRoleName <> ''
      AND LOCATE(CONCAT(pDelimiter, m.ContainedRoleName, pDelimiter), CONCAT(pDelimiter, pUserRolesList)) > 0;
  SELECT r.RosterID, r.RosterOwnerJID, ru.RosterUserID, ru.UserJID, ru.SubscribeType, ru.PendingIn, ru.PendingOut
    FROM TBL_ROSTER_USERS ru JOIN TBL_ROSTERS r ON r.RosterID = ru.RosterID
    WHERE ru.UserJID = pUserJID AND (ru.PendingIn = 1 OR ru.PendingOut = 1)
    ORDER BY ru.RosterUserID;
  SELECT ur.UserResourceID, ur.UserResourceJID, ur.UserJID, ur.ServerID, s.ServerName, ur.ResourceStatusID, ur.ResourceSubStatusID,
         ur.ResourceStatusFreeText, ur.RetrievedRoster, ur.ResourceTypeID, ur.Priority, ur.LastActivityTime, ur.LastPresencePacketDate,
         ur.LastPresencePacketSize, ur.LastPresencePacketXML
    FROM TBL_USER_RESOURCES ur LEFT JOIN TBL_SERVERS s ON s.ServerID = ur.ServerID
    WHERE ur.UserJID = pUserJID ORDER BY ur.UserResourceID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadUserLoggingByID$$
CREATE PROCEDURE PRC_ReadUserLoggingByID(OUT pReturnVal INT, IN pUserAuditID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_USER_LOGGING WHERE UserAuditID = pUserAuditID ORDER BY UserAuditID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadUserLoggingByUserJID$$
CREATE PROCEDURE PRC_ReadUserLoggingByUserJID(OUT pReturnVal INT, IN pUserJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_USER_LOGGING WHERE UserJID = pUserJID ORDER BY UserAuditID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadUserResourceByID$$
CREATE PROCEDURE PRC_ReadUserResourceByID(OUT pReturnVal INT, IN pUserResourceJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT ur.UserResourceID, ur.UserResourceJID, ur.UserJID, ur.ServerID, s.ServerName, ur.ResourceStatusID, ur.ResourceSubStatusID,
         ur.ResourceStatusFreeText, ur.RetrievedRoster, ur.ResourceTypeID, ur.Priority, ur.LastActivityTime, ur.LastPresencePacketDate,
         ur.LastPresencePacketSize, ur.LastPresencePacketXML
    FROM TBL_USER_RESOURCES ur LEFT JOIN TBL_SERVERS s ON s.ServerID = ur.ServerID
    WHERE ur.UserResourceJID = pUserResourceJID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadUserResourcesByUserJID$$
CREATE PROCEDURE PRC_ReadUserResourcesByUserJID(OUT pReturnVal INT, IN pUserJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT ur.UserResourceID, ur.UserResourceJID, ur.UserJID, ur.ServerID, s.ServerName, ur.ResourceStatusID, ur.ResourceSubStatusID,
         ur.ResourceStatusFreeText, ur.RetrievedRoster, ur.ResourceTypeID, ur.Priority, ur.LastActivityTime, ur.LastPresencePacketDate,
         ur.LastPresencePacketSize, ur.LastPresencePacketXML
    FROM TBL_USER_RESOURCES ur LEFT JOIN TBL_SERVERS s ON s.ServerID = ur.ServerID
    WHERE ur.UserJID = pUserJID ORDER BY ur.UserResourceID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadUserRosterByUserJID$$
CREATE PROCEDURE PRC_ReadUserRosterByUserJID(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pUpdateRetrievedRoster BOOLEAN, IN pUserResourceJID VARCHAR(4000))
BEGIN
  INSERT INTO TBL_ROSTERS (RosterOwnerJID)
    SELECT pUserJID FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM TBL_ROSTERS WHERE RosterOwnerJID = pUserJID);
  IF pUpdateRetrievedRoster THEN
    UPDATE TBL_USER_RESOURCES SET RetrievedRoster = 1 WHERE UserResourceJID = pUserResourceJID;
  END IF;
  SET pReturnVal = 0;
  SELECT r.RosterID, r.RosterOwnerJID, ru.RosterUserID, ru.UserJID, ru.UserName, ru.SubscribeType, ru.PendingIn, ru.PendingOut,
         g.RosterUserGroupID, g.GroupName, (u.UserID IS NOT NULL) AS IsRosterUserLocal
    FROM TBL_ROSTERS r
    LEFT JOIN TBL_ROSTER_USERS ru ON ru.RosterID = r.RosterID
    LEFT JOIN TBL_ROSTER_USER_GROUPS g ON g.RosterUserID = ru.RosterUserID
    LEFT JOIN TBL_USERS u ON u.UserJID = ru.UserJID
    WHERE r.RosterOwnerJID = pUserJID
    ORDER BY ru.RosterUserID, g.RosterUserGroupID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadUserStorageByID$$
CREATE PROCEDURE PRC_ReadUserStorageByID(OUT pReturnVal INT, IN pUserStorageID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_USER_STORAGES WHERE UserStorageID = pUserStorageID ORDER BY UserStorageID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadUserStorageByUserJIDNamespace$$
CREATE PROCEDURE PRC_ReadUserStorageByUserJIDNamespace(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pStorageNamespace VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_USER_STORAGES WHERE UserJID = pUserJID AND StorageNamespace = pStorageNamespace;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadUserStoragesByUserJID$$
CREATE PROCEDURE PRC_ReadUserStoragesByUserJID(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pStorageTypeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_USER_STORAGES
    WHERE UserJID = pUserJID AND (pStorageTypeID IS NULL OR pStorageTypeID <= 0 OR StorageTypeID = pStorageTypeID)
    ORDER BY UserStorageID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadUsersByDomain$$
CREATE PROCEDURE PRC_ReadUsersByDomain(OUT pReturnVal INT, IN pDomain VARCHAR(4000), IN pMaxRecordsReturned INT, IN pPageSize INT, IN pPageNumber INT)
BEGIN
  DECLARE vOffset INT DEFAULT 0;
  DECLARE vCount INT DEFAULT 2147483647;
  IF pPageSize > 0 THEN
    SET vOffset = (GREATEST(IFNULL(pPageNumber, 1), 1) - 1) * pPageSize;
    SET vCount = pPageSize;
  END IF;
  IF pMaxRecordsReturned > 0 THEN
    SET vCount = LEAST(vCount, GREATEST(pMaxRecordsReturned - vOffset, 0));
  END IF;
  SET pReturnVal = 0;
  SELECT u.UserID, u.UserJID, u.UserJIDDomain, u.UserJIDNode, u.LastLoginDate, u.LastLogoffDate, COUNT(*) OVER () AS ActualMaxRecords FROM TBL_USERS u WHERE u.UserJIDDomain = pDomain ORDER BY u.UserJID LIMIT vOffset, vCount;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadUsersByDomainNode$$
CREATE PROCEDURE PRC_ReadUsersByDomainNode(OUT pReturnVal INT, IN pDomain VARCHAR(4000), IN pNode VARCHAR(4000), IN pMaxRecordsReturned INT, IN pPageSize INT, IN pPageNumber INT)
BEGIN
  DECLARE vOffset INT DEFAULT 0;
  DECLARE vCount INT DEFAULT 2147483647;
  IF pPageSize > 0 THEN
    SET vOffset = (GREATEST(IFNULL(pPageNumber, 1), 1) - 1) * pPageSize;
    SET vCount = pPageSize;
  END IF;
  IF pMaxRecordsReturned > 0 THEN
    SET vCount = LEAST(vCount, GREATEST(pMaxRecordsReturned - vOffset, 0));
  END IF;
  SET pReturnVal = 0;
  SELECT u.UserID, u.UserJID, u.UserJIDDomain, u.UserJIDNode, u.LastLoginDate, u.LastLogoffDate, COUNT(*) OVER () AS ActualMaxRecords FROM TBL_USERS u WHERE u.UserJIDDomain = pDomain AND u.UserJIDNode LIKE pNode ORDER BY u.UserJID LIMIT vOffset, vCount;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadUsersByDomainNodeRoleType$$
CREATE PROCEDURE PRC_ReadUsersByDomainNodeRoleType(OUT pReturnVal INT, IN pDomain VARCHAR(4000), IN pNode VARCHAR(4000), IN pRoleTypeID INT, IN pMaxRecordsReturned INT, IN pPageSize INT, IN pPageNumber INT)
BEGIN
  DECLARE vOffset INT DEFAULT 0;
  DECLARE vCount INT DEFAULT 2147483647;
  IF pPageSize > 0 THEN
    SET vOffset = (GREATEST(IFNULL(pPageNumber, 1), 1) - 1) * pPageSize;
    SET vCount = pPageSize;
  END IF;
  IF pMaxRecordsReturned > 0 THEN
    SET vCount = LEAST(vCount, GREATEST(pMaxRecordsReturned - vOffset, 0));
  END IF;
  SET pReturnVal = 0;
  SELECT u.UserID, u.UserJID, u.UserJIDDomain, u.UserJIDNode, u.LastLoginDate, u.LastLogoffDate, COUNT(*) OVER () AS ActualMaxRecords FROM TBL_USERS u
    WHERE u.UserJIDDomain = pDomain AND u.UserJIDNode LIKE pNode
      AND EXISTS (SELECT 1 FROM TBL_XMPP_USER_ROLES xr WHERE xr.UserJID = u.UserJID AND xr.RoleTypeID = pRoleTypeID)
    ORDER BY u.UserJID LIMIT vOffset, vCount;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadUsersCount$$
CREATE PROCEDURE PRC_ReadUsersCount(OUT pReturnVal INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS TMP_USERS_COUNT;
  CREATE TEMPORARY TABLE TMP_USERS_COUNT (UserID INT NOT NULL);
  INSERT INTO TMP_USERS_COUNT (UserID) SELECT UserID FROM TBL_USERS;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_ReadXMPPUserRoleByID$$
CREATE PROCEDURE PRC_ReadXMPPUserRoleByID(OUT pReturnVal INT, IN pXMPPUserRoleID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT xr.XMPPUserRoleID, xr.UserJID, xr.RoleTypeID, rt.RoleTypeName, rt.DomainName, xr.CreatedDate, xr.LastModifiedDate
    FROM TBL_XMPP_USER_ROLES xr JOIN TBL_ROLE_TYPES rt ON rt.RoleTypeID = xr.RoleTypeID WHERE xr.XMPPUserRoleID = pXMPPUserRoleID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadXMPPUserRoleByUserJIDRoleType$$
CREATE PROCEDURE PRC_ReadXMPPUserRoleByUserJIDRoleType(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pRoleTypeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT xr.XMPPUserRoleID, xr.UserJID, xr.RoleTypeID, rt.RoleTypeName, rt.DomainName, xr.CreatedDate, xr.LastModifiedDate
    FROM TBL_XMPP_USER_ROLES xr JOIN TBL_ROLE_TYPES rt ON rt.RoleTypeID = xr.RoleTypeID WHERE xr.UserJID = pUserJID AND xr.RoleTypeID = pRoleTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadXMPPUserRoles$$
CREATE PROCEDURE PRC_ReadXMPPUserRoles(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT xr.XMPPUserRoleID, xr.UserJID, xr.RoleTypeID, rt.RoleTypeName, rt.DomainName, xr.CreatedDate, xr.LastModifiedDate
    FROM TBL_XMPP_USER_ROLES xr JOIN TBL_ROLE_TYPES rt ON rt.RoleTypeID = xr.RoleTypeID ORDER BY xr.XMPPUserRoleID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadXMPPUserRolesByRoleType$$
CREATE PROCEDURE PRC_ReadXMPPUserRolesByRoleType(OUT pReturnVal INT, IN pRoleTypeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT xr.XMPPUserRoleID, xr.UserJID, xr.RoleTypeID, rt.RoleTypeName, rt.DomainName, xr.CreatedDate, xr.LastModifiedDate
    FROM TBL_XMPP_USER_ROLES xr JOIN TBL_ROLE_TYPES rt ON rt.RoleTypeID = xr.RoleTypeID WHERE xr.RoleTypeID = pRoleTypeID ORDER BY xr.XMPPUserRoleID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadXMPPUserRolesByRoleTypeNameDomain$$
CREATE PROCEDURE PRC_ReadXMPPUserRolesByRoleTypeNameDomain(OUT pReturnVal INT, IN pRoleTypeName VARCHAR(4000), IN pDomainName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT xr.XMPPUserRoleID, xr.UserJID, xr.RoleTypeID, rt.RoleTypeName, rt.DomainName, xr.CreatedDate, xr.LastModifiedDate
    FROM TBL_XMPP_USER_ROLES xr JOIN TBL_ROLE_TYPES rt ON rt.RoleTypeID = xr.RoleTypeID WHERE rt.RoleTypeName = pRoleTypeName AND rt.DomainName = pDomainName ORDER BY xr.XMPPUserRoleID;
END$$

DROP PROCEDURE IF EXISTS PRC_ReadXMPPUserRolesByUserJID$$
CREATE PROCEDURE PRC_ReadXMPPUserRolesByUserJID(OUT pReturnVal INT, IN pUserJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT xr.XMPPUserRoleID, xr.UserJID, xr.RoleTypeID, rt.RoleTypeName, rt.DomainName, xr.CreatedDate, xr.LastModifiedDate
    FROM TBL_XMPP_USER_ROLES xr JOIN TBL_ROLE_TYPES rt ON rt.RoleTypeID = xr.RoleTypeID WHERE xr.UserJID = pUserJID ORDER BY xr.XMPPUserRoleID;
END$$

DROP PROCEDURE IF EXISTS PRC_RegisterGatewayXMPPUserAccount$$
CREATE PROCEDURE PRC_RegisterGatewayXMPPUserAccount(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pUserJIDDomain VARCHAR(4000), IN pUserJIDNode VARCHAR(4000), IN pUserName VARCHAR(4000), IN pTextPassword VARCHAR(4000), IN pHashPassword VARCHAR(4000), IN pRequiredAuthenticationType VARCHAR(4000), IN pLastLoginDate DATETIME, IN pLastLogoffDate DATETIME)
BEGIN
  INSERT INTO TBL_USERS (UserJID, UserJIDDomain, UserJIDNode, LastLoginDate, LastLogoffDate)
    VALUES (pUserJID, pUserJIDDomain, pUserJIDNode, pLastLoginDate, pLastLogoffDate);
  INSERT INTO TBL_XMPP_USERS (UserJID, UserName, TextPassword, HashPassword, RequiredAuthenticationType)
    VALUES (pUserJID, pUserName, pTextPassword, pHashPassword, pRequiredAuthenticationType);
  SET pReturnVal = LAST_INSERT_ID();
END$$

DROP PROCEDURE IF EXISTS PRC_SaveUserStorage$$
CREATE PROCEDURE PRC_SaveUserStorage(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pStorageTypeID INT, IN pStorageNamespace VARCHAR(4000), IN pStorageSize INT, IN pStorageXML LONGTEXT)
BEGIN
  INSERT INTO TBL_USER_STORAGES (UserJID, StorageTypeID, StorageNamespace, StorageSize, StorageXML)
    VALUES (pUserJID, pStorageTypeID, pStorageNamespace, pStorageSize, pStorageXML)
    ON DUPLICATE KEY UPDATE StorageTypeID = pStorageTypeID, StorageSize = pStorageSize, StorageXML = pStorageXML;
  SELECT UserStorageID INTO pReturnVal FROM TBL_USER_STORAGES WHERE UserJID = pUserJID AND StorageNamespace = pStorageNamespace;
END$$

DROP PROCEDURE IF EXISTS PRC_ServerObtainLease$$
CREATE PROCEDURE PRC_ServerObtainLease(OUT pReturnVal INT, IN pServerID INT)
BEGIN
  DECLARE vLicenseID INT DEFAULT NULL;
  SET pReturnVal = 0;
  IF NOT EXISTS (SELECT 1 FROM TBL_SERVER_LICENSE_LEASES WHERE ServerID = pServerID AND LeaseExpirationDate > NOW()) THEN
    SELECT l.LicenseID INTO vLicenseID FROM TBL_LICENSES l
      WHERE l.IsLicenseValid = 1 AND (l.ServerID IS NULL OR l.ServerID = pServerID)
        AND NOT EXISTS (SELECT 1 FROM TBL_SERVER_LICENSE_LEASES sl
                          WHERE sl.LicenseID = l.LicenseID AND sl.ServerID <> pServerID AND sl.LeaseExpirationDate > NOW())
      ORDER BY l.LicenseID LIMIT 1;
    IF vLicenseID IS NOT NULL THEN
      DELETE FROM TBL_SERVER_LICENSE_LEASES WHERE ServerID = pServerID;
      INSERT INTO TBL_SERVER_LICENSE_LEASES (ServerID, LicenseID, LeaseStartDate, LeaseExpirationDate)
        VALUES (pServerID, vLicenseID, NOW(), NOW() + INTERVAL 1 DAY);
      SET pReturnVal = LAST_INSERT_ID();
    END IF;
  END IF;
  SELECT * FROM TBL_SERVER_LICENSE_LEASES WHERE ServerID = pServerID AND LeaseExpirationDate > NOW() ORDER BY ServerLicenseLeaseID;
END$$

DROP PROCEDURE IF EXISTS PRC_TransferAllServerLicenses$$
CREATE PROCEDURE PRC_TransferAllServerLicenses(OUT pReturnVal INT, IN pOldServerID INT, IN pNewServerID INT)
BEGIN
  UPDATE TBL_LICENSES SET ServerID = pNewServerID WHERE ServerID = pOldServerID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_TransferServerLicense$$
CREATE PROCEDURE PRC_TransferServerLicense(OUT pReturnVal INT, IN pLicenseID INT, IN pNewServerID INT)
BEGIN
  UPDATE TBL_LICENSES SET ServerID = pNewServerID WHERE LicenseID = pLicenseID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateCluster$$
CREATE PROCEDURE PRC_UpdateCluster(OUT pReturnVal INT, IN pClusterID INT, IN pClusterName VARCHAR(4000), IN pClusterCameOnlineDate DATETIME, IN pClusterDescription VARCHAR(4000), IN pClusterConfigurationSize INT, IN pClusterConfigurationXML LONGTEXT)
BEGIN
  UPDATE TBL_CLUSTERS SET ClusterName = pClusterName, ClusterCameOnlineDate = pClusterCameOnlineDate, ClusterDescription = pClusterDescription, ClusterConfigurationSize = pClusterConfigurationSize, ClusterConfigurationXML = pClusterConfigurationXML
    WHERE ClusterID = pClusterID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateClusterCameOnlineDate$$
CREATE PROCEDURE PRC_UpdateClusterCameOnlineDate(OUT pReturnVal INT, IN pClusterID INT, IN pClusterCameOnlineDate DATETIME)
BEGIN
  UPDATE TBL_CLUSTERS SET ClusterCameOnlineDate = pClusterCameOnlineDate
    WHERE ClusterID = pClusterID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateClusterLogging$$
CREATE PROCEDURE PRC_UpdateClusterLogging(OUT pReturnVal INT, IN pClusterAuditID INT, IN pClusterID INT, IN pClusterPropertyName VARCHAR(4000), IN pClusterPropertyNewValue VARCHAR(4000), IN pClusterPropertyOriginalValue VARCHAR(4000), IN pDateChanged DATETIME, IN pAuthorizedUserJID VARCHAR(4000))
BEGIN
  UPDATE TBL_CLUSTER_LOGGING SET ClusterID = pClusterID, ClusterPropertyName = pClusterPropertyName, ClusterPropertyNewValue = pClusterPropertyNewValue, ClusterPropertyOriginalValue = pClusterPropertyOriginalValue, DateChanged = pDateChanged, AuthorizedUserJID = pAuthorizedUserJID
    WHERE ClusterAuditID = pClusterAuditID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateGatewayXMPPUser$$
CREATE PROCEDURE PRC_UpdateGatewayXMPPUser(OUT pReturnVal INT, IN pXMPPUserID INT, IN pUserJID VARCHAR(4000), IN pUserName VARCHAR(4000), IN pTextPassword VARCHAR(4000), IN pHashPassword VARCHAR(4000), IN pRequiredAuthenticationType VARCHAR(4000))
BEGIN
  UPDATE TBL_XMPP_USERS SET UserJID = pUserJID, UserName = pUserName, TextPassword = pTextPassword, HashPassword = pHashPassword, RequiredAuthenticationType = pRequiredAuthenticationType
    WHERE XMPPUserID = pXMPPUserID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateGatewayXMPPUserByUserJID$$
CREATE PROCEDURE PRC_UpdateGatewayXMPPUserByUserJID(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pUserName VARCHAR(4000), IN pTextPassword VARCHAR(4000), IN pHashPassword VARCHAR(4000), IN pRequiredAuthenticationType VARCHAR(4000))
BEGIN
  UPDATE TBL_XMPP_USERS SET UserName = pUserName, TextPassword = pTextPassword, HashPassword = pHashPassword, RequiredAuthenticationType = pRequiredAuthenticationType
    WHERE UserJID = pUserJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateGatewayXMPPUserHashPassword$$
CREATE PROCEDURE PRC_UpdateGatewayXMPPUserHashPassword(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pHashPassword VARCHAR(4000))
BEGIN
  UPDATE TBL_XMPP_USERS SET HashPassword = pHashPassword
    WHERE UserJID = pUserJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateGatewayXMPPUserTextPassword$$
CREATE PROCEDURE PRC_UpdateGatewayXMPPUserTextPassword(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pTextPassword VARCHAR(4000))
BEGIN
  UPDATE TBL_XMPP_USERS SET TextPassword = pTextPassword
    WHERE UserJID = pUserJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateLeaseExpirationDate$$
CREATE PROCEDURE PRC_UpdateLeaseExpirationDate(OUT pReturnVal INT, IN pServerID INT, IN pLeaseExpirationDate DATETIME)
BEGIN
  UPDATE TBL_SERVER_LICENSE_LEASES SET LeaseExpirationDate = pLeaseExpirationDate WHERE ServerID = pServerID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateLicense$$
CREATE PROCEDURE PRC_UpdateLicense(OUT pReturnVal INT, IN pLicenseID INT, IN pLicenseTypeID INT, IN pServerID INT, IN pClusterID INT, IN pIsLicenseValid BOOLEAN, IN pNumberOfCALs INT, IN pLicenseXML LONGTEXT)
BEGIN
  UPDATE TBL_LICENSES SET LicenseTypeID = pLicenseTypeID, ServerID = pServerID, ClusterID = pClusterID, IsLicenseValid = pIsLicenseValid, NumberOfCALs = pNumberOfCALs, LicenseXML = pLicenseXML
    WHERE LicenseID = pLicenseID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateLicenseViolation$$
CREATE PROCEDURE PRC_UpdateLicenseViolation(OUT pReturnVal INT, IN pLicenseViolationID INT, IN pServerID INT, IN pUserJID VARCHAR(4000), IN pUserResourceJID VARCHAR(4000), IN pViolationDate DATETIME)
BEGIN
  UPDATE TBL_LICENSE_VIOLATIONS SET ServerID = pServerID, UserJID = pUserJID, UserResourceJID = pUserResourceJID, ViolationDate = pViolationDate
    WHERE LicenseViolationID = pLicenseViolationID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateManagedGroupByID$$
CREATE PROCEDURE PRC_UpdateManagedGroupByID(OUT pReturnVal INT, IN pManagedGroupID INT, IN pDisplayName VARCHAR(4000), IN pDomainName VARCHAR(4000), IN pDescription VARCHAR(4000), IN pBroadcastEnabled BOOLEAN, IN pBroadcastOffline BOOLEAN, IN pPrioritizedGroup BOOLEAN)
BEGIN
  UPDATE TBL_MANAGED_GROUPS SET DisplayName = pDisplayName, DomainName = pDomainName, Description = pDescription, BroadcastEnabled = pBroadcastEnabled, BroadcastOffline = pBroadcastOffline, PrioritizedGroup = pPrioritizedGroup
    WHERE ManagedGroupID = pManagedGroupID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateManagedGroupByManagedGroupJID$$
CREATE PROCEDURE PRC_UpdateManagedGroupByManagedGroupJID(OUT pReturnVal INT, IN pManagedGroupJID VARCHAR(4000), IN pDisplayName VARCHAR(4000), IN pDomainName VARCHAR(4000), IN pDescription VARCHAR(4000), IN pBroadcastEnabled BOOLEAN, IN pBroadcastOffline BOOLEAN, IN pPrioritizedGroup BOOLEAN)
BEGIN
  UPDATE TBL_MANAGED_GROUPS SET DisplayName = pDisplayName, DomainName = pDomainName, Description = pDescription, BroadcastEnabled = pBroadcastEnabled, BroadcastOffline = pBroadcastOffline, PrioritizedGroup = pPrioritizedGroup
    WHERE ManagedGroupJID = pManagedGroupJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateManagedGroupMember$$
CREATE PROCEDURE PRC_UpdateManagedGroupMember(OUT pReturnVal INT, IN pManagedGroupMemberID INT, IN pManagedGroupMemberTypeID INT, IN pManagedGroupID INT, IN pDisplayName VARCHAR(4000), IN pContainedInternalUserJID VARCHAR(4000), IN pContainedExternalUserJID VARCHAR(4000), IN pContainedManagedGroupJID VARCHAR(4000), IN pContainedRoleName VARCHAR(4000))
BEGIN
  UPDATE TBL_MANAGED_GROUP_MEMBERS SET ManagedGroupMemberTypeID = pManagedGroupMemberTypeID, ManagedGroupID = pManagedGroupID, DisplayName = pDisplayName, ContainedInternalUserJID = pContainedInternalUserJID, ContainedExternalUserJID = pContainedExternalUserJID, ContainedManagedGroupJID = pContainedManagedGroupJID, ContainedRoleName = pContainedRoleName
    WHERE ManagedGroupMemberID = pManagedGroupMemberID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateManagedGroupMemberKeyLongValueByID$$
CREATE PROCEDURE PRC_UpdateManagedGroupMemberKeyLongValueByID(OUT pReturnVal INT, IN pManagedGroupMemberKeyValueID INT, IN pKeyLongValue LONGTEXT)
BEGIN
  UPDATE TBL_MANAGED_GROUP_MEMBER_KEY_VALUES SET KeyLongValue = pKeyLongValue
    WHERE ManagedGroupMemberKeyValueID = pManagedGroupMemberKeyValueID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateManagedGroupMemberKeyLongValueByKeyName$$
CREATE PROCEDURE PRC_UpdateManagedGroupMemberKeyLongValueByKeyName(OUT pReturnVal INT, IN pManagedGroupMemberID INT, IN pKeyName VARCHAR(4000), IN pKeyLongValue LONGTEXT)
BEGIN
  UPDATE TBL_MANAGED_GROUP_MEMBER_KEY_VALUES SET KeyLongValue = pKeyLongValue
    WHERE ManagedGroupMemberID = pManagedGroupMemberID AND KeyName = pKeyName;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateManagedGroupMemberKeyShortValueByID$$
CREATE PROCEDURE PRC_UpdateManagedGroupMemberKeyShortValueByID(OUT pReturnVal INT, IN pManagedGroupMemberKeyValueID INT, IN pKeyValue VARCHAR(4000))
BEGIN
  UPDATE TBL_MANAGED_GROUP_MEMBER_KEY_VALUES SET KeyValue = pKeyValue
    WHERE ManagedGroupMemberKeyValueID = pManagedGroupMemberKeyValueID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateManagedGroupMemberKeyShortValueByKeyName$$
CREATE PROCEDURE PRC_UpdateManagedGroupMemberKeyShortValueByKeyName(OUT pReturnVal INT, IN pManagedGroupMemberID INT, IN pKeyName VARCHAR(4000), IN pKeyValue VARCHAR(4000))
BEGIN
  UPDATE TBL_MANAGED_GROUP_MEMBER_KEY_VALUES SET KeyValue = pKeyValue
    WHERE ManagedGroupMemberID = pManagedGroupMemberID AND KeyName = pKeyName;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateManagedGroupMemberType$$
CREATE PROCEDURE PRC_UpdateManagedGroupMemberType(OUT pReturnVal INT, IN pManagedGroupMemberTypeID INT, IN pManagedGroupMemberTypeName VARCHAR(4000), IN pManagedGroupMemberTypeDescription VARCHAR(4000), IN pActive BOOLEAN)
BEGIN
  UPDATE TBL_MANAGED_GROUP_MEMBER_TYPES SET ManagedGroupMemberTypeName = pManagedGroupMemberTypeName, ManagedGroupMemberTypeDescription = pManagedGroupMemberTypeDescription, Active = pActive
    WHERE ManagedGroupMemberTypeID = pManagedGroupMemberTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateManagedGroupOwner$$
CREATE PROCEDURE PRC_UpdateManagedGroupOwner(OUT pReturnVal INT, IN pManagedGroupOwnerID INT, IN pManagedGroupOwnerTypeID INT, IN pManagedGroupID INT, IN pOwnerUserJID VARCHAR(4000), IN pOwnerRoleName VARCHAR(4000))
BEGIN
  UPDATE TBL_MANAGED_GROUP_OWNERS SET ManagedGroupOwnerTypeID = pManagedGroupOwnerTypeID, ManagedGroupID = pManagedGroupID, OwnerUserJID = pOwnerUserJID, OwnerRoleName = pOwnerRoleName
    WHERE ManagedGroupOwnerID = pManagedGroupOwnerID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateManagedGroupOwnerKeyLongValueByID$$
CREATE PROCEDURE PRC_UpdateManagedGroupOwnerKeyLongValueByID(OUT pReturnVal INT, IN pManagedGroupOwnerKeyValueID INT, IN pKeyLongValue LONGTEXT)
BEGIN
  UPDATE TBL_MANAGED_GROUP_OWNER_KEY_VALUES SET KeyLongValue = pKeyLongValue
    WHERE ManagedGroupOwnerKeyValueID = pManagedGroupOwnerKeyValueID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateManagedGroupOwnerKeyLongValueByKeyName$$
CREATE PROCEDURE PRC_UpdateManagedGroupOwnerKeyLongValueByKeyName(OUT pReturnVal INT, IN pManagedGroupOwnerID INT, IN pKeyName VARCHAR(4000), IN pKeyLongValue LONGTEXT)
BEGIN
  UPDATE TBL_MANAGED_GROUP_OWNER_KEY_VALUES SET KeyLongValue = pKeyLongValue
    WHERE ManagedGroupOwnerID = pManagedGroupOwnerID AND KeyName = pKeyName;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateManagedGroupOwnerKeyShortValueByID$$
CREATE PROCEDURE PRC_UpdateManagedGroupOwnerKeyShortValueByID(OUT pReturnVal INT, IN pManagedGroupOwnerKeyValueID INT, IN pKeyValue VARCHAR(4000))
BEGIN
  UPDATE TBL_MANAGED_GROUP_OWNER_KEY_VALUES SET KeyValue = pKeyValue
    WHERE ManagedGroupOwnerKeyValueID = pManagedGroupOwnerKeyValueID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateManagedGroupOwnerKeyShortValueByKeyName$$
CREATE PROCEDURE PRC_UpdateManagedGroupOwnerKeyShortValueByKeyName(OUT pReturnVal INT, IN pManagedGroupOwnerID INT, IN pKeyName VARCHAR(4000), IN pKeyValue VARCHAR(4000))
BEGIN
  UPDATE TBL_MANAGED_GROUP_OWNER_KEY_VALUES SET KeyValue = pKeyValue
    WHERE ManagedGroupOwnerID = pManagedGroupOwnerID AND KeyName = pKeyName;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateManagedGroupOwnerType$$
CREATE PROCEDURE PRC_UpdateManagedGroupOwnerType(OUT pReturnVal INT, IN pManagedGroupOwnerTypeID INT, IN pManagedGroupOwnerTypeName VARCHAR(4000), IN pManagedGroupOwnerTypeDescription VARCHAR(4000), IN pActive BOOLEAN)
BEGIN
  UPDATE TBL_MANAGED_GROUP_OWNER_TYPES SET ManagedGroupOwnerTypeName = pManagedGroupOwnerTypeName, ManagedGroupOwnerTypeDescription = pManagedGroupOwnerTypeDescription, Active = pActive
    WHERE ManagedGroupOwnerTypeID = pManagedGroupOwnerTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdatePacketLogging$$
CREATE PROCEDURE PRC_UpdatePacketLogging(OUT pReturnVal INT, IN pPacketAuditID INT, IN pPacketTypeID INT, IN pThreadID VARCHAR(4000), IN pFromUserJIDFull VARCHAR(4000), IN pFromUserJIDDomain VARCHAR(4000), IN pFromUserJIDNode VARCHAR(4000), IN pFromUserJIDResource VARCHAR(4000), IN pToUserJIDFull VARCHAR(4000), IN pToUserJIDDomain VARCHAR(4000), IN pToUserJIDNode VARCHAR(4000), IN pToUserJIDResource VARCHAR(4000), IN pDatePacketSent DATETIME, IN pPacketSize INT, IN pPacketXML LONGTEXT)
BEGIN
  UPDATE TBL_PACKET_LOGGING SET PacketTypeID = pPacketTypeID, ThreadID = pThreadID, FromUserJIDFull = pFromUserJIDFull, FromUserJIDDomain = pFromUserJIDDomain, FromUserJIDNode = pFromUserJIDNode, FromUserJIDResource = pFromUserJIDResource, ToUserJIDFull = pToUserJIDFull, ToUserJIDDomain = pToUserJIDDomain, ToUserJIDNode = pToUserJIDNode, ToUserJIDResource = pToUserJIDResource, DatePacketSent = pDatePacketSent, PacketSize = pPacketSize, PacketXML = pPacketXML
    WHERE PacketAuditID = pPacketAuditID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdatePacketType$$
CREATE PROCEDURE PRC_UpdatePacketType(OUT pReturnVal INT, IN pPacketTypeID INT, IN pPacketTypeName VARCHAR(4000), IN pPacketTypeDescription VARCHAR(4000), IN pActive BOOLEAN)
BEGIN
  UPDATE TBL_PACKET_TYPES SET PacketTypeName = pPacketTypeName, PacketTypeDescription = pPacketTypeDescription, Active = pActive
    WHERE PacketTypeID = pPacketTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateQueuedPacket$$
CREATE PROCEDURE PRC_UpdateQueuedPacket(OUT pReturnVal INT, IN pQueuedPacketID INT, IN pPacketTypeID INT, IN pFromUserJID VARCHAR(4000), IN pToUserJID VARCHAR(4000), IN pDatePacketQueued DATETIME, IN pPacketSize INT, IN pPacketXML LONGTEXT)
BEGIN
  UPDATE TBL_QUEUED_PACKETS SET PacketTypeID = pPacketTypeID, FromUserJID = pFromUserJID, ToUserJID = pToUserJID, DatePacketQueued = pDatePacketQueued, PacketSize = pPacketSize, PacketXML = pPacketXML
    WHERE QueuedPacketID = pQueuedPacketID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateResourceStatus$$
CREATE PROCEDURE PRC_UpdateResourceStatus(OUT pReturnVal INT, IN pResourceStatusID INT, IN pResourceStatusName VARCHAR(4000), IN pResourceStatusDescription VARCHAR(4000), IN pActive BOOLEAN)
BEGIN
  UPDATE TBL_RESOURCE_STATUSES SET ResourceStatusName = pResourceStatusName, ResourceStatusDescription = pResourceStatusDescription, Active = pActive
    WHERE ResourceStatusID = pResourceStatusID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateResourceSubStatus$$
CREATE PROCEDURE PRC_UpdateResourceSubStatus(OUT pReturnVal INT, IN pResourceSubStatusID INT, IN pResourceSubStatusName VARCHAR(4000), IN pResourceSubStatusDescription VARCHAR(4000), IN pActive BOOLEAN)
BEGIN
  UPDATE TBL_RESOURCE_SUB_STATUSES SET ResourceSubStatusName = pResourceSubStatusName, ResourceSubStatusDescription = pResourceSubStatusDescription, Active = pActive
    WHERE ResourceSubStatusID = pResourceSubStatusID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateResourceType$$
CREATE PROCEDURE PRC_UpdateResourceType(OUT pReturnVal INT, IN pResourceTypeID INT, IN pResourceTypeName VARCHAR(4000), IN pResourceTypeDescription VARCHAR(4000), IN pActive BOOLEAN)
BEGIN
  UPDATE TBL_RESOURCE_TYPES SET ResourceTypeName = pResourceTypeName, ResourceTypeDescription = pResourceTypeDescription, Active = pActive
    WHERE ResourceTypeID = pResourceTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateRoleType$$
CREATE PROCEDURE PRC_UpdateRoleType(OUT pReturnVal INT, IN pRoleTypeID INT, IN pRoleTypeName VARCHAR(4000), IN pDomainName VARCHAR(4000), IN pActive BOOLEAN)
BEGIN
  UPDATE TBL_ROLE_TYPES SET RoleTypeName = pRoleTypeName, DomainName = pDomainName, Active = pActive
    WHERE RoleTypeID = pRoleTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateRoleTypeDescription$$
CREATE PROCEDURE PRC_UpdateRoleTypeDescription(OUT pReturnVal INT, IN pRoleTypeDescriptionID INT, IN pRoleTypeID INT, IN pLanguage VARCHAR(4000), IN pRoleTypeDescription VARCHAR(4000))
BEGIN
  UPDATE TBL_ROLE_TYPE_DESCRIPTIONS SET RoleTypeID = pRoleTypeID, Language = pLanguage, RoleTypeDescription = pRoleTypeDescription
    WHERE RoleTypeDescriptionID = pRoleTypeDescriptionID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateRoleTypeDescriptionByRoleTypeLanguage$$
CREATE PROCEDURE PRC_UpdateRoleTypeDescriptionByRoleTypeLanguage(OUT pReturnVal INT, IN pRoleTypeID INT, IN pLanguage VARCHAR(4000), IN pRoleTypeDescription VARCHAR(4000))
BEGIN
  UPDATE TBL_ROLE_TYPE_DESCRIPTIONS SET RoleTypeDescription = pRoleTypeDescription
    WHERE RoleTypeID = pRoleTypeID AND Language = pLanguage;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateRoster$$
CREATE PROCEDURE PRC_UpdateRoster(OUT pReturnVal INT, IN pRosterID INT, IN pRosterOwnerJID VARCHAR(4000))
BEGIN
  UPDATE TBL_ROSTERS SET RosterOwnerJID = pRosterOwnerJID
    WHERE RosterID = pRosterID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateRosterUser$$
CREATE PROCEDURE PRC_UpdateRosterUser(OUT pReturnVal INT, IN pRosterUserID INT, IN pRosterID INT, IN pSubscribeType VARCHAR(4000), IN pUserJID VARCHAR(4000), IN pUserName VARCHAR(4000), IN pPendingIn BOOLEAN, IN pPendingOut BOOLEAN)
BEGIN
  UPDATE TBL_ROSTER_USERS SET RosterID = pRosterID, SubscribeType = pSubscribeType, UserJID = pUserJID, UserName = pUserName, PendingIn = pPendingIn, PendingOut = pPendingOut
    WHERE RosterUserID = pRosterUserID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateRosterUserGroup$$
CREATE PROCEDURE PRC_UpdateRosterUserGroup(OUT pReturnVal INT, IN pRosterUserGroupID INT, IN pRosterUserID INT, IN pGroupName VARCHAR(4000))
BEGIN
  UPDATE TBL_ROSTER_USER_GROUPS SET RosterUserID = pRosterUserID, GroupName = pGroupName
    WHERE RosterUserGroupID = pRosterUserGroupID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateRosterUserJIDName$$
CREATE PROCEDURE PRC_UpdateRosterUserJIDName(OUT pReturnVal INT, IN pRosterUserID INT, IN pRosterID INT, IN pUserJID VARCHAR(4000), IN pUserName VARCHAR(4000))
BEGIN
  UPDATE TBL_ROSTER_USERS SET RosterID = pRosterID, UserJID = pUserJID, UserName = pUserName WHERE RosterUserID = pRosterUserID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateServer$$
CREATE PROCEDURE PRC_UpdateServer(OUT pReturnVal INT, IN pServerID INT, IN pServerName VARCHAR(4000), IN pMachineName VARCHAR(4000), IN pDomainName VARCHAR(4000), IN pServerStatusID INT, IN pClusterID INT, IN pServerCameOnlineDate DATETIME, IN pServerDescription VARCHAR(4000), IN pServerConfigurationSize INT, IN pServerConfigurationXML LONGTEXT)
BEGIN
  UPDATE TBL_SERVERS SET ServerName = pServerName, MachineName = pMachineName, DomainName = pDomainName, ServerStatusID = pServerStatusID, ClusterID = pClusterID, ServerCameOnlineDate = pServerCameOnlineDate, ServerDescription = pServerDescription, ServerConfigurationSize = pServerConfigurationSize, ServerConfigurationXML = pServerConfigurationXML
    WHERE ServerID = pServerID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateServerCameOnlineDate$$
CREATE PROCEDURE PRC_UpdateServerCameOnlineDate(OUT pReturnVal INT, IN pServerID INT, IN pServerCameOnlineDate DATETIME)
BEGIN
  UPDATE TBL_SERVERS SET ServerCameOnlineDate = pServerCameOnlineDate
    WHERE ServerID = pServerID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateServerLicenseLease$$
CREATE PROCEDURE PRC_UpdateServerLicenseLease(OUT pReturnVal INT, IN pServerLicenseLeaseID INT, IN pServerID INT, IN pLicenseID INT, IN pLeaseStartDate DATETIME, IN pLeaseExpirationDate DATETIME)
BEGIN
  UPDATE TBL_SERVER_LICENSE_LEASES SET ServerID = pServerID, LicenseID = pLicenseID, LeaseStartDate = pLeaseStartDate, LeaseExpirationDate = pLeaseExpirationDate
    WHERE ServerLicenseLeaseID = pServerLicenseLeaseID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateServerLicenseLeaseByServer$$
CREATE PROCEDURE PRC_UpdateServerLicenseLeaseByServer(OUT pReturnVal INT, IN pServerID INT, IN pLicenseID INT, IN pLeaseStartDate DATETIME, IN pLeaseExpirationDate DATETIME)
BEGIN
  UPDATE TBL_SERVER_LICENSE_LEASES SET LicenseID = pLicenseID, LeaseStartDate = pLeaseStartDate, LeaseExpirationDate = pLeaseExpirationDate
    WHERE ServerID = pServerID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateServerLogging$$
CREATE PROCEDURE PRC_UpdateServerLogging(OUT pReturnVal INT, IN pServerAuditID INT, IN pServerID INT, IN pServerPropertyName VARCHAR(4000), IN pServerPropertyNewValue VARCHAR(4000), IN pServerPropertyOriginalValue VARCHAR(4000), IN pDateChanged DATETIME, IN pAuthorizedUserJID VARCHAR(4000))
BEGIN
  UPDATE TBL_SERVER_LOGGING SET ServerID = pServerID, ServerPropertyName = pServerPropertyName, ServerPropertyNewValue = pServerPropertyNewValue, ServerPropertyOriginalValue = pServerPropertyOriginalValue, DateChanged = pDateChanged, AuthorizedUserJID = pAuthorizedUserJID
    WHERE ServerAuditID = pServerAuditID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateServerStatus$$
CREATE PROCEDURE PRC_UpdateServerStatus(OUT pReturnVal INT, IN pServerStatusID INT, IN pServerStatusName VARCHAR(4000), IN pServerStatusDescription VARCHAR(4000), IN pActive BOOLEAN)
BEGIN
  UPDATE TBL_SERVER_STATUSES SET ServerStatusName = pServerStatusName, ServerStatusDescription = pServerStatusDescription, Active = pActive
    WHERE ServerStatusID = pServerStatusID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateServerWatchdog$$
CREATE PROCEDURE PRC_UpdateServerWatchdog(OUT pReturnVal INT, IN pServerWatchdogID INT, IN pServerID INT, IN pLastCheckedInDate DATETIME, IN pMaxDateIntervalMinutes INT)
BEGIN
  UPDATE TBL_SERVER_WATCHDOGS SET ServerID = pServerID, LastCheckedInDate = pLastCheckedInDate, MaxDateIntervalMinutes = pMaxDateIntervalMinutes
    WHERE ServerWatchdogID = pServerWatchdogID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateServerWatchdogByServer$$
CREATE PROCEDURE PRC_UpdateServerWatchdogByServer(OUT pReturnVal INT, IN pServerID INT, IN pLastCheckedInDate DATETIME, IN pMaxDateIntervalMinutes INT)
BEGIN
  UPDATE TBL_SERVER_WATCHDOGS SET LastCheckedInDate = pLastCheckedInDate, MaxDateIntervalMinutes = pMaxDateIntervalMinutes
    WHERE ServerID = pServerID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateStorageType$$
CREATE PROCEDURE PRC_UpdateStorageType(OUT pReturnVal INT, IN pStorageTypeID INT, IN pStorageTypeName VARCHAR(4000), IN pStorageTypeDescription VARCHAR(4000), IN pActive BOOLEAN)
BEGIN
  UPDATE TBL_STORAGE_TYPES SET StorageTypeName = pStorageTypeName, StorageTypeDescription = pStorageTypeDescription, Active = pActive
    WHERE StorageTypeID = pStorageTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateUser$$
CREATE PROCEDURE PRC_UpdateUser(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pLastLoginDate DATETIME, IN pLastLogoffDate DATETIME)
BEGIN
  UPDATE TBL_USERS SET LastLoginDate = pLastLoginDate, LastLogoffDate = pLastLogoffDate
    WHERE UserJID = pUserJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateUserLastLoginDate$$
CREATE PROCEDURE PRC_UpdateUserLastLoginDate(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pLastLoginDate DATETIME)
BEGIN
  UPDATE TBL_USERS SET LastLoginDate = pLastLoginDate
    WHERE UserJID = pUserJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateUserLastLogoffDate$$
CREATE PROCEDURE PRC_UpdateUserLastLogoffDate(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pLastLogoffDate DATETIME, IN pUserResourceJID VARCHAR(4000))
BEGIN
  DELETE FROM TBL_USER_RESOURCES WHERE UserResourceJID = pUserResourceJID;
  UPDATE TBL_USERS SET LastLogoffDate = pLastLogoffDate WHERE UserJID = pUserJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateUserLogging$$
CREATE PROCEDURE PRC_UpdateUserLogging(OUT pReturnVal INT, IN pUserAuditID INT, IN pUserID VARCHAR(4000), IN pUserPropertyName VARCHAR(4000), IN pUserPropertyNewValue VARCHAR(4000), IN pUserPropertyOriginalValue VARCHAR(4000), IN pDateChanged DATETIME, IN pAuthorizedUserJID VARCHAR(4000))
BEGIN
  UPDATE TBL_USER_LOGGING SET UserJID = pUserID, UserPropertyName = pUserPropertyName, UserPropertyNewValue = pUserPropertyNewValue, UserPropertyOriginalValue = pUserPropertyOriginalValue, DateChanged = pDateChanged, AuthorizedUserJID = pAuthorizedUserJID
    WHERE UserAuditID = pUserAuditID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateUserResource$$
CREATE PROCEDURE PRC_UpdateUserResource(OUT pReturnVal INT, IN pUserResourceJID VARCHAR(4000), IN pUserJID VARCHAR(4000), IN pServerID INT, IN pResourceStatusID INT, IN pResourceSubStatusID INT, IN pResourceStatusFreeText VARCHAR(4000), IN pRetrievedRoster BOOLEAN, IN pResourceTypeID INT, IN pPriority INT, IN pLastActivityTime DATETIME, IN pLastPresencePacketDate DATETIME, IN pLastPresencePacketSize INT, IN pLastPresencePacketXML LONGTEXT)
BEGIN
  UPDATE TBL_USER_RESOURCES SET UserJID = pUserJID, ServerID = pServerID, ResourceStatusID = pResourceStatusID,
      ResourceSubStatusID = pResourceSubStatusID, ResourceStatusFreeText = pResourceStatusFreeText, RetrievedRoster = pRetrievedRoster,
      ResourceTypeID = pResourceTypeID, Priority = pPriority, LastActivityTime = pLastActivityTime, LastPresencePacketDate = pLastPresencePacketDate,
      LastPresencePacketSize = pLastPresencePacketSize, LastPresencePacketXML = pLastPresencePacketXML
    WHERE UserResourceJID = pUserResourceJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateUserResourceLastActivityTime$$
CREATE PROCEDURE PRC_UpdateUserResourceLastActivityTime(OUT pReturnVal INT, IN pUserResourceJID VARCHAR(4000), IN pLastActivityTime DATETIME)
BEGIN
  UPDATE TBL_USER_RESOURCES SET LastActivityTime = pLastActivityTime
    WHERE UserResourceJID = pUserResourceJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateUserResourceRetrievedRoster$$
CREATE PROCEDURE PRC_UpdateUserResourceRetrievedRoster(OUT pReturnVal INT, IN pUserResourceJID VARCHAR(4000), IN pRetrievedRoster BOOLEAN)
BEGIN
  UPDATE TBL_USER_RESOURCES SET RetrievedRoster = pRetrievedRoster
    WHERE UserResourceJID = pUserResourceJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateUserResourceStatus$$
CREATE PROCEDURE PRC_UpdateUserResourceStatus(OUT pReturnVal INT, IN pUserResourceJID VARCHAR(4000), IN pResourceStatusID INT, IN pResourceSubStatusID INT, IN pResourceStatusFreeText VARCHAR(4000), IN pPriority INT)
BEGIN
  UPDATE TBL_USER_RESOURCES SET ResourceStatusID = pResourceStatusID, ResourceSubStatusID = pResourceSubStatusID, ResourceStatusFreeText = pResourceStatusFreeText, Priority = pPriority
    WHERE UserResourceJID = pUserResourceJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateUserStorage$$
CREATE PROCEDURE PRC_UpdateUserStorage(OUT pReturnVal INT, IN pUserStorageID INT, IN pUserJID VARCHAR(4000), IN pStorageTypeID INT, IN pStorageNamespace VARCHAR(4000), IN pStorageSize INT, IN pStorageXML LONGTEXT)
BEGIN
  UPDATE TBL_USER_STORAGES SET UserJID = pUserJID, StorageTypeID = pStorageTypeID, StorageNamespace = pStorageNamespace, StorageSize = pStorageSize, StorageXML = pStorageXML
    WHERE UserStorageID = pUserStorageID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateUserStorageByUserJIDNamespace$$
CREATE PROCEDURE PRC_UpdateUserStorageByUserJIDNamespace(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pStorageTypeID INT, IN pStorageNamespace VARCHAR(4000), IN pStorageSize INT, IN pStorageXML LONGTEXT)
BEGIN
  UPDATE TBL_USER_STORAGES SET StorageTypeID = pStorageTypeID, StorageSize = pStorageSize, StorageXML = pStorageXML
    WHERE UserJID = pUserJID AND StorageNamespace = pStorageNamespace;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateXMPPUserRole$$
CREATE PROCEDURE PRC_UpdateXMPPUserRole(OUT pReturnVal INT, IN pXMPPUserRoleID INT, IN pUserJID VARCHAR(4000), IN pRoleTypeID INT, IN pLastModifiedDate DATETIME)
BEGIN
  UPDATE TBL_XMPP_USER_ROLES SET UserJID = pUserJID, RoleTypeID = pRoleTypeID, LastModifiedDate = pLastModifiedDate
    WHERE XMPPUserRoleID = pXMPPUserRoleID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UpdateXMPPUserRoleByUserJIDRoleType$$
CREATE PROCEDURE PRC_UpdateXMPPUserRoleByUserJIDRoleType(OUT pReturnVal INT, IN pUserJID VARCHAR(4000), IN pRoleTypeID INT, IN pLastModifiedDate DATETIME)
BEGIN
  UPDATE TBL_XMPP_USER_ROLES SET LastModifiedDate = pLastModifiedDate
    WHERE UserJID = pUserJID AND RoleTypeID = pRoleTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_UserExists$$
CREATE PROCEDURE PRC_UserExists(OUT pReturnVal INT, IN pUserJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT 1 INTO pReturnVal FROM TBL_USERS WHERE UserJID = pUserJID LIMIT 1;
END$$

DROP PROCEDURE IF EXISTS PRC_UserResourceLogin$$
CREATE PROCEDURE PRC_UserResourceLogin(OUT pReturnVal INT, IN pUserResourceJID VARCHAR(4000), IN pUserJID VARCHAR(4000), IN pServerID INT)
BEGIN
  INSERT INTO TBL_USER_RESOURCES (UserResourceJID, UserJID, ServerID, ResourceStatusID, ResourceSubStatusID, RetrievedRoster, Priority, LastActivityTime)
    VALUES (pUserResourceJID, pUserJID, pServerID, 101, 101, 0, 0, NOW())
    ON DUPLICATE KEY UPDATE UserJID = pUserJID, ServerID = pServerID, ResourceStatusID = 101, ResourceSubStatusID = 101,
      ResourceStatusFreeText = NULL, RetrievedRoster = 0, Priority = 0, LastActivityTime = NOW();
  SELECT UserResourceID INTO pReturnVal FROM TBL_USER_RESOURCES WHERE UserResourceJID = pUserResourceJID;
END$$

DROP PROCEDURE IF EXISTS PRC_UserResourceRetrievedRoster$$
CREATE PROCEDURE PRC_UserResourceRetrievedRoster(OUT pReturnVal INT, IN pUserResourceJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT 1 INTO pReturnVal FROM TBL_USER_RESOURCES WHERE UserResourceJID = pUserResourceJID AND RetrievedRoster = 1 LIMIT 1;
END$$

DELIMITER ;
