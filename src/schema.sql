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

-- Queues a BCD (1000); BCDID rolls over 1..255; BCDMasterKey is the new row's ID
CREATE PROCEDURE usp_InsertBwdChannelData(IN NetworkId SMALLINT, IN HopCntAndMsgType SMALLINT, IN NodeID INT,
    IN Command SMALLINT, IN Param1 SMALLINT, IN Param2 SMALLINT, IN Param3 SMALLINT, IN Param4 SMALLINT,
    IN Param5 SMALLINT, IN Param6 SMALLINT, IN Param7 SMALLINT, IN Priority SMALLINT, IN RoutingInfo VARCHAR(100),
    IN SentStatusFlag SMALLINT, OUT BCDID SMALLINT, OUT p_ErrorMsg VARCHAR(1000), IN p_CreatedBy VARCHAR(50),
    OUT BCDMasterKey INT)
BEGIN
    DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN
        GET DIAGNOSTICS CONDITION 1 p_ErrorMsg = MESSAGE_TEXT;
    END;
    SET BCDID = COALESCE((SELECT b.BCDID FROM PELVORIA_BwdChannelData b ORDER BY b.ID DESC LIMIT 1), 0) % 255 + 1;
    INSERT INTO PELVORIA_BwdChannelData (BCDID, NetworkID, HopCntAndMsgType, NodeID, Command, Param1, Param2, Param3,
        Param4, Param5, Param6, Param7, Priority, RoutingInfo, SentStatusFlag, StatusID, CreatedBy, CreatedTime)
    VALUES (BCDID, NetworkId, HopCntAndMsgType, NodeID, Command, Param1, Param2, Param3,
        Param4, Param5, Param6, Param7, Priority, RoutingInfo, SentStatusFlag, 1000, p_CreatedBy, NOW());
    SET BCDMasterKey = LAST_INSERT_ID(), p_ErrorMsg = '';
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

-- That BCD is sent
CREATE PROCEDURE usp_UpdateBwdChannelSentStatus(IN BCDMasterKey INT)
    UPDATE PELVORIA_BwdChannelData SET StatusID = 1010, SentStatusFlag = 1, ModifiedTime = NOW() WHERE ID = BCDMasterKey //

-- Stores the hub's ACK flags; ACKFlag 1 marks the sent BCDs acknowledged
CREATE PROCEDURE usp_UpdateBCDACKStatus(IN p_ACKFlag INT, IN p_NoOfAttempts INT, IN p_BCDAlarmFlag INT, IN p_ModifiedBy VARCHAR(50))
BEGIN
    IF p_ACKFlag = 1 THEN
        UPDATE PELVORIA_BwdChannelData SET StatusID = 1020, ModifiedTime = NOW() WHERE StatusID = 1010;
    END IF;
    UPDATE PELVORIA_BCDACKStatus SET ACKFlag = p_ACKFlag, NoOfAttempts = p_NoOfAttempts, BCDAlarmFlag = p_BCDAlarmFlag,
        ModifiedBy = p_ModifiedBy, ModifiedTime = NOW();
END //

-- Stores a raw forward-channel packet, at CreatedTime or now
CREATE PROCEDURE usp_InsertFwdChannelRawData(IN Rawdata VARCHAR(1000), IN CreatedTime DATETIME, OUT p_ErrorMsg VARCHAR(1000))
BEGIN
    DECLARE EXIT HANDLER FOR SQLEXCEPTION GET DIAGNOSTICS CONDITION 1 p_ErrorMsg = MESSAGE_TEXT;
    INSERT INTO PELVORIA_FwdChannelRawData (Rawdata, CreatedTime) VALUES (Rawdata, COALESCE(CreatedTime, NOW()));
    SET p_ErrorMsg = '';
END //

CREATE PROCEDURE usp_GetProfileQueueData()
    SELECT * FROM PELVORIA_ProfileQueue WHERE CompletedFlag = 0 ORDER BY ID //

CREATE PROCEDURE usp_UpdateProfileQueueStatus(IN p_ProfileID INT, IN p_CompletedFlag INT)
    UPDATE PELVORIA_ProfileQueue SET CompletedFlag = p_CompletedFlag WHERE ID = p_ProfileID //

CREATE PROCEDURE usp_GetNodeCurrentSetPoint()
    SELECT * FROM PELVORIA_NodeCurrentSetPoint WHERE CompletedFlag = 0 ORDER BY ID //

CREATE PROCEDURE usp_UpdateNodeCurrentSetPointStatus(IN p_CurrentSetPointID INT, IN p_CompletedFlag INT)
    UPDATE PELVORIA_NodeCurrentSetPoint SET CompletedFlag = p_CompletedFlag WHERE ID = p_CurrentSetPointID //

