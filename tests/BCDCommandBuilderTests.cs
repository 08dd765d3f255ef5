/*
 * Runs each BCDCommandBuilder command against the sample hub and checks the BCD rows it queues,
 * read back through Queued in queue order. Every test starts from a freshly loaded hub, so the
 * expected rows come from the commands alone, plus any rows the test changes with Query. The hub's
 * NetworkID 16, the node set temperatures, the routing and the versions checked below all come
 * from that sample data.
 */
using System;
using System.Globalization;
using Xunit;

namespace DorraTia.Tests
{
    /// <summary>
    /// The commands, as a calling service runs them: sample hub nodes 1 to 3 in group 1, node 2 IsDeadband,
    /// node 4 without a route
    /// </summary>
    public class BCDCommandBuilderTests : HubDatabaseTest
    {
        /// <summary>
        /// Most tests compare these columns, so each queued row becomes one string such as "1 8 1 0
        /// 0".
        /// </summary>
        private const string Params = "NodeID Command Param1 Param2 Param3";

        [Fact]
        public void ChangeSetPointToGroupMasksDBSpanOfNodesWithoutDeadband()
        {
            Assert.True(new BCDCommandBuilder().ChangeSetPoint(0, 1, 70, 4));
            // The group send queues one row per node of group 1. Nodes 1 and 3 get Param2 96. Node
            // 2, which IsDeadband, gets 100, the same value every single-node send in these tests
            // queues.
            Assert.Equal(new[] { "1 1 70 96 0", "2 1 70 100 0", "3 1 70 96 0" }, Queued(Params));
        }

        [Fact]
        public void ChangeSetPointToNodeHoldsSetPointTo55To85()
        {
            BCDCommandBuilder objBuilder = new BCDCommandBuilder();
            Assert.True(objBuilder.ChangeSetPoint(1, 0, 90, 4));
            Assert.True(objBuilder.ChangeSetPoint(1, 0, 50, 4));
            // 90 is held to 85 and 50 to 55, and Param1 carries the held value.
            Assert.Equal(new[] { "1 1 85 100 0", "1 1 55 100 0" }, Queued(Params));
        }

        [Fact]
        public void DeltaSetPointAddsToNodeSetTempOr72WhenUnknown()
        {
            BCDCommandBuilder objBuilder = new BCDCommandBuilder { DeltaSetpointFlag = true };
            Assert.True(objBuilder.ChangeSetPoint(1, 0, 2, 4));
            Assert.True(objBuilder.ChangeSetPoint(3, 0, -3, 4));
            // With DeltaSetpointFlag the value is added to the node's current set temperature.
            // Node 1 has 70 in the sample data, so 70 + 2 = 72. Node 3 has none, so 72 - 3 = 69.
            Assert.Equal(new[] { "1 1 72 100 0", "3 1 69 100 0" }, Queued(Params));
        }

        [Fact]
        public void ChangeOccStateToGroupSkipsNodesWithOccStateZero()
        {
            BCDCommandBuilder objBuilder = new BCDCommandBuilder();
            Assert.True(objBuilder.ChangeOccState(0, 1));
            Assert.True(objBuilder.ChangeOccState(2, 0));
            // Node 2 has OccState 0, so the group send queues only nodes 1 and 3. The later send
            // to node 2 alone still queues it, which gives the order 1, 3, 2.
            Assert.Equal(new[] { "1 1 72 63 64", "3 1 72 63 64", "2 1 72 63 64" }, Queued(Params));
        }

        [Fact]
        public void ChangeKeypadLock()
        {
            BCDCommandBuilder objBuilder = new BCDCommandBuilder();
            Assert.True(objBuilder.ChangeKeypadLock(1, 0, true));
            Assert.True(objBuilder.ChangeKeypadLock(3, 0, false));
            // Command 8 carries the lock state in Param1 as 1 or 0.
            Assert.Equal(new[] { "1 8 1 0 0", "3 8 0 0 0" }, Queued(Params));
        }

