-- DrareTro Server publish-subscribe stored procedures, MariaDB / MySQL 5.0+. Run after the PubSub creation script, with the target database selected.
-- Every procedure takes OUT pReturnVal (the new ID on insert, the rows changed on update/delete) and the parameters, without '@',
-- that 009's data layer (src/Data) passes; 003 reads PRC_PSB_ReadLatestPubSubDatabaseVersion.

DELIMITER $$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadLatestPubSubDatabaseVersion$$
CREATE PROCEDURE PRC_PSB_ReadLatestPubSubDatabaseVersion(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT MAX(DatabaseVersion) AS MaxDatabaseVersion FROM TBL_PSB_VERSIONS;
END$$

-- Affiliates

DROP PROCEDURE IF EXISTS PRC_PSB_InsertAffiliate$$
CREATE PROCEDURE PRC_PSB_InsertAffiliate(OUT pReturnVal INT, IN pAffiliateJID VARCHAR(4000), OUT pAffiliateID INT)
BEGIN
  INSERT INTO TBL_PSB_AFFILIATES (AffiliateJID, CreatedDate, LastModifiedDate) VALUES (pAffiliateJID, NOW(), NOW());
  SET pReturnVal = LAST_INSERT_ID();
  SET pAffiliateID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_UpdateAffiliate$$
CREATE PROCEDURE PRC_PSB_UpdateAffiliate(OUT pReturnVal INT, IN pAffiliateID INT, IN pAffiliateJID VARCHAR(4000))
BEGIN
  UPDATE TBL_PSB_AFFILIATES SET AffiliateJID = pAffiliateJID, LastModifiedDate = NOW() WHERE AffiliateID = pAffiliateID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteAffiliate$$
CREATE PROCEDURE PRC_PSB_DeleteAffiliate(OUT pReturnVal INT, IN pAffiliateID INT)
BEGIN
  DELETE FROM TBL_PSB_NODE_AFFILIATIONS WHERE AffiliateID = pAffiliateID;
  DELETE FROM TBL_PSB_NODE_SUBSCRIPTIONS WHERE AffiliateID = pAffiliateID;
  DELETE FROM TBL_PSB_AFFILIATES WHERE AffiliateID = pAffiliateID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteAffiliateByJID$$
CREATE PROCEDURE PRC_PSB_DeleteAffiliateByJID(OUT pReturnVal INT, IN pAffiliateJID VARCHAR(4000))
BEGIN
  DECLARE vID INT DEFAULT NULL;
  SELECT AffiliateID INTO vID FROM TBL_PSB_AFFILIATES WHERE AffiliateJID = pAffiliateJID;
  CALL PRC_PSB_DeleteAffiliate(pReturnVal, vID);
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadAffiliateByID$$
CREATE PROCEDURE PRC_PSB_ReadAffiliateByID(OUT pReturnVal INT, IN pAffiliateID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_AFFILIATES WHERE AffiliateID = pAffiliateID;
END$$

-- AffiliateFactory.GetCreateAffiliate reads through this procedure only, so an unknown JID is added first.
DROP PROCEDURE IF EXISTS PRC_PSB_ReadAffiliateByJID$$
CREATE PROCEDURE PRC_PSB_ReadAffiliateByJID(OUT pReturnVal INT, IN pAffiliateJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  IF NOT EXISTS (SELECT 1 FROM TBL_PSB_AFFILIATES WHERE AffiliateJID = pAffiliateJID) THEN
    INSERT INTO TBL_PSB_AFFILIATES (AffiliateJID, CreatedDate, LastModifiedDate) VALUES (pAffiliateJID, NOW(), NOW());
  END IF;
  SELECT * FROM TBL_PSB_AFFILIATES WHERE AffiliateJID = pAffiliateJID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadAffiliates$$
CREATE PROCEDURE PRC_PSB_ReadAffiliates(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_AFFILIATES ORDER BY AffiliateID;
END$$

-- Base nodes (reads return the base node row and SubscrptionApproveAffiliateJID)

DROP PROCEDURE IF EXISTS PRC_PSB_InsertBaseNode$$
CREATE PROCEDURE PRC_PSB_InsertBaseNode(OUT pReturnVal INT, IN pNodeID VARCHAR(4000), IN pDomain VARCHAR(4000), IN pPublishModelID INT,
  IN pSubscriptionModelID INT, IN pOwnerJID VARCHAR(4000), IN pSubscrptionApproveAffiliateID INT, IN pNodeName VARCHAR(4000), IN pLanguage VARCHAR(4000),
  IN pNodeDescription VARCHAR(4000), IN pNotifyConfig BOOLEAN, IN pNotifyDelete BOOLEAN, IN pNotifyRetract BOOLEAN, IN pPresenceBasedDelivery BOOLEAN,
  IN pSendItemsSubscribe BOOLEAN, IN pSubscribe BOOLEAN, IN pMaxItems INT, IN pMaxPayloadSize INT, OUT pBaseNodeID INT)
BEGIN
  INSERT INTO TBL_PSB_BASE_NODES (NodeID, Domain, PublishModelID, SubscriptionModelID, OwnerJID, SubscrptionApproveAffiliateID, NodeName, Language,
    NodeDescription, NotifyConfig, NotifyDelete, NotifyRetract, PresenceBasedDelivery, SendItemsSubscribe, Subscribe, MaxItems, MaxPayloadSize,
    CreatedDate, LastModifiedDate)
  VALUES (pNodeID, pDomain, pPublishModelID, pSubscriptionModelID, pOwnerJID, pSubscrptionApproveAffiliateID, pNodeName, pLanguage,
    pNodeDescription, pNotifyConfig, pNotifyDelete, pNotifyRetract, pPresenceBasedDelivery, pSendItemsSubscribe, pSubscribe, pMaxItems, pMaxPayloadSize,
    NOW(), NOW());
  SET pReturnVal = LAST_INSERT_ID();
  SET pBaseNodeID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_UpdateBaseNode$$
CREATE PROCEDURE PRC_PSB_UpdateBaseNode(OUT pReturnVal INT, IN pBaseNodeID INT, IN pNodeID VARCHAR(4000), IN pDomain VARCHAR(4000), IN pPublishModelID INT,
  IN pSubscriptionModelID INT, IN pOwnerJID VARCHAR(4000), IN pSubscrptionApproveAffiliateID INT, IN pNodeName VARCHAR(4000), IN pLanguage VARCHAR(4000),
  IN pNodeDescription VARCHAR(4000), IN pNotifyConfig BOOLEAN, IN pNotifyDelete BOOLEAN, IN pNotifyRetract BOOLEAN, IN pPresenceBasedDelivery BOOLEAN,
  IN pSendItemsSubscribe BOOLEAN, IN pSubscribe BOOLEAN, IN pMaxItems INT, IN pMaxPayloadSize INT)
BEGIN
  UPDATE TBL_PSB_BASE_NODES SET NodeID = pNodeID, Domain = pDomain, PublishModelID = pPublishModelID, SubscriptionModelID = pSubscriptionModelID,
    OwnerJID = pOwnerJID, SubscrptionApproveAffiliateID = pSubscrptionApproveAffiliateID, NodeName = pNodeName, Language = pLanguage,
    NodeDescription = pNodeDescription, NotifyConfig = pNotifyConfig, NotifyDelete = pNotifyDelete, NotifyRetract = pNotifyRetract,
    PresenceBasedDelivery = pPresenceBasedDelivery, SendItemsSubscribe = pSendItemsSubscribe, Subscribe = pSubscribe, MaxItems = pMaxItems,
    MaxPayloadSize = pMaxPayloadSize, LastModifiedDate = NOW()
    WHERE BaseNodeID = pBaseNodeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_UpdateBaseNodeByNodeDomain$$
CREATE PROCEDURE PRC_PSB_UpdateBaseNodeByNodeDomain(OUT pReturnVal INT, IN pNodeID VARCHAR(4000), IN pDomain VARCHAR(4000), IN pPublishModelID INT,
  IN pSubscriptionModelID INT, IN pOwnerJID VARCHAR(4000), IN pSubscrptionApproveAffiliateID INT, IN pNodeName VARCHAR(4000), IN pLanguage VARCHAR(4000),
  IN pNodeDescription VARCHAR(4000), IN pNotifyConfig BOOLEAN, IN pNotifyDelete BOOLEAN, IN pNotifyRetract BOOLEAN, IN pPresenceBasedDelivery BOOLEAN,
  IN pSendItemsSubscribe BOOLEAN, IN pSubscribe BOOLEAN, IN pMaxItems INT, IN pMaxPayloadSize INT)
BEGIN
  UPDATE TBL_PSB_BASE_NODES SET PublishModelID = pPublishModelID, SubscriptionModelID = pSubscriptionModelID,
    OwnerJID = pOwnerJID, SubscrptionApproveAffiliateID = pSubscrptionApproveAffiliateID, NodeName = pNodeName, Language = pLanguage,
    NodeDescription = pNodeDescription, NotifyConfig = pNotifyConfig, NotifyDelete = pNotifyDelete, NotifyRetract = pNotifyRetract,
    PresenceBasedDelivery = pPresenceBasedDelivery, SendItemsSubscribe = pSendItemsSubscribe, Subscribe = pSubscribe, MaxItems = pMaxItems,
    MaxPayloadSize = pMaxPayloadSize, LastModifiedDate = NOW()
    WHERE NodeID = pNodeID AND Domain = pDomain;
  SET pReturnVal = ROW_COUNT();
END$$

-- Deleting a node removes its leaf or collection row, items, links, affiliations and subscriptions with it.
DROP PROCEDURE IF EXISTS PRC_PSB_DeleteBaseNode$$
CREATE PROCEDURE PRC_PSB_DeleteBaseNode(OUT pReturnVal INT, IN pBaseNodeID INT)
BEGIN
  DELETE c FROM TBL_PSB_NODE_CONTENTS c JOIN TBL_PSB_LEAF_NODES l ON l.LeafNodeID = c.LeafNodeID WHERE l.BaseNodeID = pBaseNodeID;
  DELETE cl FROM TBL_PSB_COLLECTION_LEAF_NODES cl JOIN TBL_PSB_LEAF_NODES l ON l.LeafNodeID = cl.LeafNodeID WHERE l.BaseNodeID = pBaseNodeID;
  DELETE cl FROM TBL_PSB_COLLECTION_LEAF_NODES cl JOIN TBL_PSB_COLLECTION_NODES n ON n.CollectionNodeID = cl.CollectionNodeID WHERE n.BaseNodeID = pBaseNodeID;
  DELETE p FROM TBL_PSB_PARENT_COLLECTION_NODES p JOIN TBL_PSB_COLLECTION_NODES n
    ON n.CollectionNodeID = p.CollectionNodeID OR n.CollectionNodeID = p.ChildCollectionNodeID WHERE n.BaseNodeID = pBaseNodeID;
  DELETE FROM TBL_PSB_LEAF_NODES WHERE BaseNodeID = pBaseNodeID;
  DELETE FROM TBL_PSB_COLLECTION_NODES WHERE BaseNodeID = pBaseNodeID;
  DELETE FROM TBL_PSB_NODE_AFFILIATIONS WHERE BaseNodeID = pBaseNodeID;
  DELETE FROM TBL_PSB_NODE_SUBSCRIPTIONS WHERE BaseNodeID = pBaseNodeID;
  DELETE FROM TBL_PSB_BASE_NODES WHERE BaseNodeID = pBaseNodeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteBaseNodeByNodeDomain$$
CREATE PROCEDURE PRC_PSB_DeleteBaseNodeByNodeDomain(OUT pReturnVal INT, IN pNodeID VARCHAR(4000), IN pDomain VARCHAR(4000))
BEGIN
  DECLARE vID INT DEFAULT NULL;
  SELECT BaseNodeID INTO vID FROM TBL_PSB_BASE_NODES WHERE NodeID = pNodeID AND Domain = pDomain;
  CALL PRC_PSB_DeleteBaseNode(pReturnVal, vID);
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadBaseNodeByID$$
CREATE PROCEDURE PRC_PSB_ReadBaseNodeByID(OUT pReturnVal INT, IN pBaseNodeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT b.*, a.AffiliateJID AS SubscrptionApproveAffiliateJID
    FROM TBL_PSB_BASE_NODES b LEFT JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = b.SubscrptionApproveAffiliateID
    WHERE b.BaseNodeID = pBaseNodeID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadBaseNodeByNodeDomain$$
CREATE PROCEDURE PRC_PSB_ReadBaseNodeByNodeDomain(OUT pReturnVal INT, IN pNodeID VARCHAR(4000), IN pDomain VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT b.*, a.AffiliateJID AS SubscrptionApproveAffiliateJID
    FROM TBL_PSB_BASE_NODES b LEFT JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = b.SubscrptionApproveAffiliateID
    WHERE b.NodeID = pNodeID AND b.Domain = pDomain;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadBaseNodes$$
CREATE PROCEDURE PRC_PSB_ReadBaseNodes(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT b.*, a.AffiliateJID AS SubscrptionApproveAffiliateJID
    FROM TBL_PSB_BASE_NODES b LEFT JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = b.SubscrptionApproveAffiliateID
    ORDER BY b.BaseNodeID;
END$$

-- Returns 1 for a leaf node, 2 for a collection node, 0 when the node does not exist.
DROP PROCEDURE IF EXISTS PRC_PSB_GetNodeType$$
CREATE PROCEDURE PRC_PSB_GetNodeType(OUT pReturnVal INT, IN pNodeID VARCHAR(4000), IN pDomain VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT CASE WHEN l.LeafNodeID IS NOT NULL THEN 1 WHEN c.CollectionNodeID IS NOT NULL THEN 2 ELSE 0 END INTO pReturnVal
    FROM TBL_PSB_BASE_NODES b LEFT JOIN TBL_PSB_LEAF_NODES l ON l.BaseNodeID = b.BaseNodeID
    LEFT JOIN TBL_PSB_COLLECTION_NODES c ON c.BaseNodeID = b.BaseNodeID
    WHERE b.NodeID = pNodeID AND b.Domain = pDomain LIMIT 1;
END$$

-- Collection nodes (reads return the base node columns and CollectionNodeID)

DROP PROCEDURE IF EXISTS PRC_PSB_InsertCollectionNode$$
CREATE PROCEDURE PRC_PSB_InsertCollectionNode(OUT pReturnVal INT, IN pBaseNodeID INT, OUT pCollectionNodeID INT)
BEGIN
  INSERT INTO TBL_PSB_COLLECTION_NODES (BaseNodeID, CreatedDate, LastModifiedDate) VALUES (pBaseNodeID, NOW(), NOW());
  SET pReturnVal = LAST_INSERT_ID();
  SET pCollectionNodeID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteCollectionNode$$
CREATE PROCEDURE PRC_PSB_DeleteCollectionNode(OUT pReturnVal INT, IN pCollectionNodeID INT)
BEGIN
  DECLARE vID INT DEFAULT NULL;
  SELECT BaseNodeID INTO vID FROM TBL_PSB_COLLECTION_NODES WHERE CollectionNodeID = pCollectionNodeID;
  CALL PRC_PSB_DeleteBaseNode(pReturnVal, vID);
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteCollectionNodeByBaseNodeID$$
CREATE PROCEDURE PRC_PSB_DeleteCollectionNodeByBaseNodeID(OUT pReturnVal INT, IN pBaseNodeID INT)
BEGIN
  DECLARE vID INT DEFAULT NULL;
  SELECT BaseNodeID INTO vID FROM TBL_PSB_COLLECTION_NODES WHERE BaseNodeID = pBaseNodeID;
  CALL PRC_PSB_DeleteBaseNode(pReturnVal, vID);
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadCollectionNodeByID$$
CREATE PROCEDURE PRC_PSB_ReadCollectionNodeByID(OUT pReturnVal INT, IN pCollectionNodeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT b.*, a.AffiliateJID AS SubscrptionApproveAffiliateJID, c.CollectionNodeID
    FROM TBL_PSB_COLLECTION_NODES c JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = c.BaseNodeID
    LEFT JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = b.SubscrptionApproveAffiliateID
    WHERE c.CollectionNodeID = pCollectionNodeID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadCollectionNodeByBaseNodeID$$
CREATE PROCEDURE PRC_PSB_ReadCollectionNodeByBaseNodeID(OUT pReturnVal INT, IN pBaseNodeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT b.*, a.AffiliateJID AS SubscrptionApproveAffiliateJID, c.CollectionNodeID
    FROM TBL_PSB_COLLECTION_NODES c JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = c.BaseNodeID
    LEFT JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = b.SubscrptionApproveAffiliateID
    WHERE c.BaseNodeID = pBaseNodeID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadCollectionNodeByNodeDomain$$
CREATE PROCEDURE PRC_PSB_ReadCollectionNodeByNodeDomain(OUT pReturnVal INT, IN pNodeID VARCHAR(4000), IN pDomain VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT b.*, a.AffiliateJID AS SubscrptionApproveAffiliateJID, c.CollectionNodeID
    FROM TBL_PSB_COLLECTION_NODES c JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = c.BaseNodeID
    LEFT JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = b.SubscrptionApproveAffiliateID
    WHERE b.NodeID = pNodeID AND b.Domain = pDomain;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadCollectionNodes$$
CREATE PROCEDURE PRC_PSB_ReadCollectionNodes(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT b.*, a.AffiliateJID AS SubscrptionApproveAffiliateJID, c.CollectionNodeID
    FROM TBL_PSB_COLLECTION_NODES c JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = c.BaseNodeID
    LEFT JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = b.SubscrptionApproveAffiliateID
    ORDER BY c.CollectionNodeID;
END$$

-- Parent collection links

DROP PROCEDURE IF EXISTS PRC_PSB_InsertParentCollectionNode$$
CREATE PROCEDURE PRC_PSB_InsertParentCollectionNode(OUT pReturnVal INT, IN pCollectionNodeID INT, IN pChildCollectionNodeID INT, OUT pParentCollectionNodeID INT)
BEGIN
  INSERT INTO TBL_PSB_PARENT_COLLECTION_NODES (CollectionNodeID, ChildCollectionNodeID, CreatedDate, LastModifiedDate)
    VALUES (pCollectionNodeID, pChildCollectionNodeID, NOW(), NOW());
  SET pReturnVal = LAST_INSERT_ID();
  SET pParentCollectionNodeID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteParentCollectionNode$$
CREATE PROCEDURE PRC_PSB_DeleteParentCollectionNode(OUT pReturnVal INT, IN pParentCollectionNodeID INT)
BEGIN
  DELETE FROM TBL_PSB_PARENT_COLLECTION_NODES WHERE ParentCollectionNodeID = pParentCollectionNodeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteParentCollectionNodeByUniqueKey$$
CREATE PROCEDURE PRC_PSB_DeleteParentCollectionNodeByUniqueKey(OUT pReturnVal INT, IN pCollectionNodeID INT, IN pChildCollectionNodeID INT)
BEGIN
  DELETE FROM TBL_PSB_PARENT_COLLECTION_NODES WHERE CollectionNodeID = pCollectionNodeID AND ChildCollectionNodeID = pChildCollectionNodeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadParentCollectionNodeByID$$
CREATE PROCEDURE PRC_PSB_ReadParentCollectionNodeByID(OUT pReturnVal INT, IN pParentCollectionNodeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_PARENT_COLLECTION_NODES WHERE ParentCollectionNodeID = pParentCollectionNodeID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadParentCollectionNodeByUniqueKey$$
CREATE PROCEDURE PRC_PSB_ReadParentCollectionNodeByUniqueKey(OUT pReturnVal INT, IN pCollectionNodeID INT, IN pChildCollectionNodeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_PARENT_COLLECTION_NODES WHERE CollectionNodeID = pCollectionNodeID AND ChildCollectionNodeID = pChildCollectionNodeID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadParentCollectionNodesByCollectionNodeID$$
CREATE PROCEDURE PRC_PSB_ReadParentCollectionNodesByCollectionNodeID(OUT pReturnVal INT, IN pCollectionNodeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_PARENT_COLLECTION_NODES WHERE CollectionNodeID = pCollectionNodeID ORDER BY ParentCollectionNodeID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadParentCollectionNodesByChildCollectionNodeID$$
CREATE PROCEDURE PRC_PSB_ReadParentCollectionNodesByChildCollectionNodeID(OUT pReturnVal INT, IN pChildCollectionNodeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_PARENT_COLLECTION_NODES WHERE ChildCollectionNodeID = pChildCollectionNodeID ORDER BY ParentCollectionNodeID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadParentCollectionNodes$$
CREATE PROCEDURE PRC_PSB_ReadParentCollectionNodes(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_PARENT_COLLECTION_NODES ORDER BY ParentCollectionNodeID;
END$$

-- Leaf nodes (reads return the base node columns and the leaf columns)

DROP PROCEDURE IF EXISTS PRC_PSB_InsertLeafNode$$
CREATE PROCEDURE PRC_PSB_InsertLeafNode(OUT pReturnVal INT, IN pBaseNodeID INT, IN pPersistent BOOLEAN, IN pNotification BOOLEAN,
  IN pNodeDataType VARCHAR(4000), IN pPayloadXSLT VARCHAR(4000), OUT pLeafNodeID INT)
BEGIN
  INSERT INTO TBL_PSB_LEAF_NODES (BaseNodeID, Persistent, Notification, NodeDataType, PayloadXSLT)
    VALUES (pBaseNodeID, pPersistent, pNotification, pNodeDataType, pPayloadXSLT);
  SET pReturnVal = LAST_INSERT_ID();
  SET pLeafNodeID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_UpdateLeafNode$$
CREATE PROCEDURE PRC_PSB_UpdateLeafNode(OUT pReturnVal INT, IN pLeafNodeID INT, IN pBaseNodeID INT, IN pPersistent BOOLEAN, IN pNotification BOOLEAN,
  IN pNodeDataType VARCHAR(4000), IN pPayloadXSLT VARCHAR(4000))
BEGIN
  UPDATE TBL_PSB_LEAF_NODES SET BaseNodeID = pBaseNodeID, Persistent = pPersistent, Notification = pNotification, NodeDataType = pNodeDataType,
    PayloadXSLT = pPayloadXSLT WHERE LeafNodeID = pLeafNodeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_UpdateLeafNodeByBaseNodeID$$
CREATE PROCEDURE PRC_PSB_UpdateLeafNodeByBaseNodeID(OUT pReturnVal INT, IN pBaseNodeID INT, IN pPersistent BOOLEAN, IN pNotification BOOLEAN,
  IN pNodeDataType VARCHAR(4000), IN pPayloadXSLT VARCHAR(4000))
BEGIN
  UPDATE TBL_PSB_LEAF_NODES SET Persistent = pPersistent, Notification = pNotification, NodeDataType = pNodeDataType,
    PayloadXSLT = pPayloadXSLT WHERE BaseNodeID = pBaseNodeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteLeafNode$$
CREATE PROCEDURE PRC_PSB_DeleteLeafNode(OUT pReturnVal INT, IN pLeafNodeID INT)
BEGIN
  DECLARE vID INT DEFAULT NULL;
  SELECT BaseNodeID INTO vID FROM TBL_PSB_LEAF_NODES WHERE LeafNodeID = pLeafNodeID;
  CALL PRC_PSB_DeleteBaseNode(pReturnVal, vID);
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteLeafNodeByBaseNodeID$$
CREATE PROCEDURE PRC_PSB_DeleteLeafNodeByBaseNodeID(OUT pReturnVal INT, IN pBaseNodeID INT)
BEGIN
  DECLARE vID INT DEFAULT NULL;
  SELECT BaseNodeID INTO vID FROM TBL_PSB_LEAF_NODES WHERE BaseNodeID = pBaseNodeID;
  CALL PRC_PSB_DeleteBaseNode(pReturnVal, vID);
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadLeafNodeByID$$
CREATE PROCEDURE PRC_PSB_ReadLeafNodeByID(OUT pReturnVal INT, IN pLeafNodeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT b.*, a.AffiliateJID AS SubscrptionApproveAffiliateJID, l.LeafNodeID, l.Persistent, l.Notification, l.NodeDataType, l.PayloadXSLT
    FROM TBL_PSB_LEAF_NODES l JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = l.BaseNodeID
    LEFT JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = b.SubscrptionApproveAffiliateID
    WHERE l.LeafNodeID = pLeafNodeID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadLeafNodeByBaseNodeID$$
CREATE PROCEDURE PRC_PSB_ReadLeafNodeByBaseNodeID(OUT pReturnVal INT, IN pBaseNodeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT b.*, a.AffiliateJID AS SubscrptionApproveAffiliateJID, l.LeafNodeID, l.Persistent, l.Notification, l.NodeDataType, l.PayloadXSLT
    FROM TBL_PSB_LEAF_NODES l JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = l.BaseNodeID
    LEFT JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = b.SubscrptionApproveAffiliateID
    WHERE l.BaseNodeID = pBaseNodeID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadLeafNodeByNodeDomain$$
CREATE PROCEDURE PRC_PSB_ReadLeafNodeByNodeDomain(OUT pReturnVal INT, IN pNodeID VARCHAR(4000), IN pDomain VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT b.*, a.AffiliateJID AS SubscrptionApproveAffiliateJID, l.LeafNodeID, l.Persistent, l.Notification, l.NodeDataType, l.PayloadXSLT
    FROM TBL_PSB_LEAF_NODES l JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = l.BaseNodeID
    LEFT JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = b.SubscrptionApproveAffiliateID
    WHERE b.NodeID = pNodeID AND b.Domain = pDomain;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadLeafNodes$$
CREATE PROCEDURE PRC_PSB_ReadLeafNodes(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT b.*, a.AffiliateJID AS SubscrptionApproveAffiliateJID, l.LeafNodeID, l.Persistent, l.Notification, l.NodeDataType, l.PayloadXSLT
    FROM TBL_PSB_LEAF_NODES l JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = l.BaseNodeID
    LEFT JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = b.SubscrptionApproveAffiliateID
    ORDER BY l.LeafNodeID;
END$$

-- Collection-leaf links

DROP PROCEDURE IF EXISTS PRC_PSB_InsertCollectionLeafNode$$
CREATE PROCEDURE PRC_PSB_InsertCollectionLeafNode(OUT pReturnVal INT, IN pCollectionNodeID INT, IN pLeafNodeID INT, OUT pCollectionLeafNodeID INT)
BEGIN
  INSERT INTO TBL_PSB_COLLECTION_LEAF_NODES (CollectionNodeID, LeafNodeID, CreatedDate, LastModifiedDate)
    VALUES (pCollectionNodeID, pLeafNodeID, NOW(), NOW());
  SET pReturnVal = LAST_INSERT_ID();
  SET pCollectionLeafNodeID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteCollectionLeafNode$$
CREATE PROCEDURE PRC_PSB_DeleteCollectionLeafNode(OUT pReturnVal INT, IN pCollectionLeafNodeID INT)
BEGIN
  DELETE FROM TBL_PSB_COLLECTION_LEAF_NODES WHERE CollectionLeafNodeID = pCollectionLeafNodeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteCollectionLeafNodeByUniqueKey$$
CREATE PROCEDURE PRC_PSB_DeleteCollectionLeafNodeByUniqueKey(OUT pReturnVal INT, IN pCollectionNodeID INT, IN pLeafNodeID INT)
BEGIN
  DELETE FROM TBL_PSB_COLLECTION_LEAF_NODES WHERE CollectionNodeID = pCollectionNodeID AND LeafNodeID = pLeafNodeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadCollectionLeafNodeByID$$
CREATE PROCEDURE PRC_PSB_ReadCollectionLeafNodeByID(OUT pReturnVal INT, IN pCollectionLeafNodeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_COLLECTION_LEAF_NODES WHERE CollectionLeafNodeID = pCollectionLeafNodeID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadCollectionLeafNodeByUniqueKey$$
CREATE PROCEDURE PRC_PSB_ReadCollectionLeafNodeByUniqueKey(OUT pReturnVal INT, IN pCollectionNodeID INT, IN pLeafNodeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_COLLECTION_LEAF_NODES WHERE CollectionNodeID = pCollectionNodeID AND LeafNodeID = pLeafNodeID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadCollectionLeafNodesByCollectionNodeID$$
CREATE PROCEDURE PRC_PSB_ReadCollectionLeafNodesByCollectionNodeID(OUT pReturnVal INT, IN pCollectionNodeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_COLLECTION_LEAF_NODES WHERE CollectionNodeID = pCollectionNodeID ORDER BY CollectionLeafNodeID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadCollectionLeafNodesByLeafNodeID$$
CREATE PROCEDURE PRC_PSB_ReadCollectionLeafNodesByLeafNodeID(OUT pReturnVal INT, IN pLeafNodeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_COLLECTION_LEAF_NODES WHERE LeafNodeID = pLeafNodeID ORDER BY CollectionLeafNodeID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadCollectionLeafNodes$$
CREATE PROCEDURE PRC_PSB_ReadCollectionLeafNodes(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_COLLECTION_LEAF_NODES ORDER BY CollectionLeafNodeID;
END$$

-- Node affiliations (reads return the affiliation row with AffiliateJID, NodeID and Domain)

DROP PROCEDURE IF EXISTS PRC_PSB_InsertNodeAffiliation$$
CREATE PROCEDURE PRC_PSB_InsertNodeAffiliation(OUT pReturnVal INT, IN pBaseNodeID INT, IN pAffiliateID INT, IN pAffiliationTypeID INT,
  OUT pNodeAffiliationID INT)
BEGIN
  INSERT INTO TBL_PSB_NODE_AFFILIATIONS (BaseNodeID, AffiliateID, AffiliationTypeID, CreatedDate, LastModifiedDate)
    VALUES (pBaseNodeID, pAffiliateID, pAffiliationTypeID, NOW(), NOW());
  SET pReturnVal = LAST_INSERT_ID();
  SET pNodeAffiliationID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_InsertNodeAffiliation2$$
CREATE PROCEDURE PRC_PSB_InsertNodeAffiliation2(OUT pReturnVal INT, IN pBaseNodeID INT, IN pAffiliateJID VARCHAR(4000), IN pAffiliationTypeID INT,
  OUT pNodeAffiliationID INT)
BEGIN
  DECLARE vAffiliateID INT DEFAULT NULL;
  SELECT AffiliateID INTO vAffiliateID FROM TBL_PSB_AFFILIATES WHERE AffiliateJID = pAffiliateJID;
  IF vAffiliateID IS NULL THEN
    CALL PRC_PSB_InsertAffiliate(pReturnVal, pAffiliateJID, vAffiliateID);
  END IF;
  CALL PRC_PSB_InsertNodeAffiliation(pReturnVal, pBaseNodeID, vAffiliateID, pAffiliationTypeID, pNodeAffiliationID);
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_InsertNodeAffiliation3$$
CREATE PROCEDURE PRC_PSB_InsertNodeAffiliation3(OUT pReturnVal INT, IN pNodeID VARCHAR(4000), IN pDomain VARCHAR(4000), IN pAffiliateJID VARCHAR(4000),
  IN pAffiliationTypeID INT, OUT pNodeAffiliationID INT)
BEGIN
  DECLARE vBaseNodeID INT DEFAULT NULL;
  SET pReturnVal = 0;
  SELECT BaseNodeID INTO vBaseNodeID FROM TBL_PSB_BASE_NODES WHERE NodeID = pNodeID AND Domain = pDomain;
  IF vBaseNodeID IS NOT NULL THEN
    CALL PRC_PSB_InsertNodeAffiliation2(pReturnVal, vBaseNodeID, pAffiliateJID, pAffiliationTypeID, pNodeAffiliationID);
  END IF;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_UpdateNodeAffiliation$$
CREATE PROCEDURE PRC_PSB_UpdateNodeAffiliation(OUT pReturnVal INT, IN pNodeAffiliationID INT, IN pBaseNodeID INT, IN pAffiliateID INT,
  IN pAffiliationTypeID INT)
BEGIN
  UPDATE TBL_PSB_NODE_AFFILIATIONS SET BaseNodeID = pBaseNodeID, AffiliateID = pAffiliateID, AffiliationTypeID = pAffiliationTypeID,
    LastModifiedDate = NOW() WHERE NodeAffiliationID = pNodeAffiliationID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteNodeAffiliation$$
CREATE PROCEDURE PRC_PSB_DeleteNodeAffiliation(OUT pReturnVal INT, IN pNodeAffiliationID INT)
BEGIN
  DELETE FROM TBL_PSB_NODE_AFFILIATIONS WHERE NodeAffiliationID = pNodeAffiliationID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadNodeAffiliationByID$$
CREATE PROCEDURE PRC_PSB_ReadNodeAffiliationByID(OUT pReturnVal INT, IN pNodeAffiliationID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT na.*, a.AffiliateJID, b.NodeID, b.Domain FROM TBL_PSB_NODE_AFFILIATIONS na
    JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = na.AffiliateID JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = na.BaseNodeID
    WHERE na.NodeAffiliationID = pNodeAffiliationID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadNodeAffiliationsByAffiliateID$$
CREATE PROCEDURE PRC_PSB_ReadNodeAffiliationsByAffiliateID(OUT pReturnVal INT, IN pAffiliateID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT na.*, a.AffiliateJID, b.NodeID, b.Domain FROM TBL_PSB_NODE_AFFILIATIONS na
    JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = na.AffiliateID JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = na.BaseNodeID
    WHERE na.AffiliateID = pAffiliateID ORDER BY na.NodeAffiliationID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadNodeAffiliationsByAffiliateJID$$
CREATE PROCEDURE PRC_PSB_ReadNodeAffiliationsByAffiliateJID(OUT pReturnVal INT, IN pAffiliateJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT na.*, a.AffiliateJID, b.NodeID, b.Domain FROM TBL_PSB_NODE_AFFILIATIONS na
    JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = na.AffiliateID JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = na.BaseNodeID
    WHERE a.AffiliateJID = pAffiliateJID ORDER BY na.NodeAffiliationID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadNodeAffiliationsByBaseNodeID$$
CREATE PROCEDURE PRC_PSB_ReadNodeAffiliationsByBaseNodeID(OUT pReturnVal INT, IN pBaseNodeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT na.*, a.AffiliateJID, b.NodeID, b.Domain FROM TBL_PSB_NODE_AFFILIATIONS na
    JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = na.AffiliateID JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = na.BaseNodeID
    WHERE na.BaseNodeID = pBaseNodeID ORDER BY na.NodeAffiliationID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadNodeAffiliations$$
CREATE PROCEDURE PRC_PSB_ReadNodeAffiliations(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT na.*, a.AffiliateJID, b.NodeID, b.Domain FROM TBL_PSB_NODE_AFFILIATIONS na
    JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = na.AffiliateID JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = na.BaseNodeID
    ORDER BY na.NodeAffiliationID;
END$$

-- Node subscriptions (reads return the subscription row with AffiliateJID, NodeID and Domain)

DROP PROCEDURE IF EXISTS PRC_PSB_InsertNodeSubscription$$
CREATE PROCEDURE PRC_PSB_InsertNodeSubscription(OUT pReturnVal INT, IN pBaseNodeID INT, IN pAffiliateID INT, IN pSubscriptionTypeID INT,
  IN pSubscriptionID VARCHAR(4000), IN pSubscriptionDepth INT, OUT pNodeSubscriptionID INT)
BEGIN
  INSERT INTO TBL_PSB_NODE_SUBSCRIPTIONS (BaseNodeID, AffiliateID, SubscriptionTypeID, SubscriptionID, SubscriptionDepth, CreatedDate, LastModifiedDate)
    VALUES (pBaseNodeID, pAffiliateID, pSubscriptionTypeID, pSubscriptionID, pSubscriptionDepth, NOW(), NOW());
  SET pReturnVal = LAST_INSERT_ID();
  SET pNodeSubscriptionID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_InsertNodeSubscription2$$
CREATE PROCEDURE PRC_PSB_InsertNodeSubscription2(OUT pReturnVal INT, IN pBaseNodeID INT, IN pAffiliateJID VARCHAR(4000), IN pSubscriptionTypeID INT,
  IN pSubscriptionID VARCHAR(4000), IN pSubscriptionDepth INT, OUT pNodeSubscriptionID INT)
BEGIN
  DECLARE vAffiliateID INT DEFAULT NULL;
  SELECT AffiliateID INTO vAffiliateID FROM TBL_PSB_AFFILIATES WHERE AffiliateJID = pAffiliateJID;
  IF vAffiliateID IS NULL THEN
    CALL PRC_PSB_InsertAffiliate(pReturnVal, pAffiliateJID, vAffiliateID);
  END IF;
  CALL PRC_PSB_InsertNodeSubscription(pReturnVal, pBaseNodeID, vAffiliateID, pSubscriptionTypeID, pSubscriptionID, pSubscriptionDepth, pNodeSubscriptionID);
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_InsertNodeSubscription3$$
CREATE PROCEDURE PRC_PSB_InsertNodeSubscription3(OUT pReturnVal INT, IN pNodeID VARCHAR(4000), IN pDomain VARCHAR(4000), IN pAffiliateJID VARCHAR(4000),
  IN pSubscriptionTypeID INT, IN pSubscriptionID VARCHAR(4000), IN pSubscriptionDepth INT, OUT pNodeSubscriptionID INT)
BEGIN
  DECLARE vBaseNodeID INT DEFAULT NULL;
  SET pReturnVal = 0;
  SELECT BaseNodeID INTO vBaseNodeID FROM TBL_PSB_BASE_NODES WHERE NodeID = pNodeID AND Domain = pDomain;
  IF vBaseNodeID IS NOT NULL THEN
    CALL PRC_PSB_InsertNodeSubscription2(pReturnVal, vBaseNodeID, pAffiliateJID, pSubscriptionTypeID, pSubscriptionID, pSubscriptionDepth, pNodeSubscriptionID);
  END IF;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_UpdateNodeSubscription$$
CREATE PROCEDURE PRC_PSB_UpdateNodeSubscription(OUT pReturnVal INT, IN pNodeSubscriptionID INT, IN pBaseNodeID INT, IN pAffiliateID INT,
  IN pSubscriptionTypeID INT, IN pSubscriptionID VARCHAR(4000), IN pSubscriptionDepth INT)
BEGIN
  UPDATE TBL_PSB_NODE_SUBSCRIPTIONS SET BaseNodeID = pBaseNodeID, AffiliateID = pAffiliateID, SubscriptionTypeID = pSubscriptionTypeID,
    SubscriptionID = pSubscriptionID, SubscriptionDepth = pSubscriptionDepth, LastModifiedDate = NOW()
    WHERE NodeSubscriptionID = pNodeSubscriptionID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteNodeSubscription$$
CREATE PROCEDURE PRC_PSB_DeleteNodeSubscription(OUT pReturnVal INT, IN pNodeSubscriptionID INT)
BEGIN
  DELETE FROM TBL_PSB_NODE_SUBSCRIPTIONS WHERE NodeSubscriptionID = pNodeSubscriptionID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadNodeSubscriptionByID$$
CREATE PROCEDURE PRC_PSB_ReadNodeSubscriptionByID(OUT pReturnVal INT, IN pNodeSubscriptionID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT s.*, a.AffiliateJID, b.NodeID, b.Domain FROM TBL_PSB_NODE_SUBSCRIPTIONS s
    JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = s.AffiliateID JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = s.BaseNodeID
    WHERE s.NodeSubscriptionID = pNodeSubscriptionID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadNodeSubscriptionsByAffiliateID$$
CREATE PROCEDURE PRC_PSB_ReadNodeSubscriptionsByAffiliateID(OUT pReturnVal INT, IN pAffiliateID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT s.*, a.AffiliateJID, b.NodeID, b.Domain FROM TBL_PSB_NODE_SUBSCRIPTIONS s
    JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = s.AffiliateID JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = s.BaseNodeID
    WHERE s.AffiliateID = pAffiliateID ORDER BY s.NodeSubscriptionID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadNodeSubscriptionsByAffiliateJID$$
CREATE PROCEDURE PRC_PSB_ReadNodeSubscriptionsByAffiliateJID(OUT pReturnVal INT, IN pAffiliateJID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT s.*, a.AffiliateJID, b.NodeID, b.Domain FROM TBL_PSB_NODE_SUBSCRIPTIONS s
    JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = s.AffiliateID JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = s.BaseNodeID
    WHERE a.AffiliateJID = pAffiliateJID ORDER BY s.NodeSubscriptionID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadNodeSubscriptionsByBaseNodeID$$
CREATE PROCEDURE PRC_PSB_ReadNodeSubscriptionsByBaseNodeID(OUT pReturnVal INT, IN pBaseNodeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT s.*, a.AffiliateJID, b.NodeID, b.Domain FROM TBL_PSB_NODE_SUBSCRIPTIONS s
    JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = s.AffiliateID JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = s.BaseNodeID
    WHERE s.BaseNodeID = pBaseNodeID ORDER BY s.NodeSubscriptionID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadNodeSubscriptions$$
CREATE PROCEDURE PRC_PSB_ReadNodeSubscriptions(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT s.*, a.AffiliateJID, b.NodeID, b.Domain FROM TBL_PSB_NODE_SUBSCRIPTIONS s
    JOIN TBL_PSB_AFFILIATES a ON a.AffiliateID = s.AffiliateID JOIN TBL_PSB_BASE_NODES b ON b.BaseNodeID = s.BaseNodeID
    ORDER BY s.NodeSubscriptionID;
END$$

-- Node contents (items); publishing an item ID that the leaf node already holds replaces that item, which becomes the newest.

DROP PROCEDURE IF EXISTS PRC_PSB_InsertNodeContent$$
CREATE PROCEDURE PRC_PSB_InsertNodeContent(OUT pReturnVal INT, IN pLeafNodeID INT, IN pItemID VARCHAR(4000), IN pPublishedByNodeAffiliationID INT,
  IN pPublishedByNodeSubscriptionID INT, IN pPublishedByJID VARCHAR(4000), IN pItemSize INT, IN pItemXML LONGTEXT, OUT pNodeContentID INT)
BEGIN
  DELETE FROM TBL_PSB_NODE_CONTENTS WHERE LeafNodeID = pLeafNodeID AND ItemID = pItemID;
  INSERT INTO TBL_PSB_NODE_CONTENTS (LeafNodeID, ItemID, PublishedByNodeAffiliationID, PublishedByNodeSubscriptionID, PublishedByJID, ItemSize,
    ItemXML, CreatedDate, LastModifiedDate)
  VALUES (pLeafNodeID, pItemID, pPublishedByNodeAffiliationID, pPublishedByNodeSubscriptionID, pPublishedByJID, pItemSize, pItemXML, NOW(), NOW());
  SET pReturnVal = LAST_INSERT_ID();
  SET pNodeContentID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_UpdateNodeContent$$
CREATE PROCEDURE PRC_PSB_UpdateNodeContent(OUT pReturnVal INT, IN pNodeContentID INT, IN pLeafNodeID INT, IN pItemID VARCHAR(4000),
  IN pPublishedByNodeAffiliationID INT, IN pPublishedByNodeSubscriptionID INT, IN pPublishedByJID VARCHAR(4000), IN pItemSize INT, IN pItemXML LONGTEXT)
BEGIN
  UPDATE TBL_PSB_NODE_CONTENTS SET LeafNodeID = pLeafNodeID, ItemID = pItemID, PublishedByNodeAffiliationID = pPublishedByNodeAffiliationID,
    PublishedByNodeSubscriptionID = pPublishedByNodeSubscriptionID, PublishedByJID = pPublishedByJID, ItemSize = pItemSize, ItemXML = pItemXML,
    LastModifiedDate = NOW() WHERE NodeContentID = pNodeContentID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteNodeContent$$
CREATE PROCEDURE PRC_PSB_DeleteNodeContent(OUT pReturnVal INT, IN pNodeContentID INT)
BEGIN
  DELETE FROM TBL_PSB_NODE_CONTENTS WHERE NodeContentID = pNodeContentID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteNodeContentByLeafNodeItemID$$
CREATE PROCEDURE PRC_PSB_DeleteNodeContentByLeafNodeItemID(OUT pReturnVal INT, IN pLeafNodeID INT, IN pItemID VARCHAR(4000))
BEGIN
  DELETE FROM TBL_PSB_NODE_CONTENTS WHERE LeafNodeID = pLeafNodeID AND ItemID = pItemID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteNodeContentsByLeafNode$$
CREATE PROCEDURE PRC_PSB_DeleteNodeContentsByLeafNode(OUT pReturnVal INT, IN pLeafNodeID INT)
BEGIN
  DELETE FROM TBL_PSB_NODE_CONTENTS WHERE LeafNodeID = pLeafNodeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadNodeContentByID$$
CREATE PROCEDURE PRC_PSB_ReadNodeContentByID(OUT pReturnVal INT, IN pNodeContentID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_NODE_CONTENTS WHERE NodeContentID = pNodeContentID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadNodeContentByLeafNodeItemID$$
CREATE PROCEDURE PRC_PSB_ReadNodeContentByLeafNodeItemID(OUT pReturnVal INT, IN pLeafNodeID INT, IN pItemID VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_NODE_CONTENTS WHERE LeafNodeID = pLeafNodeID AND ItemID = pItemID;
END$$

-- Newest items first; pNumberOfItems of zero or less (the data layer passes -1) returns all of them.
DROP PROCEDURE IF EXISTS PRC_PSB_ReadNodeContentsByLeafNodeID$$
CREATE PROCEDURE PRC_PSB_ReadNodeContentsByLeafNodeID(OUT pReturnVal INT, IN pLeafNodeID INT, IN pNumberOfItems INT)
BEGIN
  DECLARE vLimit BIGINT UNSIGNED DEFAULT 18446744073709551615;
  SET pReturnVal = 0;
  IF pNumberOfItems > 0 THEN
    SET vLimit = pNumberOfItems;
  END IF;
  SELECT * FROM TBL_PSB_NODE_CONTENTS WHERE LeafNodeID = pLeafNodeID ORDER BY NodeContentID DESC LIMIT vLimit;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadNodeContents$$
CREATE PROCEDURE PRC_PSB_ReadNodeContents(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_NODE_CONTENTS ORDER BY NodeContentID;
END$$

-- Types and models

DROP PROCEDURE IF EXISTS PRC_PSB_InsertAffiliationType$$
CREATE PROCEDURE PRC_PSB_InsertAffiliationType(OUT pReturnVal INT, IN pAffiliationTypeName VARCHAR(4000), IN pAffiliationTypeDescription VARCHAR(4000), IN pActive BOOLEAN, OUT pAffiliationTypeID INT)
BEGIN
  INSERT INTO TBL_PSB_AFFILIATION_TYPES (AffiliationTypeName, AffiliationTypeDescription, Active) VALUES (pAffiliationTypeName, pAffiliationTypeDescription, pActive);
  SET pReturnVal = LAST_INSERT_ID();
  SET pAffiliationTypeID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_UpdateAffiliationType$$
CREATE PROCEDURE PRC_PSB_UpdateAffiliationType(OUT pReturnVal INT, IN pAffiliationTypeID INT, IN pAffiliationTypeName VARCHAR(4000), IN pAffiliationTypeDescription VARCHAR(4000), IN pActive BOOLEAN)
BEGIN
  UPDATE TBL_PSB_AFFILIATION_TYPES SET AffiliationTypeName = pAffiliationTypeName, AffiliationTypeDescription = pAffiliationTypeDescription, Active = pActive WHERE AffiliationTypeID = pAffiliationTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteAffiliationType$$
CREATE PROCEDURE PRC_PSB_DeleteAffiliationType(OUT pReturnVal INT, IN pAffiliationTypeID INT)
BEGIN
  DELETE FROM TBL_PSB_AFFILIATION_TYPES WHERE AffiliationTypeID = pAffiliationTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadAffiliationTypeByID$$
CREATE PROCEDURE PRC_PSB_ReadAffiliationTypeByID(OUT pReturnVal INT, IN pAffiliationTypeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_AFFILIATION_TYPES WHERE AffiliationTypeID = pAffiliationTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadAffiliationTypeByName$$
CREATE PROCEDURE PRC_PSB_ReadAffiliationTypeByName(OUT pReturnVal INT, IN pAffiliationTypeName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_AFFILIATION_TYPES WHERE AffiliationTypeName = pAffiliationTypeName;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadAffiliationTypes$$
CREATE PROCEDURE PRC_PSB_ReadAffiliationTypes(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_AFFILIATION_TYPES ORDER BY AffiliationTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_InsertSubscriptionType$$
CREATE PROCEDURE PRC_PSB_InsertSubscriptionType(OUT pReturnVal INT, IN pSubscriptionTypeName VARCHAR(4000), IN pSubscriptionTypeDescription VARCHAR(4000), IN pActive BOOLEAN, OUT pSubscriptionTypeID INT)
BEGIN
  INSERT INTO TBL_PSB_SUBSCRIPTION_TYPES (SubscriptionTypeName, SubscriptionTypeDescription, Active) VALUES (pSubscriptionTypeName, pSubscriptionTypeDescription, pActive);
  SET pReturnVal = LAST_INSERT_ID();
  SET pSubscriptionTypeID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_UpdateSubscriptionType$$
CREATE PROCEDURE PRC_PSB_UpdateSubscriptionType(OUT pReturnVal INT, IN pSubscriptionTypeID INT, IN pSubscriptionTypeName VARCHAR(4000), IN pSubscriptionTypeDescription VARCHAR(4000), IN pActive BOOLEAN)
BEGIN
  UPDATE TBL_PSB_SUBSCRIPTION_TYPES SET SubscriptionTypeName = pSubscriptionTypeName, SubscriptionTypeDescription = pSubscriptionTypeDescription, Active = pActive WHERE SubscriptionTypeID = pSubscriptionTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteSubscriptionType$$
CREATE PROCEDURE PRC_PSB_DeleteSubscriptionType(OUT pReturnVal INT, IN pSubscriptionTypeID INT)
BEGIN
  DELETE FROM TBL_PSB_SUBSCRIPTION_TYPES WHERE SubscriptionTypeID = pSubscriptionTypeID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadSubscriptionTypeByID$$
CREATE PROCEDURE PRC_PSB_ReadSubscriptionTypeByID(OUT pReturnVal INT, IN pSubscriptionTypeID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_SUBSCRIPTION_TYPES WHERE SubscriptionTypeID = pSubscriptionTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadSubscriptionTypeByName$$
CREATE PROCEDURE PRC_PSB_ReadSubscriptionTypeByName(OUT pReturnVal INT, IN pSubscriptionTypeName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_SUBSCRIPTION_TYPES WHERE SubscriptionTypeName = pSubscriptionTypeName;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadSubscriptionTypes$$
CREATE PROCEDURE PRC_PSB_ReadSubscriptionTypes(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_SUBSCRIPTION_TYPES ORDER BY SubscriptionTypeID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_InsertSubscriptionModel$$
CREATE PROCEDURE PRC_PSB_InsertSubscriptionModel(OUT pReturnVal INT, IN pSubscriptionModelName VARCHAR(4000), IN pSubscriptionModelDescription VARCHAR(4000), IN pActive BOOLEAN, OUT pSubscriptionModelID INT)
BEGIN
  INSERT INTO TBL_PSB_SUBSCRIPTION_MODELS (SubscriptionModelName, SubscriptionModelDescription, Active) VALUES (pSubscriptionModelName, pSubscriptionModelDescription, pActive);
  SET pReturnVal = LAST_INSERT_ID();
  SET pSubscriptionModelID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_UpdateSubscriptionModel$$
CREATE PROCEDURE PRC_PSB_UpdateSubscriptionModel(OUT pReturnVal INT, IN pSubscriptionModelID INT, IN pSubscriptionModelName VARCHAR(4000), IN pSubscriptionModelDescription VARCHAR(4000), IN pActive BOOLEAN)
BEGIN
  UPDATE TBL_PSB_SUBSCRIPTION_MODELS SET SubscriptionModelName = pSubscriptionModelName, SubscriptionModelDescription = pSubscriptionModelDescription, Active = pActive WHERE SubscriptionModelID = pSubscriptionModelID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeleteSubscriptionModel$$
CREATE PROCEDURE PRC_PSB_DeleteSubscriptionModel(OUT pReturnVal INT, IN pSubscriptionModelID INT)
BEGIN
  DELETE FROM TBL_PSB_SUBSCRIPTION_MODELS WHERE SubscriptionModelID = pSubscriptionModelID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadSubscriptionModelByID$$
CREATE PROCEDURE PRC_PSB_ReadSubscriptionModelByID(OUT pReturnVal INT, IN pSubscriptionModelID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_SUBSCRIPTION_MODELS WHERE SubscriptionModelID = pSubscriptionModelID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadSubscriptionModelByName$$
CREATE PROCEDURE PRC_PSB_ReadSubscriptionModelByName(OUT pReturnVal INT, IN pSubscriptionModelName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_SUBSCRIPTION_MODELS WHERE SubscriptionModelName = pSubscriptionModelName;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadSubscriptionModels$$
CREATE PROCEDURE PRC_PSB_ReadSubscriptionModels(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_SUBSCRIPTION_MODELS ORDER BY SubscriptionModelID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_InsertPublishModel$$
CREATE PROCEDURE PRC_PSB_InsertPublishModel(OUT pReturnVal INT, IN pPublishModelName VARCHAR(4000), IN pPublishModelDescription VARCHAR(4000), IN pActive BOOLEAN, OUT pPublishModelID INT)
BEGIN
  INSERT INTO TBL_PSB_PUBLISH_MODELS (PublishModelName, PublishModelDescription, Active) VALUES (pPublishModelName, pPublishModelDescription, pActive);
  SET pReturnVal = LAST_INSERT_ID();
  SET pPublishModelID = pReturnVal;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_UpdatePublishModel$$
CREATE PROCEDURE PRC_PSB_UpdatePublishModel(OUT pReturnVal INT, IN pPublishModelID INT, IN pPublishModelName VARCHAR(4000), IN pPublishModelDescription VARCHAR(4000), IN pActive BOOLEAN)
BEGIN
  UPDATE TBL_PSB_PUBLISH_MODELS SET PublishModelName = pPublishModelName, PublishModelDescription = pPublishModelDescription, Active = pActive WHERE PublishModelID = pPublishModelID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_DeletePublishModel$$
CREATE PROCEDURE PRC_PSB_DeletePublishModel(OUT pReturnVal INT, IN pPublishModelID INT)
BEGIN
  DELETE FROM TBL_PSB_PUBLISH_MODELS WHERE PublishModelID = pPublishModelID;
  SET pReturnVal = ROW_COUNT();
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadPublishModelByID$$
CREATE PROCEDURE PRC_PSB_ReadPublishModelByID(OUT pReturnVal INT, IN pPublishModelID INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_PUBLISH_MODELS WHERE PublishModelID = pPublishModelID;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadPublishModelByName$$
CREATE PROCEDURE PRC_PSB_ReadPublishModelByName(OUT pReturnVal INT, IN pPublishModelName VARCHAR(4000))
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_PUBLISH_MODELS WHERE PublishModelName = pPublishModelName;
END$$

DROP PROCEDURE IF EXISTS PRC_PSB_ReadPublishModels$$
CREATE PROCEDURE PRC_PSB_ReadPublishModels(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT * FROM TBL_PSB_PUBLISH_MODELS ORDER BY PublishModelID;
END$$

DELIMITER ;
