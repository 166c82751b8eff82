-- DrareTro Server packet archive stored procedures, MariaDB / MySQL 5.0+. Run after the archive creation script, with the target database selected.
-- The archive itself is written and read through 010's ArchiveEntities model; this procedure reports the archive schema version.

DELIMITER $$

DROP PROCEDURE IF EXISTS PRC_ARC_ReadLatestArchiveDatabaseVersion$$
CREATE PROCEDURE PRC_ARC_ReadLatestArchiveDatabaseVersion(OUT pReturnVal INT)
BEGIN
  SET pReturnVal = 0;
  SELECT MAX(DatabaseVersion) AS MaxDatabaseVersion FROM TBL_ARC_VERSIONS;
END$$

DELIMITER ;
