-- DrareTro Server multi-user chat stored procedures, MariaDB / MySQL 5.0+. Run after the MUC creation script, with the target database selected.
-- Every procedure takes OUT pReturnVal (the new ID on insert, the rows changed on update/delete) and the parameters, without '@',
-- that 008's data layer (src/Data) passes.

DELIMITER $$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadLatestMUCDatabaseVersion$$
CREATE PROCEDURE PRC_MUC_ReadLatestMUCDatabaseVersion(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT MAX(DatabaseVersion) AS MaxDatabaseVersion FROM TBL_MUC_VERSIONS;
END$$

-- Rooms

DROP PROCEDURE IF EXISTS PRC_MUC_InsertRoom$$
CREATE PROCEDURE PRC_MUC_InsertRoom(OUT pReturnVal INT, IN pRoomJID VARCHAR(4000), IN pServiceJID VARCHAR(4000), IN pRoomLanguage VARCHAR(4000),
  IN pRoomSubject VARCHAR(4000), IN pSubjectChangedByOccupantJID VARCHAR(4000), IN pRoomName VARCHAR(4000), IN pRoomDescription VARCHAR(4000),
  IN pLocked BOOLEAN, IN pModerated BOOLEAN, IN pAnonymous BOOLEAN, IN pSemiAnonymous BOOLEAN, IN pPublic BOOLEAN, IN pPersistent BOOLEAN,
  IN pMembersOnly BOOLEAN, IN pPasswordProtected BOOLEAN, IN pRoomPassword VARCHAR(4000), IN pMaxMessageHistorySize INT, IN pAllowInvites BOOLEAN,
  IN pAllowChangeSubject BOOLEAN, IN pMaxUsers INT, IN pBroadcastRoles VARCHAR(4000), IN pContinued BOOLEAN, IN pAllowRegistration BOOLEAN,
  IN pRequireRegistrationApproval BOOLEAN, OUT pRoomID INT)
BEGIN
  SET pReturnVal = 0;
  IF NOT EXISTS (SELECT 1 FROM TBL_MUC_ROOMS WHERE RoomJID = pRoomJID) THEN
    INSERT INTO TBL_MUC_ROOMS (RoomJID, ServiceJID, RoomLanguage, RoomSubject, SubjectChangedByOccupantJID, RoomName, RoomDescription, Locked,
      Moderated, Anonymous, SemiAnonymous, `Public`, Persistent, MembersOnly, PasswordProtected, RoomPassword, MaxMessageHistorySize, AllowInvites,
      AllowChangeSubject, MaxUsers, BroadcastRoles, Continued, AllowRegistration, RequireRegistrationApproval)
    VALUES (pRoomJID, pServiceJID, pRoomLanguage, pRoomSubject, pSubjectChangedByOccupantJID, pRoomName, pRoomDescription, pLocked,
      pModerated, pAnonymous, pSemiAnonymous, pPublic, pPersistent, pMembersOnly, pPasswordProtected, pRoomPassword, pMaxMessageHistorySize, pAllowInvites,
      pAllowChangeSubject, pMaxUsers, pBroadcastRoles, pContinued, pAllowRegistration, pRequireRegistrationApproval);
    SET pReturnVal = LAST_INSERT_ID();
  END IF;
  SET pRoomID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_UpdateRoom$$
CREATE PROCEDURE PRC_MUC_UpdateRoom(OUT pReturnVal INT, IN pRoomID INT, IN pRoomJID VARCHAR(4000), IN pServiceJID VARCHAR(4000), IN pRoomLanguage VARCHAR(4000),
  IN pRoomSubject VARCHAR(4000), IN pSubjectChangedByOccupantJID VARCHAR(4000), IN pRoomName VARCHAR(4000), IN pRoomDescription VARCHAR(4000),
  IN pLocked BOOLEAN, IN pModerated BOOLEAN, IN pAnonymous BOOLEAN, IN pSemiAnonymous BOOLEAN, IN pPublic BOOLEAN, IN pPersistent BOOLEAN,
  IN pMembersOnly BOOLEAN, IN pPasswordProtected BOOLEAN, IN pRoomPassword VARCHAR(4000), IN pMaxMessageHistorySize INT, IN pAllowInvites BOOLEAN,
  IN pAllowChangeSubject BOOLEAN, IN pMaxUsers INT, IN pBroadcastRoles VARCHAR(4000), IN pContinued BOOLEAN, IN pAllowRegistration BOOLEAN,
  IN pRequireRegistrationApproval BOOLEAN)
BEGIN
  UPDATE TBL_MUC_ROOMS SET RoomJID = pRoomJID, ServiceJID = pServiceJID, RoomLanguage = pRoomLanguage, RoomSubject = pRoomSubject,
    SubjectChangedByOccupantJID = pSubjectChangedByOccupantJID, RoomName = pRoomName, RoomDescription = pRoomDescription, Locked = pLocked,
    Moderated = pModerated, Anonymous = pAnonymous, SemiAnonymous = pSemiAnonymous, `Public` = pPublic, Persistent = pPersistent,
    MembersOnly = pMembersOnly, PasswordProtected = pPasswordProtected, RoomPassword = pRoomPassword, MaxMessageHistorySize = pMaxMessageHistorySize,
    AllowInvites = pAllowInvites, AllowChangeSubject = pAllowChangeSubject, MaxUsers = pMaxUsers, BroadcastRoles = pBroadcastRoles,
    Continued = pContinued, AllowRegistration = pAllowRegistration, RequireRegistrationApproval = pRequireRegistrationApproval
    WHERE RoomID = pRoomID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_UpdateRoomByRoomJID$$
CREATE PROCEDURE PRC_MUC_UpdateRoomByRoomJID(OUT pReturnVal INT, IN pRoomJID VARCHAR(4000), IN pServiceJID VARCHAR(4000), IN pRoomLanguage VARCHAR(4000),
  IN pRoomSubject VARCHAR(4000), IN pSubjectChangedByOccupantJID VARCHAR(4000), IN pRoomName VARCHAR(4000), IN pRoomDescription VARCHAR(4000),
  IN pLocked BOOLEAN, IN pModerated BOOLEAN, IN pAnonymous BOOLEAN, IN pSemiAnonymous BOOLEAN, IN pPublic BOOLEAN, IN pPersistent BOOLEAN,
  IN pMembersOnly BOOLEAN, IN pPasswordProtected BOOLEAN, IN pRoomPassword VARCHAR(4000), IN pMaxMessageHistorySize INT, IN pAllowInvites BOOLEAN,
  IN pAllowChangeSubject BOOLEAN, IN pMaxUsers INT, IN pBroadcastRoles VARCHAR(4000), IN pContinued BOOLEAN, IN pAllowRegistration BOOLEAN,
  IN pRequireRegistrationApproval BOOLEAN)
BEGIN
  UPDATE TBL_MUC_ROOMS SET ServiceJID = pServiceJID, RoomLanguage = pRoomLanguage, RoomSubject = pRoomSubject,
    SubjectChangedByOccupantJID = pSubjectChangedByOccupantJID, RoomName = pRoomName, RoomDescription = pRoomDescription, Locked = pLocked,
    Moderated = pModerated, Anonymous = pAnonymous, SemiAnonymous = pSemiAnonymous, `Public` = pPublic, Persistent = pPersistent,
    MembersOnly = pMembersOnly, PasswordProtected = pPasswordProtected, RoomPassword = pRoomPassword, MaxMessageHistorySize = pMaxMessageHistorySize,
    AllowInvites = pAllowInvites, AllowChangeSubject = pAllowChangeSubject, MaxUsers = pMaxUsers, BroadcastRoles = pBroadcastRoles,
    Continued = pContinued, AllowRegistration = pAllowRegistration, RequireRegistrationApproval = pRequireRegistrationApproval
    WHERE RoomJID = pRoomJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_DeleteRoom$$
CREATE PROCEDURE PRC_MUC_DeleteRoom(OUT pReturnVal INT, IN pRoomID INT)
BEGIN
  DELETE n FROM TBL_MUC_RESERVED_NICKNAMES n JOIN TBL_MUC_AFFILIATES a ON a.AffiliateID = n.AffiliateID WHERE a.RoomID = pRoomID;
  DELETE FROM TBL_MUC_AFFILIATES WHERE RoomID = pRoomID;
  DELETE FROM TBL_MUC_OCCUPANTS WHERE RoomID = pRoomID;
  DELETE FROM TBL_MUC_MESSAGE_HISTORY WHERE RoomID = pRoomID;
  DELETE FROM TBL_MUC_ROOMS WHERE RoomID = pRoomID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_DestroyRoomByRoomJID$$
CREATE PROCEDURE PRC_MUC_DestroyRoomByRoomJID(OUT pReturnVal INT, IN pRoomJID VARCHAR(4000))
BEGIN
  DECLARE vID INT DEFAULT NULL;
  SELECT RoomID INTO vID FROM TBL_MUC_ROOMS WHERE RoomJID = pRoomJID;
  CALL PRC_MUC_DeleteRoom(pReturnVal, vID);
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_DestroyNonPersistentRooms$$
CREATE PROCEDURE PRC_MUC_DestroyNonPersistentRooms(OUT pReturnVal INT)
BEGIN
  DELETE n FROM TBL_MUC_RESERVED_NICKNAMES n JOIN TBL_MUC_AFFILIATES a ON a.AffiliateID = n.AffiliateID
    JOIN TBL_MUC_ROOMS r ON r.RoomID = a.RoomID WHERE r.Persistent = 0;
  DELETE a FROM TBL_MUC_AFFILIATES a JOIN TBL_MUC_ROOMS r ON r.RoomID = a.RoomID WHERE r.Persistent = 0;
  DELETE o FROM TBL_MUC_OCCUPANTS o JOIN TBL_MUC_ROOMS r ON r.RoomID = o.RoomID WHERE r.Persistent = 0;
  DELETE h FROM TBL_MUC_MESSAGE_HISTORY h JOIN TBL_MUC_ROOMS r ON r.RoomID = h.RoomID WHERE r.Persistent = 0;
  DELETE FROM TBL_MUC_ROOMS WHERE Persistent = 0;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_CleanUpRoomsAtStart$$
CREATE PROCEDURE PRC_MUC_CleanUpRoomsAtStart(OUT pReturnVal INT)
BEGIN
  DECLARE vOccupants INT DEFAULT 0;
  DELETE FROM TBL_MUC_OCCUPANTS;
  SET vOccupants = ROW_COUNT();
  CALL PRC_MUC_DestroyNonPersistentRooms(pReturnVal);
  SET pReturnVal = pReturnVal + vOccupants;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadRoomByID$$
CREATE PROCEDURE PRC_MUC_ReadRoomByID(OUT pReturnVal INT, IN pRoomID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_ROOMS WHERE RoomID = pRoomID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadRoomByRoomJID$$
CREATE PROCEDURE PRC_MUC_ReadRoomByRoomJID(OUT pReturnVal INT, IN pRoomJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_ROOMS WHERE RoomJID = pRoomJID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadRoomByRoomJIDWithOccupants$$
CREATE PROCEDURE PRC_MUC_ReadRoomByRoomJIDWithOccupants(OUT pReturnVal INT, IN pRoomJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_ROOMS WHERE RoomJID = pRoomJID;
  CALL PRC_MUC_ReadOccupantsByRoomJID(pReturnVal, pRoomJID);
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadRoomByRoomJIDWithAffiliates$$
CREATE PROCEDURE PRC_MUC_ReadRoomByRoomJIDWithAffiliates(OUT pReturnVal INT, IN pRoomJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_ROOMS WHERE RoomJID = pRoomJID;
  CALL PRC_MUC_ReadAffiliatesByRoomJID(pReturnVal, pRoomJID);
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadRoomByRoomJIDWithOccupantsAndAffiliates$$
CREATE PROCEDURE PRC_MUC_ReadRoomByRoomJIDWithOccupantsAndAffiliates(OUT pReturnVal INT, IN pRoomJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_ROOMS WHERE RoomJID = pRoomJID;
  CALL PRC_MUC_ReadOccupantsByRoomJID(pReturnVal, pRoomJID);
  CALL PRC_MUC_ReadAffiliatesByRoomJID(pReturnVal, pRoomJID);
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadRoomsByServiceJID$$
CREATE PROCEDURE PRC_MUC_ReadRoomsByServiceJID(OUT pReturnVal INT, IN pServiceJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_ROOMS WHERE ServiceJID = pServiceJID ORDER BY RoomJID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadPublicRoomsByServiceJID$$
CREATE PROCEDURE PRC_MUC_ReadPublicRoomsByServiceJID(OUT pReturnVal INT, IN pServiceJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_ROOMS WHERE ServiceJID = pServiceJID AND `Public` = 1 ORDER BY RoomJID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadRooms$$
CREATE PROCEDURE PRC_MUC_ReadRooms(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_ROOMS ORDER BY RoomJID;
END$$

-- Occupants

DROP PROCEDURE IF EXISTS PRC_MUC_InsertOccupant$$
CREATE PROCEDURE PRC_MUC_InsertOccupant(OUT pReturnVal INT, IN pRoomID INT, IN pRoleTypeID INT, IN pAffiliateID INT, IN pOccupantJID VARCHAR(4000),
  IN pFullJID VARCHAR(4000), IN pSupportsMUC BOOLEAN, IN pReasonForRole VARCHAR(4000), IN pCurrentPresenceXML LONGTEXT, OUT pOccupantID INT)
BEGIN
  INSERT INTO TBL_MUC_OCCUPANTS (RoomID, RoleTypeID, AffiliateID, OccupantJID, FullJID, SupportsMUC, ReasonForRole, CurrentPresenceXML)
    VALUES (pRoomID, pRoleTypeID, pAffiliateID, pOccupantJID, pFullJID, pSupportsMUC, pReasonForRole, pCurrentPresenceXML);
  SET pReturnVal = LAST_INSERT_ID();
  SET pOccupantID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_UpdateOccupant$$
CREATE PROCEDURE PRC_MUC_UpdateOccupant(OUT pReturnVal INT, IN pOccupantID INT, IN pRoomID INT, IN pRoleTypeID INT, IN pAffiliateID INT,
  IN pOccupantJID VARCHAR(4000), IN pFullJID VARCHAR(4000), IN pSupportsMUC BOOLEAN, IN pReasonForRole VARCHAR(4000), IN pCurrentPresenceXML LONGTEXT)
BEGIN
  UPDATE TBL_MUC_OCCUPANTS SET RoomID = pRoomID, RoleTypeID = pRoleTypeID, AffiliateID = pAffiliateID, OccupantJID = pOccupantJID,
    FullJID = pFullJID, SupportsMUC = pSupportsMUC, ReasonForRole = pReasonForRole, CurrentPresenceXML = pCurrentPresenceXML
    WHERE OccupantID = pOccupantID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_UpdateOccupantByOccupantJID$$
CREATE PROCEDURE PRC_MUC_UpdateOccupantByOccupantJID(OUT pReturnVal INT, IN pOccupantJID VARCHAR(4000), IN pRoomID INT, IN pRoleTypeID INT,
  IN pAffiliateID INT, IN pFullJID VARCHAR(4000), IN pSupportsMUC BOOLEAN, IN pReasonForRole VARCHAR(4000), IN pCurrentPresenceXML LONGTEXT)
BEGIN
  UPDATE TBL_MUC_OCCUPANTS SET RoomID = pRoomID, RoleTypeID = pRoleTypeID, AffiliateID = pAffiliateID, FullJID = pFullJID,
    SupportsMUC = pSupportsMUC, ReasonForRole = pReasonForRole, CurrentPresenceXML = pCurrentPresenceXML
    WHERE OccupantJID = pOccupantJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_DeleteOccupant$$
CREATE PROCEDURE PRC_MUC_DeleteOccupant(OUT pReturnVal INT, IN pOccupantID INT)
BEGIN
  DELETE FROM TBL_MUC_OCCUPANTS WHERE OccupantID = pOccupantID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_DeleteOccupantByOccupantJID$$
CREATE PROCEDURE PRC_MUC_DeleteOccupantByOccupantJID(OUT pReturnVal INT, IN pOccupantJID VARCHAR(4000))
BEGIN
  DELETE FROM TBL_MUC_OCCUPANTS WHERE OccupantJID = pOccupantJID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_DeleteAllOccupants$$
CREATE PROCEDURE PRC_MUC_DeleteAllOccupants(OUT pReturnVal INT)
BEGIN
  DELETE FROM TBL_MUC_OCCUPANTS;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadOccupantByID$$
CREATE PROCEDURE PRC_MUC_ReadOccupantByID(OUT pReturnVal INT, IN pOccupantID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_OCCUPANTS WHERE OccupantID = pOccupantID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadOccupantByOccupantJID$$
CREATE PROCEDURE PRC_MUC_ReadOccupantByOccupantJID(OUT pReturnVal INT, IN pOccupantJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_OCCUPANTS WHERE OccupantJID = pOccupantJID ORDER BY OccupantID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadOccupantWithAffiliateByOccupantJID$$
CREATE PROCEDURE PRC_MUC_ReadOccupantWithAffiliateByOccupantJID(OUT pReturnVal INT, IN pOccupantJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT o.*, a.AffiliationTypeID, a.BareJID, a.IsOnline, a.ReasonForAffiliation
    FROM TBL_MUC_OCCUPANTS o LEFT JOIN TBL_MUC_AFFILIATES a ON a.AffiliateID = o.AffiliateID
    WHERE o.OccupantJID = pOccupantJID ORDER BY o.OccupantID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadOccupantsWithAffiliateByFullJID$$
CREATE PROCEDURE PRC_MUC_ReadOccupantsWithAffiliateByFullJID(OUT pReturnVal INT, IN pFullJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT o.*, a.AffiliationTypeID, a.BareJID, a.IsOnline, a.ReasonForAffiliation
    FROM TBL_MUC_OCCUPANTS o LEFT JOIN TBL_MUC_AFFILIATES a ON a.AffiliateID = o.AffiliateID
    WHERE o.FullJID = pFullJID ORDER BY o.OccupantID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadOccupantsWithAffiliateByBareJID$$
CREATE PROCEDURE PRC_MUC_ReadOccupantsWithAffiliateByBareJID(OUT pReturnVal INT, IN pBareJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT o.*, a.AffiliationTypeID, a.BareJID, a.IsOnline, a.ReasonForAffiliation
    FROM TBL_MUC_OCCUPANTS o LEFT JOIN TBL_MUC_AFFILIATES a ON a.AffiliateID = o.AffiliateID
    WHERE SUBSTRING_INDEX(o.FullJID, '/', 1) = pBareJID ORDER BY o.OccupantID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadOccupantsByRoomJID$$
CREATE PROCEDURE PRC_MUC_ReadOccupantsByRoomJID(OUT pReturnVal INT, IN pRoomJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT o.* FROM TBL_MUC_OCCUPANTS o JOIN TBL_MUC_ROOMS r ON r.RoomID = o.RoomID WHERE r.RoomJID = pRoomJID ORDER BY o.OccupantID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadOccupants$$
CREATE PROCEDURE PRC_MUC_ReadOccupants(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_OCCUPANTS ORDER BY OccupantID;
END$$

-- Affiliates (each read also returns the affiliate's reserved nick name: ReservedNickNameID -1 and NickName NULL when it has none)

DROP PROCEDURE IF EXISTS PRC_MUC_InsertAffiliate$$
CREATE PROCEDURE PRC_MUC_InsertAffiliate(OUT pReturnVal INT, IN pAffiliationTypeID INT, IN pRoomID INT, IN pBareJID VARCHAR(4000),
  IN pIsOnline BOOLEAN, IN pReasonForAffiliation VARCHAR(4000), OUT pAffiliateID INT)
BEGIN
  INSERT INTO TBL_MUC_AFFILIATES (AffiliationTypeID, RoomID, BareJID, IsOnline, ReasonForAffiliation)
    VALUES (pAffiliationTypeID, pRoomID, pBareJID, pIsOnline, pReasonForAffiliation);
  SET pReturnVal = LAST_INSERT_ID();
  SET pAffiliateID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_UpdateAffiliate$$
CREATE PROCEDURE PRC_MUC_UpdateAffiliate(OUT pReturnVal INT, IN pAffiliateID INT, IN pAffiliationTypeID INT, IN pRoomID INT, IN pBareJID VARCHAR(4000),
  IN pIsOnline BOOLEAN, IN pReasonForAffiliation VARCHAR(4000))
BEGIN
  UPDATE TBL_MUC_AFFILIATES SET AffiliationTypeID = pAffiliationTypeID, RoomID = pRoomID, BareJID = pBareJID, IsOnline = pIsOnline,
    ReasonForAffiliation = pReasonForAffiliation WHERE AffiliateID = pAffiliateID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_DeleteAffiliate$$
CREATE PROCEDURE PRC_MUC_DeleteAffiliate(OUT pReturnVal INT, IN pAffiliateID INT)
BEGIN
  DELETE FROM TBL_MUC_RESERVED_NICKNAMES WHERE AffiliateID = pAffiliateID;
  DELETE FROM TBL_MUC_AFFILIATES WHERE AffiliateID = pAffiliateID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadAffiliateByID$$
CREATE PROCEDURE PRC_MUC_ReadAffiliateByID(OUT pReturnVal INT, IN pAffiliateID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT a.*, COALESCE(n.ReservedNickNameID, -1) AS ReservedNickNameID, n.NickName
    FROM TBL_MUC_AFFILIATES a LEFT JOIN TBL_MUC_RESERVED_NICKNAMES n
      ON n.ReservedNickNameID = (SELECT MIN(x.ReservedNickNameID) FROM TBL_MUC_RESERVED_NICKNAMES x WHERE x.AffiliateID = a.AffiliateID)
    WHERE a.AffiliateID = pAffiliateID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadAffiliateByRoomJIDAndBareJID$$
CREATE PROCEDURE PRC_MUC_ReadAffiliateByRoomJIDAndBareJID(OUT pReturnVal INT, IN pRoomJID VARCHAR(4000), IN pBareJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT a.*, COALESCE(n.ReservedNickNameID, -1) AS ReservedNickNameID, n.NickName
    FROM TBL_MUC_AFFILIATES a JOIN TBL_MUC_ROOMS r ON r.RoomID = a.RoomID LEFT JOIN TBL_MUC_RESERVED_NICKNAMES n
      ON n.ReservedNickNameID = (SELECT MIN(x.ReservedNickNameID) FROM TBL_MUC_RESERVED_NICKNAMES x WHERE x.AffiliateID = a.AffiliateID)
    WHERE r.RoomJID = pRoomJID AND a.BareJID = pBareJID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadAffiliatesByRoomJID$$
CREATE PROCEDURE PRC_MUC_ReadAffiliatesByRoomJID(OUT pReturnVal INT, IN pRoomJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT a.*, COALESCE(n.ReservedNickNameID, -1) AS ReservedNickNameID, n.NickName
    FROM TBL_MUC_AFFILIATES a JOIN TBL_MUC_ROOMS r ON r.RoomID = a.RoomID LEFT JOIN TBL_MUC_RESERVED_NICKNAMES n
      ON n.ReservedNickNameID = (SELECT MIN(x.ReservedNickNameID) FROM TBL_MUC_RESERVED_NICKNAMES x WHERE x.AffiliateID = a.AffiliateID)
    WHERE r.RoomJID = pRoomJID ORDER BY a.AffiliateID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadAffiliates$$
CREATE PROCEDURE PRC_MUC_ReadAffiliates(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT a.*, COALESCE(n.ReservedNickNameID, -1) AS ReservedNickNameID, n.NickName
    FROM TBL_MUC_AFFILIATES a LEFT JOIN TBL_MUC_RESERVED_NICKNAMES n
      ON n.ReservedNickNameID = (SELECT MIN(x.ReservedNickNameID) FROM TBL_MUC_RESERVED_NICKNAMES x WHERE x.AffiliateID = a.AffiliateID)
    ORDER BY a.AffiliateID;
END$$

-- Reserved nick names

DROP PROCEDURE IF EXISTS PRC_MUC_InsertReservedNickName$$
CREATE PROCEDURE PRC_MUC_InsertReservedNickName(OUT pReturnVal INT, IN pAffiliateID INT, IN pNickName VARCHAR(4000), IN pFirstName VARCHAR(4000),
  IN pLastName VARCHAR(4000), IN pUserURL VARCHAR(4000), IN pEmailAddress VARCHAR(4000), IN pFAQEntry VARCHAR(4000), IN pAllowed BOOLEAN,
  IN pPending BOOLEAN, OUT pReservedNickNameID INT)
BEGIN
  INSERT INTO TBL_MUC_RESERVED_NICKNAMES (AffiliateID, NickName, FirstName, LastName, UserURL, EmailAddress, FAQEntry, Allowed, Pending)
    VALUES (pAffiliateID, pNickName, pFirstName, pLastName, pUserURL, pEmailAddress, pFAQEntry, pAllowed, pPending);
  SET pReturnVal = LAST_INSERT_ID();
  SET pReservedNickNameID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_UpdateReservedNickName$$
CREATE PROCEDURE PRC_MUC_UpdateReservedNickName(OUT pReturnVal INT, IN pReservedNickNameID INT, IN pAffiliateID INT, IN pNickName VARCHAR(4000),
  IN pFirstName VARCHAR(4000), IN pLastName VARCHAR(4000), IN pUserURL VARCHAR(4000), IN pEmailAddress VARCHAR(4000), IN pFAQEntry VARCHAR(4000),
  IN pAllowed BOOLEAN, IN pPending BOOLEAN)
BEGIN
  UPDATE TBL_MUC_RESERVED_NICKNAMES SET AffiliateID = pAffiliateID, NickName = pNickName, FirstName = pFirstName, LastName = pLastName,
    UserURL = pUserURL, EmailAddress = pEmailAddress, FAQEntry = pFAQEntry, Allowed = pAllowed, Pending = pPending
    WHERE ReservedNickNameID = pReservedNickNameID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_DeleteReservedNickName$$
CREATE PROCEDURE PRC_MUC_DeleteReservedNickName(OUT pReturnVal INT, IN pReservedNickNameID INT)
BEGIN
  DELETE FROM TBL_MUC_RESERVED_NICKNAMES WHERE ReservedNickNameID = pReservedNickNameID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadReservedNickNameByID$$
CREATE PROCEDURE PRC_MUC_ReadReservedNickNameByID(OUT pReturnVal INT, IN pReservedNickNameID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_RESERVED_NICKNAMES WHERE ReservedNickNameID = pReservedNickNameID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadReservedNickNames$$
CREATE PROCEDURE PRC_MUC_ReadReservedNickNames(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_RESERVED_NICKNAMES ORDER BY ReservedNickNameID;
END$$

-- Message history and logging

DROP PROCEDURE IF EXISTS PRC_MUC_InsertMessageHistory$$
CREATE PROCEDURE PRC_MUC_InsertMessageHistory(OUT pReturnVal INT, IN pMessageTypeID INT, IN pRoomID INT, IN pFromJID VARCHAR(4000), IN pToJID VARCHAR(4000),
  IN pDateMessageSent DATETIME, IN pContinued BOOLEAN, IN pMessageSize INT, IN pMessageXML LONGTEXT, OUT pMessageHistoryID INT)
BEGIN
  INSERT INTO TBL_MUC_MESSAGE_HISTORY (MessageTypeID, RoomID, FromJID, ToJID, DateMessageSent, Continued, MessageSize, MessageXML)
    VALUES (pMessageTypeID, pRoomID, pFromJID, pToJID, pDateMessageSent, pContinued, pMessageSize, pMessageXML);
  SET pReturnVal = LAST_INSERT_ID();
  SET pMessageHistoryID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_UpdateMessageHistory$$
CREATE PROCEDURE PRC_MUC_UpdateMessageHistory(OUT pReturnVal INT, IN pMessageHistoryID INT, IN pMessageTypeID INT, IN pRoomID INT, IN pFromJID VARCHAR(4000),
  IN pToJID VARCHAR(4000), IN pDateMessageSent DATETIME, IN pContinued BOOLEAN, IN pMessageSize INT, IN pMessageXML LONGTEXT)
BEGIN
  UPDATE TBL_MUC_MESSAGE_HISTORY SET MessageTypeID = pMessageTypeID, RoomID = pRoomID, FromJID = pFromJID, ToJID = pToJID,
    DateMessageSent = pDateMessageSent, Continued = pContinued, MessageSize = pMessageSize, MessageXML = pMessageXML
    WHERE MessageHistoryID = pMessageHistoryID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_DeleteMessageHistory$$
CREATE PROCEDURE PRC_MUC_DeleteMessageHistory(OUT pReturnVal INT, IN pMessageHistoryID INT)
BEGIN
  DELETE FROM TBL_MUC_MESSAGE_HISTORY WHERE MessageHistoryID = pMessageHistoryID;
  SET pReturnVal = ROW_COUNT();
END$$

-- Keeps the pMaxMessages newest messages of the room.
DROP PROCEDURE IF EXISTS PRC_MUC_DeleteMessageHistoryByRoom$$
CREATE PROCEDURE PRC_MUC_DeleteMessageHistoryByRoom(OUT pReturnVal INT, IN pRoomID INT, IN pMaxMessages INT)
BEGIN
  DELETE h FROM TBL_MUC_MESSAGE_HISTORY h JOIN (
      SELECT MessageHistoryID, ROW_NUMBER() OVER (ORDER BY DateMessageSent DESC, MessageHistoryID DESC) AS RowNum
        FROM TBL_MUC_MESSAGE_HISTORY WHERE RoomID = pRoomID) k ON k.MessageHistoryID = h.MessageHistoryID
    WHERE k.RowNum > GREATEST(COALESCE(pMaxMessages, 0), 0);
  SET pReturnVal = ROW_COUNT();
END$$

-- The newest messages of the room within each given limit (NULL: no limit), oldest first; pMaxCharactersReturned counts MessageSize.
DROP PROCEDURE IF EXISTS PRC_MUC_ReadMessageHistory$$
CREATE PROCEDURE PRC_MUC_ReadMessageHistory(OUT pReturnVal INT, IN pRoomID INT, IN pMaxMessagesReturned INT, IN pMaxCharactersReturned INT,
  IN pSecondsAgo INT, IN pSinceDate DATETIME)
BEGIN
  SET pReturnVal = 0;
  SELECT MessageHistoryID, MessageTypeID, RoomID, FromJID, ToJID, DateMessageSent, Continued, MessageSize, MessageXML FROM (
      SELECT h.*, ROW_NUMBER() OVER (ORDER BY h.DateMessageSent DESC, h.MessageHistoryID DESC) AS RowNum,
             SUM(h.MessageSize) OVER (ORDER BY h.DateMessageSent DESC, h.MessageHistoryID DESC) AS RunningSize
        FROM TBL_MUC_MESSAGE_HISTORY h
        WHERE h.RoomID = pRoomID
          AND (pSecondsAgo IS NULL OR h.DateMessageSent >= NOW() - INTERVAL pSecondsAgo SECOND)
          AND (pSinceDate IS NULL OR h.DateMessageSent >= pSinceDate)) m
    WHERE (pMaxMessagesReturned IS NULL OR m.RowNum <= pMaxMessagesReturned)
      AND (pMaxCharactersReturned IS NULL OR m.RunningSize <= pMaxCharactersReturned)
    ORDER BY m.DateMessageSent, m.MessageHistoryID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_InsertMessageLogging$$
CREATE PROCEDURE PRC_MUC_InsertMessageLogging(OUT pReturnVal INT, IN pMessageTypeID INT, IN pFromRealJID VARCHAR(4000), IN pFromOccupantJID VARCHAR(4000),
  IN pToJID VARCHAR(4000), IN pDateMessageSent DATETIME, IN pMessageSize INT, IN pMessageXML LONGTEXT, OUT pMessageLoggingID INT)
BEGIN
  INSERT INTO TBL_MUC_MESSAGE_LOGGING (MessageTypeID, FromRealJID, FromOccupantJID, ToJID, DateMessageSent, MessageSize, MessageXML)
    VALUES (pMessageTypeID, pFromRealJID, pFromOccupantJID, pToJID, pDateMessageSent, pMessageSize, pMessageXML);
  SET pReturnVal = LAST_INSERT_ID();
  SET pMessageLoggingID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_UpdateMessageLogging$$
CREATE PROCEDURE PRC_MUC_UpdateMessageLogging(OUT pReturnVal INT, IN pMessageLoggingID INT, IN pMessageTypeID INT, IN pFromRealJID VARCHAR(4000),
  IN pFromOccupantJID VARCHAR(4000), IN pToJID VARCHAR(4000), IN pDateMessageSent DATETIME, IN pMessageSize INT, IN pMessageXML LONGTEXT)
BEGIN
  UPDATE TBL_MUC_MESSAGE_LOGGING SET MessageTypeID = pMessageTypeID, FromRealJID = pFromRealJID, FromOccupantJID = pFromOccupantJID,
    ToJID = pToJID, DateMessageSent = pDateMessageSent, MessageSize = pMessageSize, MessageXML = pMessageXML
    WHERE MessageLoggingID = pMessageLoggingID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_DeleteMessageLogging$$
CREATE PROCEDURE PRC_MUC_DeleteMessageLogging(OUT pReturnVal INT, IN pMessageLoggingID INT)
BEGIN
  DELETE FROM TBL_MUC_MESSAGE_LOGGING WHERE MessageLoggingID = pMessageLoggingID;
  SET pReturnVal = ROW_COUNT();
END$$

-- History row as MessageHistory.Add writes it (FromJID: the real JID, ToJID: the occupant JID) plus the logging row.
DROP PROCEDURE IF EXISTS PRC_MUC_InsertMessageHistoryAndLogging$$
CREATE PROCEDURE PRC_MUC_InsertMessageHistoryAndLogging(OUT pReturnVal INT, IN pMessageTypeID INT, IN pRoomID INT, IN pFromRealJID VARCHAR(4000),
  IN pFromOccupantJID VARCHAR(4000), IN pToJID VARCHAR(4000), IN pDateMessageSent DATETIME, IN pContinued BOOLEAN, IN pMessageSize INT,
  IN pMessageXML LONGTEXT)
BEGIN
  DECLARE vID INT;
  INSERT INTO TBL_MUC_MESSAGE_LOGGING (MessageTypeID, FromRealJID, FromOccupantJID, ToJID, DateMessageSent, MessageSize, MessageXML)
    VALUES (pMessageTypeID, pFromRealJID, pFromOccupantJID, pToJID, pDateMessageSent, pMessageSize, pMessageXML);
  CALL PRC_MUC_InsertMessageHistory(pReturnVal, pMessageTypeID, pRoomID, pFromRealJID, pFromOccupantJID, pDateMessageSent, pContinued,
    pMessageSize, pMessageXML, vID);
END$$

-- Types

DROP PROCEDURE IF EXISTS PRC_MUC_InsertAffiliationType$$
CREATE PROCEDURE PRC_MUC_InsertAffiliationType(OUT pReturnVal INT, IN pAffiliationTypeName VARCHAR(4000), IN pAffiliationTypeDescription VARCHAR(4000), IN pActive BOOLEAN, OUT pAffiliationTypeID INT)
BEGIN
  INSERT INTO TBL_MUC_AFFILIATION_TYPES (AffiliationTypeName, AffiliationTypeDescription, Active) VALUES (pAffiliationTypeName, pAffiliationTypeDescription, pActive);
  SET pReturnVal = LAST_INSERT_ID();
  SET pAffiliationTypeID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_UpdateAffiliationType$$
CREATE PROCEDURE PRC_MUC_UpdateAffiliationType(OUT pReturnVal INT, IN pAffiliationTypeID INT, IN pAffiliationTypeName VARCHAR(4000), IN pAffiliationTypeDescription VARCHAR(4000), IN pActive BOOLEAN)
BEGIN
  UPDATE TBL_MUC_AFFILIATION_TYPES SET AffiliationTypeName = pAffiliationTypeName, AffiliationTypeDescription = pAffiliationTypeDescription, Active = pActive WHERE AffiliationTypeID = pAffiliationTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_DeleteAffiliationType$$
CREATE PROCEDURE PRC_MUC_DeleteAffiliationType(OUT pReturnVal INT, IN pAffiliationTypeID INT)
BEGIN
  DELETE FROM TBL_MUC_AFFILIATION_TYPES WHERE AffiliationTypeID = pAffiliationTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadAffiliationTypeByID$$
CREATE PROCEDURE PRC_MUC_ReadAffiliationTypeByID(OUT pReturnVal INT, IN pAffiliationTypeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_AFFILIATION_TYPES WHERE AffiliationTypeID = pAffiliationTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadAffiliationTypeByName$$
CREATE PROCEDURE PRC_MUC_ReadAffiliationTypeByName(OUT pReturnVal INT, IN pAffiliationTypeName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_AFFILIATION_TYPES WHERE AffiliationTypeName = pAffiliationTypeName;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadAffiliationTypes$$
CREATE PROCEDURE PRC_MUC_ReadAffiliationTypes(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_AFFILIATION_TYPES ORDER BY AffiliationTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_InsertRoleType$$
CREATE PROCEDURE PRC_MUC_InsertRoleType(OUT pReturnVal INT, IN pRoleTypeName VARCHAR(4000), IN pRoleTypeDescription VARCHAR(4000), IN pActive BOOLEAN, OUT pRoleTypeID INT)
BEGIN
  INSERT INTO TBL_MUC_ROLE_TYPES (RoleTypeName, RoleTypeDescription, Active) VALUES (pRoleTypeName, pRoleTypeDescription, pActive);
  SET pReturnVal = LAST_INSERT_ID();
  SET pRoleTypeID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_UpdateRoleType$$
CREATE PROCEDURE PRC_MUC_UpdateRoleType(OUT pReturnVal INT, IN pRoleTypeID INT, IN pRoleTypeName VARCHAR(4000), IN pRoleTypeDescription VARCHAR(4000), IN pActive BOOLEAN)
BEGIN
  UPDATE TBL_MUC_ROLE_TYPES SET RoleTypeName = pRoleTypeName, RoleTypeDescription = pRoleTypeDescription, Active = pActive WHERE RoleTypeID = pRoleTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_DeleteRoleType$$
CREATE PROCEDURE PRC_MUC_DeleteRoleType(OUT pReturnVal INT, IN pRoleTypeID INT)
BEGIN
  DELETE FROM TBL_MUC_ROLE_TYPES WHERE RoleTypeID = pRoleTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadRoleTypeByID$$
CREATE PROCEDURE PRC_MUC_ReadRoleTypeByID(OUT pReturnVal INT, IN pRoleTypeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_ROLE_TYPES WHERE RoleTypeID = pRoleTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadRoleTypeByName$$
CREATE PROCEDURE PRC_MUC_ReadRoleTypeByName(OUT pReturnVal INT, IN pRoleTypeName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_ROLE_TYPES WHERE RoleTypeName = pRoleTypeName;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadRoleTypes$$
CREATE PROCEDURE PRC_MUC_ReadRoleTypes(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_ROLE_TYPES ORDER BY RoleTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_InsertMessageType$$
CREATE PROCEDURE PRC_MUC_InsertMessageType(OUT pReturnVal INT, IN pMessageTypeName VARCHAR(4000), IN pMessageTypeDescription VARCHAR(4000), IN pActive BOOLEAN, OUT pMessageTypeID INT)
BEGIN
  INSERT INTO TBL_MUC_MESSAGE_TYPES (MessageTypeName, MessageTypeDescription, Active) VALUES (pMessageTypeName, pMessageTypeDescription, pActive);
  SET pReturnVal = LAST_INSERT_ID();
  SET pMessageTypeID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_UpdateMessageType$$
CREATE PROCEDURE PRC_MUC_UpdateMessageType(OUT pReturnVal INT, IN pMessageTypeID INT, IN pMessageTypeName VARCHAR(4000), IN pMessageTypeDescription VARCHAR(4000), IN pActive BOOLEAN)
BEGIN
  UPDATE TBL_MUC_MESSAGE_TYPES SET MessageTypeName = pMessageTypeName, MessageTypeDescription = pMessageTypeDescription, Active = pActive WHERE MessageTypeID = pMessageTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_DeleteMessageType$$
CREATE PROCEDURE PRC_MUC_DeleteMessageType(OUT pReturnVal INT, IN pMessageTypeID INT)
BEGIN
  DELETE FROM TBL_MUC_MESSAGE_TYPES WHERE MessageTypeID = pMessageTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadMessageTypeByID$$
CREATE PROCEDURE PRC_MUC_ReadMessageTypeByID(OUT pReturnVal INT, IN pMessageTypeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_MESSAGE_TYPES WHERE MessageTypeID = pMessageTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadMessageTypeByName$$
CREATE PROCEDURE PRC_MUC_ReadMessageTypeByName(OUT pReturnVal INT, IN pMessageTypeName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_MESSAGE_TYPES WHERE MessageTypeName = pMessageTypeName;
END$$

DROP PROCEDURE IF EXISTS PRC_MUC_ReadMessageTypes$$
CREATE PROCEDURE PRC_MUC_ReadMessageTypes(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_MUC_MESSAGE_TYPES ORDER BY MessageTypeID;
END$$

DELIMITER ;
