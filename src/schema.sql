-- The hub's database: the tables, getdate() and the stored procedures that DBComponent calls.
-- Written for MariaDB in MSSQL mode, the stand-in for the hub's SQL Server (stubs/start-db.sh loads it).
-- Procedure parameters are DBComponent's names without @. BCD StatusID: 1000 queued, 1010 sent,
-- 1015 queued again to resend, 1020 acknowledged, 1030 deleted. ProcessStatusID 2410 marks a node's
-- processed forward-channel row.

CREATE TABLE PELVORIA_Hub (ID SMALLINT PRIMARY KEY);

CREATE TABLE PELVORIA_Nodes (ID INT PRIMARY KEY, NodeName VARCHAR(50), NetworkID SMALLINT,
    IsDeadband BOOLEAN NOT NULL DEFAULT 0, IsDefective BOOLEAN NOT NULL DEFAULT 0, AmbOffset SMALLINT);

CREATE TABLE PELVORIA_NodeGroupDetails (NodeGroupID INT, NodeID INT, PRIMARY KEY (NodeGroupID, NodeID));

CREATE TABLE PELVORIA_NodeGroupSetPoint (NodeGroupID INT PRIMARY KEY, SetPoint SMALLINT, DBSpan SMALLINT,
    IsToDEnabled BOOLEAN NOT NULL DEFAULT 0, ToDTime TIME, BGToDProcessedDate DATETIME);

CREATE TABLE PELVORIA_FwdChannelData (ID INT AUTO_INCREMENT PRIMARY KEY, OrginatorID INT, NetworkID SMALLINT,
    HopCount SMALLINT, RoutingInfo VARCHAR(100), OccState SMALLINT, SetTemp SMALLINT, AmbOffset SMALLINT,
    ProcessStatusID INT, CreatedTime DATETIME DEFAULT NOW());

CREATE TABLE PELVORIA_FwdChannelRawData (ID INT AUTO_INCREMENT PRIMARY KEY, Rawdata VARCHAR(1000), CreatedTime DATETIME);

CREATE TABLE PELVORIA_BwdChannelData (ID INT AUTO_INCREMENT PRIMARY KEY, BCDID SMALLINT, NetworkID SMALLINT,
    HopCntAndMsgType SMALLINT, NodeID INT, Command SMALLINT, Param1 SMALLINT, Param2 SMALLINT, Param3 SMALLINT,
    Param4 SMALLINT, Param5 SMALLINT, Param6 SMALLINT, Param7 SMALLINT, Priority SMALLINT, RoutingInfo VARCHAR(100),
    SentStatusFlag SMALLINT, StatusID INT, CreatedBy VARCHAR(50), CreatedTime DATETIME, ModifiedTime DATETIME);

CREATE TABLE PELVORIA_BwdChannelDataHistory LIKE PELVORIA_BwdChannelData;

CREATE TABLE PELVORIA_FwdChannelRawDataHistory LIKE PELVORIA_FwdChannelRawData;

CREATE TABLE PELVORIA_BCDACKStatus (ACKFlag INT, NoOfAttempts INT, BCDAlarmFlag INT, ModifiedBy VARCHAR(50), ModifiedTime DATETIME);
INSERT INTO PELVORIA_BCDACKStatus (ACKFlag, NoOfAttempts, BCDAlarmFlag) VALUES (0, 0, 0);

CREATE TABLE PELVORIA_TimeSyncConfig (SyncIntervalMinutes INT NOT NULL, LastSyncTime DATETIME);
INSERT INTO PELVORIA_TimeSyncConfig (SyncIntervalMinutes) VALUES (1440);

CREATE TABLE PELVORIA_Version (NodeVersion SMALLINT, RepeaterVersion SMALLINT, NodeToDVersion SMALLINT, RepeaterToDVersion SMALLINT);
INSERT INTO PELVORIA_Version VALUES (1, 1, 1, 1);

CREATE TABLE PELVORIA_ProfileQueue (ID INT AUTO_INCREMENT PRIMARY KEY, NodeID INT, NodeGroupID INT,
    SetPoint SMALLINT, DBSpan SMALLINT, CompletedFlag BOOLEAN NOT NULL DEFAULT 0);

CREATE TABLE PELVORIA_NodeCurrentSetPoint (ID INT AUTO_INCREMENT PRIMARY KEY, NodeID INT, NodeGroupID INT,
    SetPoint SMALLINT, DBSpan SMALLINT, CompletedFlag BOOLEAN NOT NULL DEFAULT 0);

DELIMITER //

