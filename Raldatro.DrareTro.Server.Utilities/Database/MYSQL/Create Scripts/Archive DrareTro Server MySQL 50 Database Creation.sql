-- DrareTro Server packet archive tables, MariaDB / MySQL 5.0+. Run with the target database selected (mysql -D <db>).
-- Tables and columns are those of 010's ArchiveEntities model (Data/EntityModels): the tables its relationships name
-- (FK_<table>_<referenced table>) and one table per PacketExtension subtype, keyed by PacketExtensionID.

CREATE TABLE IF NOT EXISTS TBL_ARC_VERSIONS (
  DatabaseVersionID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  DatabaseVersion VARCHAR(20) NOT NULL,
  DateInstalled DATETIME NOT NULL
) ENGINE=InnoDB AUTO_INCREMENT=101;

CREATE TABLE IF NOT EXISTS PresentityDomains (
  DomainID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  DomainName VARCHAR(200) NOT NULL,
  KEY IX_PresentityDomains_Name (DomainName)
) ENGINE=InnoDB AUTO_INCREMENT=101;

CREATE TABLE IF NOT EXISTS PresentityBase (
  PresentityBaseID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  DomainID INT NOT NULL,
  PresentityName VARCHAR(200) NULL,
  KEY IX_PresentityBase_Domain (DomainID, PresentityName),
  CONSTRAINT FK_PresentityBase_PresentityDomains FOREIGN KEY (DomainID) REFERENCES PresentityDomains (DomainID)
) ENGINE=InnoDB AUTO_INCREMENT=101;

CREATE TABLE IF NOT EXISTS Presentities (
  PresentityID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PresentityBaseID INT NOT NULL,
  Resource VARCHAR(200) NULL,
  KEY IX_Presentities_Base (PresentityBaseID, Resource),
  CONSTRAINT FK_Presentities_PresentityBase FOREIGN KEY (PresentityBaseID) REFERENCES PresentityBase (PresentityBaseID)
) ENGINE=InnoDB AUTO_INCREMENT=101;

CREATE TABLE IF NOT EXISTS PacketTypes (
  PacketTypeID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(50) NOT NULL UNIQUE
) ENGINE=InnoDB AUTO_INCREMENT=101;

CREATE TABLE IF NOT EXISTS Packets (
  PacketID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PacketTypeID INT NULL,
  ToPresentityID INT NULL,
  FromPresentityID INT NULL,
  Thread VARCHAR(255) NULL,
  TimeStamp DATETIME NULL,
  KEY IX_Packets_TimeStamp (TimeStamp),
  CONSTRAINT FK_Packets_PacketTypes FOREIGN KEY (PacketTypeID) REFERENCES PacketTypes (PacketTypeID),
  CONSTRAINT FK_Packets_Presentities FOREIGN KEY (ToPresentityID) REFERENCES Presentities (PresentityID),
  CONSTRAINT FK_Packets_Presentities1 FOREIGN KEY (FromPresentityID) REFERENCES Presentities (PresentityID)
) ENGINE=InnoDB AUTO_INCREMENT=101;

CREATE TABLE IF NOT EXISTS PacketXML (
  PacketXMLID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PacketID INT NULL,
  XML LONGTEXT NOT NULL,
  KEY IX_PacketXML_Packet (PacketID),
  CONSTRAINT FK_PacketXML_Packets FOREIGN KEY (PacketID) REFERENCES Packets (PacketID)
) ENGINE=InnoDB AUTO_INCREMENT=101;

CREATE TABLE IF NOT EXISTS PacketExtensionTypes (
  PacketExtensionTypeID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  xmlns VARCHAR(255) NOT NULL,
  TypeName VARCHAR(255) NULL,
  TypeNamespace VARCHAR(255) NULL
) ENGINE=InnoDB AUTO_INCREMENT=101;

CREATE TABLE IF NOT EXISTS PacketExtensions (
  PacketExtensionID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PacketID INT NULL,
  PacketExtensionTypeID INT NULL,
  PacketExtensionIDAttribute VARCHAR(255) NULL,
  KEY IX_PacketExtensions_Packet (PacketID),
  CONSTRAINT FK_PacketExtensions_Packets FOREIGN KEY (PacketID) REFERENCES Packets (PacketID),
  CONSTRAINT FK_PacketExtensions_PacketExtensionTypes FOREIGN KEY (PacketExtensionTypeID) REFERENCES PacketExtensionTypes (PacketExtensionTypeID)
) ENGINE=InnoDB AUTO_INCREMENT=101;