        [Fact]
        public void ChangeSetPointLimitGivesHybridDeadbandValuesToDeadbandNodes()
        {
            BCDCommandBuilder objBuilder = new BCDCommandBuilder();
            Assert.True(objBuilder.ChangeSetPointLimit(0, 1, 60, 80, 3, 5));
            Assert.True(objBuilder.ChangeSetPointLimit(2, 0, 62, 78));
            Assert.True(objBuilder.ChangeSetPointLimit(0, 1, 61, 79));
            // When the hybrid deadband values 3 and 5 are given, the IsDeadband node 2 gets them
            // in place of 60 and 80. Without them, node 2 gets the plain limits, whether it is
            // sent alone or within the group.
            Assert.Equal(new[] { "1 9 60 80 0", "2 9 3 5 0", "3 9 60 80 0", "2 9 62 78 0", "1 9 61 79 0", "2 9 61 79 0",
                "3 9 61 79 0" }, Queued(Params));
        }

        [Fact]
        public void ChangeOffsetTempSendsNegativeOffsetAsHexDigitsWithSignBit()
        {
            BCDCommandBuilder objBuilder = new BCDCommandBuilder();
            Assert.True(objBuilder.ChangeOffsetTemp(1, 0, -3));
            Assert.True(objBuilder.ChangeOffsetTemp(1, 0, -12));
            Assert.True(objBuilder.ChangeOffsetTemp(1, 0, 4));
            // -3 becomes 0x80 + 3 = 131. -12 is sent as the hex digits 12, giving 0x80 + 0x12 =
            // 146. A positive 4 stays 4.
            Assert.Equal(new[] { "1 10 131 0 0", "1 10 146 0 0", "1 10 4 0 0" }, Queued(Params));
        }

        [Fact]
        public void SendBCDCommandTakesTheParamsOfItsCommand()
        {
            BCDCommandBuilder objBuilder = new BCDCommandBuilder
            {
                Param1 = 1, Param2 = 2, Param3 = 3, Param4 = 4, Param5 = 5, Param6 = 6, Param7 = 7, Priority = 3, CreatedBy = "Test"
            };
            Assert.True(objBuilder.SendBCDCommand(1, 0, 11));
            Assert.True(objBuilder.SendBCDCommand(1, 0, 12));
            Assert.True(objBuilder.SendBCDCommand(1, 0, 20));
            // Command 11 keeps Param1 and Param2, 12 keeps none and 20 keeps all seven. Priority
            // and CreatedBy go with every command.
            Assert.Equal(new[] { "11 1 2 0 0 0 0 0 3 Test", "12 1 0 0 0 0 0 0 3 Test", "20 1 2 3 4 5 6 7 3 Test" },
                Queued("Command Param1 Param2 Param3 Param4 Param5 Param6 Param7 Priority CreatedBy"));
        }

        [Fact]
        public void GetNodeInfoGivesRoutingOfProcessedRowAndNoneForUnroutedNode()
        {
            BCDCommandBuilder objBuilder = new BCDCommandBuilder();
            BwdChannelData objNode = objBuilder.GetNodeInfo(3);
            // Node 3's routing, as the sample data holds it.
            Assert.Equal((3, (short)3, (short)16, (short)10, (short)106, (short)17, "0002"),
                (objNode.NodeID, objNode.HopCount, objNode.NetworkID, objNode.MsgType, objNode.HopCntAndMsgType, objNode.MsgLength, objNode.RoutingInfo));
            // Node 4 has no route, so GetNodeInfo gives an empty BwdChannelData with NodeID 0.
            Assert.Equal(0, objBuilder.GetNodeInfo(4).NodeID);

            Assert.False(objBuilder.ChangeKeypadLock(4, 0, true));
            // A command to that node returns false, sets ErrorMessage with the node number written
            // as four digits and queues nothing.
            Assert.Equal("No Routing Information for Node 0004", objBuilder.ErrorMessage);
            Assert.Empty(Queued(Params));
        }

        [Fact]
        public void UpdateTimeSyncQueuesVeryHighPriorityAndRecordsSyncUnlessFromUSBReader()
        {
            BCDCommandBuilder objBuilder = new BCDCommandBuilder();
            Assert.True(objBuilder.UpdateTimeSync(new BwdChannelData { NetworkID = 16, Param1 = 0x30 }, true));
            // When the second argument is true, the sync is not recorded, so the check still says
            // it is due.
            Assert.True(new DBComponent().CheckAndUpdateTimeSyncConfig(0));
            Assert.True(objBuilder.UpdateTimeSync(new BwdChannelData { NetworkID = 16, Param1 = 0x31 }, false));
            // When the second argument is false, the sync is recorded, so the check now says it is
            // not due.
            Assert.False(new DBComponent().CheckAndUpdateTimeSyncConfig(0));
            Assert.Equal(new[] { "6 5 10 16 48", "6 5 10 16 49" }, Queued("Command Priority HopCntAndMsgType NetworkID Param1"));
            // With the queue table renamed away, the insert fails, so UpdateTimeSync returns false
            // and keeps the database error. The finally block renames the table back even when the
            // assert fails.
            Query("RENAME TABLE PELVORIA_BwdChannelData TO PELVORIA_BwdChannelDataOff");
            try
            {
                Assert.False(objBuilder.UpdateTimeSync(new BwdChannelData { NetworkID = 16 }, false));
            }
            finally
            {
                Query("RENAME TABLE PELVORIA_BwdChannelDataOff TO PELVORIA_BwdChannelData");
            }
            // The message is compared in lower case because the database may not keep the case of
            // the table name.
            Assert.Contains("pelvoria_bwdchanneldata", objBuilder.ErrorMessage.ToLower());
        }