CREATE FUNCTION getdate() RETURNS DATETIME RETURN NOW() //

-- Queues a BCD (1000); BCDID rolls over 1..255
CREATE PROCEDURE usp_InsertBwdChannelData(IN NetworkId SMALLINT, IN HopCntAndMsgType SMALLINT, IN NodeID INT,
    IN Command SMALLINT, IN Param1 SMALLINT, IN Param2 SMALLINT, IN Param3 SMALLINT, IN Param4 SMALLINT,
    IN Param5 SMALLINT, IN Param6 SMALLINT, IN Param7 SMALLINT, IN Priority SMALLINT, IN RoutingInfo VARCHAR(100),
    IN SentStatusFlag SMALLINT, OUT BCDID SMALLINT, OUT p_ErrorMsg VARCHAR(1000), IN p_CreatedBy VARCHAR(50))
BEGIN
    DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN
        SET BCDID = 0;
        GET DIAGNOSTICS CONDITION 1 p_ErrorMsg = MESSAGE_TEXT;
    END;
    SET BCDID = COALESCE((SELECT b.BCDID FROM PELVORIA_BwdChannelData b ORDER BY b.ID DESC LIMIT 1), 0) % 255 + 1;
    INSERT INTO PELVORIA_BwdChannelData (BCDID, NetworkID, HopCntAndMsgType, NodeID, Command, Param1, Param2, Param3,
        Param4, Param5, Param6, Param7, Priority, RoutingInfo, SentStatusFlag, StatusID, CreatedBy, CreatedTime)
    VALUES (BCDID, NetworkId, HopCntAndMsgType, NodeID, Command, Param1, Param2, Param3,
        Param4, Param5, Param6, Param7, Priority, RoutingInfo, SentStatusFlag, 1000, p_CreatedBy, NOW());
    SET p_ErrorMsg = '';
END //

-- The BCDs for the hub to send: queued or queued again, highest priority first, then oldest
CREATE PROCEDURE usp_GetBCDDataForHub()
    SELECT * FROM PELVORIA_BwdChannelData WHERE StatusID IN (1000, 1015) ORDER BY Priority DESC, CreatedTime, ID //

-- Every node with the set temperature and occupancy state of its processed forward-channel row
CREATE PROCEDURE usp_GetGridviewdata()
    SELECT n.ID AS NodeID, n.NodeName, f.SetTemp, f.OccState FROM PELVORIA_Nodes n
    LEFT JOIN PELVORIA_FwdChannelData f ON f.OrginatorID = n.ID AND f.ProcessStatusID = 2410 ORDER BY n.ID //

-- p_IsTimetoSent 1 when no sync was recorded or the interval has passed; p_UpdateFlag 1 records now as the last sync
CREATE PROCEDURE usp_CheckAndUpdateTimeSyncConfig(IN p_UpdateFlag SMALLINT, OUT p_IsTimetoSent SMALLINT)
BEGIN
    SET p_IsTimetoSent = (SELECT COUNT(*) FROM PELVORIA_TimeSyncConfig
        WHERE LastSyncTime IS NULL OR LastSyncTime + INTERVAL SyncIntervalMinutes MINUTE <= NOW());
    IF p_UpdateFlag = 1 THEN
        UPDATE PELVORIA_TimeSyncConfig SET LastSyncTime = NOW();
    END IF;
END //

-- How many of the node's BCDs with that command (0: any) are queued, sent or queued again
CREATE PROCEDURE usp_CheckBCDExist(IN p_NodeID INT, IN p_Command SMALLINT, OUT p_IsBCDExist SMALLINT)
    SET p_IsBCDExist = (SELECT COUNT(*) FROM PELVORIA_BwdChannelData
        WHERE NodeID = p_NodeID AND StatusID IN (1000, 1010, 1015) AND (p_Command = 0 OR Command = p_Command)) //

CREATE PROCEDURE usp_GetNodeAndRepeaterVersion(OUT p_NodeVersion SMALLINT, OUT p_RepeaterVersion SMALLINT)
    SELECT NodeVersion, RepeaterVersion INTO p_NodeVersion, p_RepeaterVersion FROM PELVORIA_Version LIMIT 1 //

CREATE PROCEDURE usp_GetNodeAndRepeaterToDVersion(OUT p_NodeVersion SMALLINT, OUT p_RepeaterVersion SMALLINT)
    SELECT NodeToDVersion, RepeaterToDVersion INTO p_NodeVersion, p_RepeaterVersion FROM PELVORIA_Version LIMIT 1 //

DELIMITER ;
