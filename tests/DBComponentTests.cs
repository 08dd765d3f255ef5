/*
 * Drives DBComponent through the life of a queued BCD and through the hub's upkeep jobs, against a
 * freshly loaded sample hub. Rows are queued with BCDCommandBuilder or Query, moved along by
 * DBComponent calls, and checked through Query, Queued or the DataSets the calls return. Query
 * sets times back so that rows are old enough for the time-based jobs to pick them up.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace DorraTia.Tests
{
    /// <summary>
    /// The hub's queue, forward channel, queued set points and upkeep, as a calling service runs them
    /// </summary>
    public class DBComponentTests : HubDatabaseTest
    {
        private static int[] ids(DataTable dtRows, string strColumn)
        {
            // Reads the column of every row as an int, keeping the table's row order.
            return dtRows.Rows.Cast<DataRow>().Select(dr => Convert.ToInt32(dr[strColumn])).ToArray();
        }

        [Fact]
        public void QueuedBCDIsSentAcknowledgedResentWhenNotTakenAndDeleted()
        {
            DBComponent objDBComponent = new DBComponent();
            new BCDCommandBuilder().ChangeSetPoint(1, 0, 75, 4);
            int intBCDMasterKey = ids(objDBComponent.GetBwdChannelData().Tables[0], "ID").Single();

            // UpdateBwdChannelData on the row's ID takes the row off the queue before any
            // acknowledgement arrives.
            Assert.True(objDBComponent.UpdateBwdChannelData(intBCDMasterKey));
            Assert.Empty(Queued("ID"));
            Assert.True(objDBComponent.UpdateBCDACKStatus(1, 2, 0));
            // The acknowledgement sets status 1020 and SentStatusFlag 1, and writes an ACK row
            // modified by "USB Reader Via BCD".
            Assert.Equal(new[] { "1020 1" }, Query("SELECT StatusID, SentStatusFlag FROM PELVORIA_BwdChannelData"));
            Assert.Equal(new[] { "1 2 0 USB Reader Via BCD" }, Query("SELECT ACKFlag, NoOfAttempts, BCDAlarmFlag, ModifiedBy FROM PELVORIA_BCDACKStatus"));

            // Ten minutes back makes the row older than the 5 passed in the next call.
            Query("UPDATE PELVORIA_BwdChannelData SET ModifiedTime = NOW() - INTERVAL 10 MINUTE");
            Assert.True(objDBComponent.FindAndResendBCD(5, 1));
            // The resend puts the same row back on the queue, with status 1015 and its set point
            // 75 unchanged.
            Assert.Equal(new[] { intBCDMasterKey + " 1015 75" }, Queued("ID StatusID Param1"));

            Assert.True(objDBComponent.UpdateBCDStatusToDeleted());
            Assert.Empty(Queued("ID"));
            // Deleting takes every queued row off the queue and leaves it at status 1030.
            Assert.Equal(new[] { "1030" }, Query("SELECT StatusID FROM PELVORIA_BwdChannelData"));
        }

        [Fact]
        public void FindAndResendBCDTakesOnlyNodesLatestSetPointSentLongerAgoAndOffByMoreThanTolerance()
        {
            BCDCommandBuilder objBuilder = new BCDCommandBuilder();
            objBuilder.ChangeSetPoint(1, 0, 80, 4);
            objBuilder.ChangeSetPoint(1, 0, 71, 4);
            objBuilder.ChangeSetPoint(2, 0, 75, 4);
            objBuilder.ChangeSetPoint(3, 0, 75, 4);
            Query("UPDATE PELVORIA_BwdChannelData SET StatusID = 1010, ModifiedTime = NOW() - INTERVAL 10 MINUTE");
            Query("UPDATE PELVORIA_BwdChannelData SET ModifiedTime = NOW() WHERE NodeID = 3");
            Query("UPDATE PELVORIA_FwdChannelData SET SetTemp = 70");

            // Node 1's latest set point, 71, is off the reported 70 by 1, which is not more than
            // the tolerance of 1, and its earlier 80 is not considered. Node 3 was stamped just
            // now, so it was not sent longer ago than 5. Only node 2, at 75 against 70, is resent.
            Assert.True(new DBComponent().FindAndResendBCD(5, 1));
            Assert.Equal(new[] { "2 75" }, Queued("NodeID Param1"));
        }

        [Fact]
        public void CheckAndUpdateTimeSyncConfigSaysSyncIsDueUntilRecordedAndAgainAfterInterval()
        {
            DBComponent objDBComponent = new DBComponent();
            Assert.True(objDBComponent.CheckAndUpdateTimeSyncConfig(0));
            // The argument 1 records the sync. Checks with 0 say the sync is due before that call
            // and not due after it.
            Assert.True(objDBComponent.CheckAndUpdateTimeSyncConfig(1));
            Assert.False(objDBComponent.CheckAndUpdateTimeSyncConfig(0));
            Query("UPDATE PELVORIA_TimeSyncConfig SET LastSyncTime = NOW() - INTERVAL 1441 MINUTE");
            // Setting LastSyncTime 1441 minutes back, just over a day, makes the sync due again.
            Assert.True(objDBComponent.CheckAndUpdateTimeSyncConfig(0));
        }

        [Fact]
        public void InsertFwdChannelRawdataStoresPacketAtGivenTimeOrNow()
        {
            DBComponent objDBComponent = new DBComponent();
            Assert.True(objDBComponent.InsertFwdChannelRawdata("0A0B"));
            Assert.True(objDBComponent.InsertFwdChannelRawdata("0C0D", new DateTime(2026, 1, 2, 3, 4, 5)));
            // Each comparison column comes back as 1 or 0. The packet stored without a time has a
            // CreatedTime within the last minute, and the other has exactly the given time.
            Assert.Equal(new[] { "0A0B 1 0", "0C0D 0 1" }, Query("SELECT Rawdata, CreatedTime > NOW() - INTERVAL 1 MINUTE, " +
                "CreatedTime = '2026-01-02 03:04:05' FROM PELVORIA_FwdChannelRawData ORDER BY ID"));
        }

        [Fact]
        public void NodeAndGroupDetailsOfHubsNetwork()
        {
            // Node 5, in network 2, is added to group 1.
            Query("INSERT INTO PELVORIA_Nodes (ID, NodeName, NetworkID) VALUES (5, 'Other', 2); INSERT INTO PELVORIA_NodeGroupDetails VALUES (1, 5)");
            DBComponent objDBComponent = new DBComponent();
            // Asked for group 1, the details leave node 5 out.
            Assert.Equal(new[] { 1, 2, 3 }, ids(objDBComponent.GetNodeGroupDetails(1).Tables[0], "NodeID"));
            // Asked without a group, the details include node 5.
            Assert.Equal(new[] { 1, 2, 3, 5 }, ids(objDBComponent.GetNodeGroupDetails().Tables[0], "NodeID"));
            // Node 4 has no routing row.
            Assert.Equal(new[] { 1, 2, 3 }, ids(objDBComponent.GetNodesRoutingInfo().Tables[0], "OrginatorID"));

            DataRow drNode = objDBComponent.GetNodeDetails(2).Tables[0].Rows[0];
            Assert.Equal(("Office", true), ((string)drNode["NodeName"], (bool)drNode["IsDeadband"]));
            Assert.Equal(new[] { "1 1", "2 0", "3 2" }, objDBComponent.GetNodeDetailsAndOccState(1).Tables[0].Select("", "NodeID")
                .Select(dr => dr["NodeID"] + " " + dr["OccState"]).ToArray());
            // There is one row per node, 1 to 5. Nodes without a set temperature show an empty
            // SetTemp, since DBNull joins as an empty string.
            Assert.Equal(new[] { "1 70", "2 68", "3 ", "4 ", "5 " }, objDBComponent.GetNodeCurrentSetpointForAllNodes().Rows.Cast<DataRow>()
                .Select(dr => dr["NodeID"] + " " + dr["SetTemp"]).ToArray());
        }

        [Fact]
        public void ProfileQueueGivesOpenRowsUntilCompleted()
        {
            // Queues one profile for node 1 and one for group 1.
            Query("INSERT INTO PELVORIA_ProfileQueue (NodeID, NodeGroupID, SetPoint, DBSpan) VALUES (1, 0, 68, 4), (0, 1, 72, 4)");
            DBComponent objDBComponent = new DBComponent();
            int[] intProfileIDs = ids(objDBComponent.GetProfileQueueData().Tables[0], "ID");
            Assert.Equal(2, intProfileIDs.Length);

            // Completing the first profile leaves only the second open.
            Assert.True(objDBComponent.UpdateProfileQueueStatus(intProfileIDs[0], true));
            Assert.Equal(new[] { intProfileIDs[1] }, ids(objDBComponent.GetProfileQueueData().Tables[0], "ID"));
        }

        [Fact]
        public void ExecuteToDQueuesGroupSetPointOnceADay()
        {
            Query("UPDATE PELVORIA_NodeGroupSetPoint SET IsToDEnabled = 1, ToDTime = '00:00'");
            // Group 1 is due from midnight. In the expected result, groups 2 and 3, added here,
            // queue nothing.
            Query("INSERT INTO PELVORIA_NodeGroupSetPoint VALUES (2, 65, 4, 1, '23:59:59', NULL), (3, 66, 4, 0, '00:00', NULL)");
            DBComponent objDBComponent = new DBComponent();
            Assert.True(objDBComponent.ExecuteToD());
            Assert.True(objDBComponent.ExecuteToD());
            DataTable dtCurrentSetpoint = objDBComponent.GetNodeCurrentSetpoint();
            // Two runs queue group 1's set point 70 with DBSpan 4 only once, with NodeID 0 for a
            // group send.
            Assert.Equal(new[] { "0 1 70 4" }, dtCurrentSetpoint.Rows.Cast<DataRow>()
                .Select(dr => string.Join(" ", dr["NodeID"], dr["NodeGroupID"], dr["SetPoint"], dr["DBSpan"])).ToArray());

            Assert.True(objDBComponent.UpdateNodeCurrentSetPointStatus(ids(dtCurrentSetpoint, "ID")[0], true));
            Assert.True(objDBComponent.UpdateGroupToDStatus(1));
            // Once the set point is marked done and group 1's ToD status is updated, a further run
            // queues nothing.
            Assert.True(objDBComponent.ExecuteToD());
            Assert.Equal(0, objDBComponent.GetNodeCurrentSetpoint().Rows.Count);
        }

        [Fact]
        public void GetNodesForAmbOffsetCmdGivesNodesReportingAnotherOffset()
        {
            // Of the sample nodes, only node 3 is expected.
            Assert.Equal(new[] { 3 }, ids(new DBComponent().GetNodesForAmbOffsetCmd().Tables[0], "NodeID"));
        }

        [Fact]
        public void FindAndUpdateDefectiveNodeMarksNodesWithoutRecentProcessedRow()
        {
            Query("UPDATE PELVORIA_FwdChannelData SET CreatedTime = NOW() - INTERVAL 2 HOUR WHERE OrginatorID = 1");
            Query("UPDATE PELVORIA_Nodes SET IsDefective = 1 WHERE ID = 2");
            // Node 1's forward rows are two hours old, past the 60 passed in, and node 4 has none,
            // so both are marked. Node 2 has a recent row, so its mark is cleared.
            Assert.True(new DBComponent().FindAndUpdateDefectiveNode(60));
            Assert.Equal(new[] { "1 True", "2 False", "3 False", "4 True" }, Query("SELECT ID, IsDefective FROM PELVORIA_Nodes ORDER BY ID"));
        }

        [Fact]
        public void MoveTransDataToHistoryMovesOldestFinishedBCDsAndRawPackets()
        {
            BCDCommandBuilder objBuilder = new BCDCommandBuilder();
            objBuilder.ChangeKeypadLock(1, 0, true);
            objBuilder.ChangeKeypadLock(2, 0, true);
            objBuilder.ChangeKeypadLock(3, 0, true);
            // Nodes 2 and 3 get status 1020, while node 1 stays open.
            Query("UPDATE PELVORIA_BwdChannelData SET StatusID = 1020 WHERE NodeID > 1");
            DBComponent objDBComponent = new DBComponent();
            objDBComponent.InsertFwdChannelRawdata("01");
            objDBComponent.InsertFwdChannelRawdata("02");

            // Moving with 1 takes only the oldest finished BCD, node 2's, and the oldest raw
            // packet. Node 1 stays because it is still open, and node 3 stays as the second
            // finished row.
            Assert.True(objDBComponent.MoveTransDataToHistory(1));
            Assert.Equal(new[] { "2" }, Query("SELECT NodeID FROM PELVORIA_BwdChannelDataHistory"));
            Assert.Equal(new[] { "1", "3" }, Query("SELECT NodeID FROM PELVORIA_BwdChannelData ORDER BY ID"));
            Assert.Equal(new[] { "01" }, Query("SELECT Rawdata FROM PELVORIA_FwdChannelRawDataHistory"));
            Assert.Equal(new[] { "02" }, Query("SELECT Rawdata FROM PELVORIA_FwdChannelRawData"));
        }
    }
}