        [Fact]
        public void CreateTimeSyncPacketQueuesTodaysTimeAndRecordsSync()
        {
            new BCDCommandBuilder().CreateTimeSyncPacket();
            DateTime dtNow = DateTime.Now;
            // Param4 is today's day of the month read as hex digits, so the 25th gives 0x25 = 37.
            // Param7 is DayOfWeek, with Sunday as 0. The sync is recorded too, so the following
            // check is false.
            Assert.Equal(new[] { "0 6 5 16 " + int.Parse(dtNow.ToString("dd"), NumberStyles.HexNumber) + " " + (int)dtNow.DayOfWeek },
                Queued("NodeID Command Priority NetworkID Param4 Param7"));
            Assert.False(new DBComponent().CheckAndUpdateTimeSyncConfig(0));
        }

        [Fact]
        public void BCDIdAndBCDMasterKeyNameTheQueuedRowAndBCDIdRollsOverAfter255()
        {
            // A row with BCDID 255 makes the next BCD roll over to 1. With status 1030, that row
            // itself is not in the queue.
            Query("INSERT INTO PELVORIA_BwdChannelData (BCDID, StatusID) VALUES (255, 1030)");
            BCDCommandBuilder objBuilder = new BCDCommandBuilder();
            Assert.True(objBuilder.ChangeKeypadLock(1, 0, true));
            Assert.Equal(1, objBuilder.BCDId);
            // BCDMasterKey is the ID of the queued row.
            Assert.Equal(new[] { objBuilder.BCDMasterKey + " 1" }, Queued("ID BCDID"));
            Assert.True(new DBComponent().UpdateBwdChannelData(objBuilder.BCDMasterKey));
            // Passing that key to UpdateBwdChannelData takes the row off the queue.
            Assert.Empty(Queued("ID"));
        }

        [Fact]
        public void IsBCDExistCountsNodesOpenBCDs()
        {
            BCDCommandBuilder objBuilder = new BCDCommandBuilder();
            objBuilder.ChangeKeypadLock(1, 0, true);
            objBuilder.ChangeOffsetTemp(1, 0, 2);
            objBuilder.ChangeOffsetTemp(2, 0, 2);
            // Node 1 has commands 8 and 10 open. Node 2's only row is moved to status 1020, after
            // which it is no longer counted.
            Query("UPDATE PELVORIA_BwdChannelData SET StatusID = 1020 WHERE NodeID = 2");
            Assert.Equal(2, objBuilder.IsBCDExist(1));
            Assert.True(objBuilder.IsBCDExist(1, 8));
            Assert.False(objBuilder.IsBCDExist(1, 9));
            Assert.Equal(0, objBuilder.IsBCDExist(2));
        }

        [Fact]
        public void GetNetworkIDReadsHub()
        {
            Query("UPDATE PELVORIA_Hub SET ID = 7");
            // GetNetworkID reads the hub's ID, here set to 7 just before.
            Assert.Equal(7, new BCDCommandBuilder().GetNetworkID());
        }

        [Fact]
        public void GetNodeAndRepeaterVersions()
        {
            BCDCommandBuilder objBuilder = new BCDCommandBuilder();
            Assert.True(objBuilder.GetNodeAndRepeaterVersion(out int intNodeVersion, out int intRepeaterVersion));
            Assert.True(objBuilder.GetNodeAndRepeaterToDVersion(out int intNodeToDVersion, out int intRepeaterToDVersion));
            Assert.Equal((3, 2, 5, 4), (intNodeVersion, intRepeaterVersion, intNodeToDVersion, intRepeaterToDVersion));
        }
    }
}
