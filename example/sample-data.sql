-- Sample hub for the example and the tests: hub (network) 1, nodes 1 to 4, node 2 the IsDeadband one, node 4 with
-- no route; group 1 holds nodes 1 to 3. Each run puts the data back as it is here.
DELETE FROM PELVORIA_Hub;
DELETE FROM PELVORIA_Nodes;
DELETE FROM PELVORIA_NodeGroupDetails;
DELETE FROM PELVORIA_NodeGroupSetPoint;
DELETE FROM PELVORIA_FwdChannelData;
DELETE FROM PELVORIA_FwdChannelRawData;
DELETE FROM PELVORIA_FwdChannelRawDataHistory;
DELETE FROM PELVORIA_BwdChannelData;
DELETE FROM PELVORIA_BwdChannelDataHistory;
DELETE FROM PELVORIA_ProfileQueue;
DELETE FROM PELVORIA_NodeCurrentSetPoint;
UPDATE PELVORIA_BCDACKStatus SET ACKFlag = 0, NoOfAttempts = 0, BCDAlarmFlag = 0;
UPDATE PELVORIA_TimeSyncConfig SET SyncIntervalMinutes = 1440, LastSyncTime = NULL;
UPDATE PELVORIA_Version SET NodeVersion = 3, RepeaterVersion = 2, NodeToDVersion = 5, RepeaterToDVersion = 4;

INSERT INTO PELVORIA_Hub VALUES (1);
INSERT INTO PELVORIA_Nodes (ID, NodeName, NetworkID, IsDeadband, AmbOffset) VALUES
    (1, 'Lobby', 1, 0, 0), (2, 'Office', 1, 1, 0), (3, 'Hall', 1, 0, 2), (4, 'Store', 1, 0, 0);
INSERT INTO PELVORIA_NodeGroupDetails VALUES (1, 1), (1, 2), (1, 3);
INSERT INTO PELVORIA_NodeGroupSetPoint VALUES (1, 70, 4, 0, '07:00', NULL);
INSERT INTO PELVORIA_FwdChannelData (OrginatorID, NetworkID, HopCount, RoutingInfo, OccState, SetTemp, AmbOffset, ProcessStatusID) VALUES
    (1, 16, 1, '0001', 1, 70, 0, 2410), (2, 16, 2, '0001,0002', 0, 68, 0, 2410), (3, 16, 3, '0002,0001,0003', 2, NULL, 0, 2410);