CREATE TABLE IF NOT EXISTS PacketExtensionBroadcast (
  PacketExtensionID INT NOT NULL PRIMARY KEY,
  TemplateNodeID VARCHAR(255) NULL,
  TemplateItemID VARCHAR(255) NULL,
  TemplateName VARCHAR(255) NULL,
  ClassificationNodeID VARCHAR(255) NULL,
  TimeoutEnabled BOOLEAN NULL,
  TimeoutValue INT NULL,
  RequestReceipt BOOLEAN NULL,
  AutoConfirm BOOLEAN NULL,
  Silent BOOLEAN NULL,
  Test BOOLEAN NULL,
  CancelationRequest BOOLEAN NULL,
  Confirmation BOOLEAN NULL,
  CONSTRAINT FK_PacketExtensionBroadcast_PacketExtensions FOREIGN KEY (PacketExtensionID) REFERENCES PacketExtensions (PacketExtensionID)
) ENGINE=InnoDB;

CREATE TABLE IF NOT EXISTS PacketExtensionDelay (
  PacketExtensionID INT NOT NULL PRIMARY KEY,
  Stamp DATETIME NULL,
  FromAddress VARCHAR(255) NULL,
  Priority INT NULL,
  Reason VARCHAR(1000) NULL,
  CONSTRAINT FK_PacketExtensionDelay_PacketExtensions FOREIGN KEY (PacketExtensionID) REFERENCES PacketExtensions (PacketExtensionID)
) ENGINE=InnoDB;

CREATE TABLE IF NOT EXISTS PacketExtensionEvent (
  PacketExtensionID INT NOT NULL PRIMARY KEY,
  Composing BOOLEAN NULL,
  Offline BOOLEAN NULL,
  CONSTRAINT FK_PacketExtensionEvent_PacketExtensions FOREIGN KEY (PacketExtensionID) REFERENCES PacketExtensions (PacketExtensionID)
) ENGINE=InnoDB;

CREATE TABLE IF NOT EXISTS PacketExtensionTimeout (
  PacketExtensionID INT NOT NULL PRIMARY KEY,
  TimeoutValue VARCHAR(50) NULL,
  TimeoutEnabled BOOLEAN NULL,
  CONSTRAINT FK_PacketExtensionTimeout_PacketExtensions FOREIGN KEY (PacketExtensionID) REFERENCES PacketExtensions (PacketExtensionID)
) ENGINE=InnoDB;

CREATE TABLE IF NOT EXISTS PacketExtensionUltimateEmoticons (
  PacketExtensionID INT NOT NULL PRIMARY KEY,
  UEType VARCHAR(255) NULL,
  Rendertype VARCHAR(50) NULL,
  Displaymode VARCHAR(50) NULL,
  Destination VARCHAR(255) NULL,
  ContentData LONGTEXT NULL,
  CanUseSharePane BOOLEAN NULL,
  CONSTRAINT FK_PacketExtensionUltimateEmoticons_PacketExtensions FOREIGN KEY (PacketExtensionID) REFERENCES PacketExtensions (PacketExtensionID)
) ENGINE=InnoDB;

INSERT IGNORE INTO PacketTypes (PacketTypeID, Name) VALUES (101, 'message'), (102, 'presence'), (103, 'iq'), (104, 'other');
INSERT IGNORE INTO PacketExtensionTypes (PacketExtensionTypeID, Name, xmlns, TypeName, TypeNamespace) VALUES
  (101, 'x', 'jabber:x:delay', 'PacketDelayProperties', 'Raldatro.DrareTro.Core.Extensions'),
  (102, 'broadcast', 'http://raldatro.net/protocol/broadcast', 'BroadcastExtension', 'Raldatro.DrareTro.Core.Extensions'),
  (103, 'emoticons', 'http://raldatro.net/protocol/ultimateemoticons', 'UltimateEmoticonsExtension', 'Raldatro.DrareTro.Core.Extensions');

INSERT INTO TBL_ARC_VERSIONS (DatabaseVersion, DateInstalled)
  SELECT '24.0.0.0', NOW() FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM TBL_ARC_VERSIONS WHERE DatabaseVersion = '24.0.0.0');