-- Queues the set point of each ToD-enabled group whose ToDTime has come today and that is not processed today,
-- unless the group has one still open
CREATE PROCEDURE usp_ToD(OUT p_ErrorMsg VARCHAR(300))
BEGIN
    DECLARE EXIT HANDLER FOR SQLEXCEPTION GET DIAGNOSTICS CONDITION 1 p_ErrorMsg = MESSAGE_TEXT;
    INSERT INTO PELVORIA_NodeCurrentSetPoint (NodeID, NodeGroupID, SetPoint, DBSpan)
    SELECT 0, g.NodeGroupID, g.SetPoint, g.DBSpan FROM PELVORIA_NodeGroupSetPoint g
    WHERE g.IsToDEnabled = 1 AND g.ToDTime <= CURTIME() AND (g.BGToDProcessedDate IS NULL OR g.BGToDProcessedDate < CURDATE())
        AND NOT EXISTS (SELECT 1 FROM PELVORIA_NodeCurrentSetPoint c WHERE c.NodeGroupID = g.NodeGroupID AND c.CompletedFlag = 0);
    SET p_ErrorMsg = '';
END //

-- Nodes whose AmbOffset differs from what their processed forward-channel row reports
CREATE PROCEDURE usp_GetNodesForAmbOffsetCmd()
    SELECT n.ID AS NodeID, n.NodeName, n.AmbOffset, f.AmbOffset AS ReportedAmbOffset FROM PELVORIA_Nodes n
    JOIN PELVORIA_FwdChannelData f ON f.OrginatorID = n.ID AND f.ProcessStatusID = 2410 WHERE n.AmbOffset <> f.AmbOffset ORDER BY n.ID //

-- Queues again (1015) a node's latest set point BCD, sent or acknowledged longer ago than p_WaitInterval minutes,
-- when the node reports a SetTemp off by more than p_SetpointTolerance
CREATE PROCEDURE usp_FindAndResendBCD(IN p_WaitInterval INT, IN p_SetpointTolerance SMALLINT, OUT p_ErrorMsg VARCHAR(300))
BEGIN
    DECLARE EXIT HANDLER FOR SQLEXCEPTION GET DIAGNOSTICS CONDITION 1 p_ErrorMsg = MESSAGE_TEXT;
    UPDATE PELVORIA_BwdChannelData b
    JOIN PELVORIA_FwdChannelData f ON f.OrginatorID = b.NodeID AND f.ProcessStatusID = 2410
    SET b.StatusID = 1015, b.ModifiedTime = NOW()
    WHERE b.Command = 1 AND b.StatusID IN (1010, 1020) AND ABS(f.SetTemp - b.Param1) > p_SetpointTolerance
        AND COALESCE(b.ModifiedTime, b.CreatedTime) < NOW() - INTERVAL p_WaitInterval MINUTE
        AND b.ID = (SELECT MAX(l.ID) FROM PELVORIA_BwdChannelData l WHERE l.NodeID = b.NodeID AND l.Command = 1);
    SET p_ErrorMsg = '';
END //

-- Nodes with no processed forward-channel row newer than p_WaitInterval minutes are defective, the others not
CREATE PROCEDURE usp_FindAndUpdateDefectiveNode(IN p_WaitInterval INT, OUT p_ErrorMsg VARCHAR(300))
BEGIN
    DECLARE EXIT HANDLER FOR SQLEXCEPTION GET DIAGNOSTICS CONDITION 1 p_ErrorMsg = MESSAGE_TEXT;
    UPDATE PELVORIA_Nodes n SET n.IsDefective = NOT EXISTS (SELECT 1 FROM PELVORIA_FwdChannelData f
        WHERE f.OrginatorID = n.ID AND f.ProcessStatusID = 2410 AND f.CreatedTime > NOW() - INTERVAL p_WaitInterval MINUTE);
    SET p_ErrorMsg = '';
END //

-- Moves at most p_Recordcount of the oldest finished BCDs (acknowledged, deleted) and of the oldest raw packets
-- into their history tables
CREATE PROCEDURE usp_MoveTransDataToHistory(IN p_Recordcount INT, OUT p_ErrorMsg VARCHAR(300))
BEGIN
    DECLARE EXIT HANDLER FOR SQLEXCEPTION GET DIAGNOSTICS CONDITION 1 p_ErrorMsg = MESSAGE_TEXT;
    INSERT INTO PELVORIA_BwdChannelDataHistory
        SELECT * FROM PELVORIA_BwdChannelData WHERE StatusID IN (1020, 1030) ORDER BY ID LIMIT p_Recordcount;
    DELETE FROM PELVORIA_BwdChannelData WHERE StatusID IN (1020, 1030) ORDER BY ID LIMIT p_Recordcount;
    INSERT INTO PELVORIA_FwdChannelRawDataHistory SELECT * FROM PELVORIA_FwdChannelRawData ORDER BY ID LIMIT p_Recordcount;
    DELETE FROM PELVORIA_FwdChannelRawData ORDER BY ID LIMIT p_Recordcount;
    SET p_ErrorMsg = '';
END //

DELIMITER ;
