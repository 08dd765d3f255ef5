using System;
using System.Linq;
using System.Data;

namespace DorraTia
{
    /// <summary>
    /// Combines all the commands which is required to generate the 
    /// Back Channel Data required to send the backchannel data 
    /// to Nodes
    /// </summary>
    public class BCDCommandBuilder
    {
        #region Private Fields

        Common objCommon = new Common();
        /// <summary>
        /// Database Component to generate the data for back channel data and
        /// update the data back 
        /// </summary>
        DBComponent objDBComponent = new DBComponent();

        /// <summary>
        /// Error Message which is required to summary or report
        /// </summary>
        string strErrorMessage = "";

        private const short BufferOutSize = 32;

        /// <summary>
        /// Backchannel Data ID Used to check and update the status of BCD
        /// </summary>
        private const short constBCDIdIndex = 14;


        #region BCD Command Types

        /// <summary>
        /// Set temperature command
        /// </summary>
        private const byte constSetTemp = 1;

        /// <summary>
        /// Time Sync command
        /// </summary>
        private const byte constTimeSync = 6;

        /// <summary>
        /// Keypad lock command
        /// </summary>
        private const byte constKeypadLock = 8;


        /// <summary>
        /// Temperature Setpoint limit command
        /// </summary>
        private const byte constSettempLimits = 9;

        /// <summary>
        /// Temperature Offset command
        /// </summary>
        private const byte constTempOffset = 10;
        #endregion

        /// <summary>
        /// Flag to indicate the type of priority required for sending BCD
        /// Very High = 5, High = 4, Medium = 3, Normal = 2, Low = 1
        /// Default Priority will be the Low(1)
        /// </summary>
        private enum PriorityFlag
        {
            VeryHigh = 5,
            High = 4,
            Medium = 3,
            Normal = 2,
            Low = 1
        }


        /// <summary>
        /// Stays Low (1) until Priority is set. It then applies to every later command from this
        /// instance.
        /// </summary>
        short intPriority = Convert.ToInt16(PriorityFlag.Low);

        string strCreatedBy = "";

        /// <summary>
        /// Filled lazily on the first send or GetNodeInfo call, and never refreshed afterwards.
        /// </summary>
        DataSet dsNodesRoutingInfo = null;

        /// <summary>
        /// Master Key to refer in DB
        /// </summary>
        int intBCDMasterKey = 0;

        /// <summary>
        /// BCD ID which is generated during the process of sending BCD
        /// </summary>
        short intBCDId;


        /// <summary>
        /// Parameters Which is required to generate BCD
        /// </summary>
        short intparam1 = 0, intparam2 = 0, intparam3 = 0, intparam4 = 0, intparam5 = 0, intparam6 = 0, intparam7 = 0;

        /// <summary>
        /// DB Parameters are used for calculation purpose 
        /// </summary>
        short DBintparam1, DBintparam2, DBintparam3;
        
        /// <summary>
        /// The second reference value is set only by the ChangeSetPointLimit overloads.
        /// </summary>
        short intparam1Reference, intparam2Reference;

        private bool blnDeltaSetpointFlag = false;

        /// <summary>
        /// Copied from DBParam1 at the start of a delta set temp send.
        /// </summary>
        private int intDeltaSetpoint = 0; 
        #endregion

        #region Properties

        /// <summary>
        /// Error Message
        /// </summary>
        public string ErrorMessage
        {
            get { return strErrorMessage; }
        }

        /// <summary>
        /// Retrives the generated BCD Master Key after calling SendBCDCommand Function
        /// </summary>
        public int BCDMasterKey
        {
            get { return intBCDMasterKey; }
        }

        /// <summary>
        /// Retrives the generated BCDId after calling SendBCDCommand Function
        /// </summary>
        public int BCDId
        {
            get { return intBCDId; }
        }

        /// <summary>
        /// Priority of the BCD Command
        /// </summary>
        public short Priority
        {
            get { return intPriority; }
            set { intPriority = value; }
        }

        /// <summary>
        /// Write-only. It stores the set point used by group nodes that are not flagged IsDeadband.
        /// </summary>
        public short ReferenceParam1
        {
            set { intparam1Reference = value; }
        }
        /// <summary>
        /// Database Parameter 1 which is used for deadband calculation 
        /// Set Point Offset
        /// </summary>
        public short DBParam1
        {
            set { DBintparam1 = value; }
        }


        /// <summary>
        /// Database Parameter 2 which is used for deadband calculation 
        /// Deadband
        /// </summary>
        public short DBParam2
        {
            set { DBintparam2 = value; }
        }


        /// <summary>
        /// Database Parameter 3 which is used for deadband calculation
        /// Span
        /// </summary>
        public short DBParam3
        {
            set { DBintparam3 = value; }
        }

        /// <summary>
        /// Parameter 1 of the Back Channel Data
        /// </summary>
        public short Param1
        {
            set { intparam1 = value; }
        }

        /// <summary>
        /// Parameter 2 of the Back Channel Data
        /// </summary>
        public short Param2
        {
            set { intparam2 = value; }
        }

        /// <summary>
        /// Parameter 3 of the Back Channel Data
        /// </summary>
        public short Param3
        {
            set { intparam3 = value; }
        }

        /// <summary>
        /// Parameter 4 of the Back Channel Data
        /// </summary>
        public short Param4
        {
            set { intparam4 = value; }
        }

        /// <summary>
        /// Parameter 5 of the Back Channel Data
        /// </summary>
        public short Param5
        {
            set { intparam5 = value; }
        }

        /// <summary>
        /// Parameter 6 of the Back Channel Data
        /// </summary>
        public short Param6
        {
            set { intparam6 = value; }
        }

        /// <summary>
        /// Parameter 7 of the Back Channel Data
        /// </summary>
        public short Param7
        {
            set { intparam7 = value; }
        }

        /// <summary>
        /// Property to handle the delta setpoint calculation flag
        /// </summary>
        public bool DeltaSetpointFlag
        {
          set { blnDeltaSetpointFlag = value; }
        }

        /// <summary>
        /// Created By field value for inserting into the Database
        /// </summary>
        public string CreatedBy
        {
            get { return strCreatedBy; }
            set { strCreatedBy = value; }
        }
        #endregion

        #region User Defined Functions

        

        /// <summary>
        /// Function to Send BCD Command to Node or Nodegroup
        /// </summary>
        /// <param name="NodeID">Node ID to send BCD Command</param>
        /// <param name="NodeGroupID">Node group ID to send BCD Commands</param>
        /// <param name="Command">"BCD Command to Send"</param>
        /// <returns>True when the command successfully inserted into DB False otherwise</returns>
        /// <remarks>
        /// when the node id is zero only the Node group id will be considered to
        /// send the back channel data
        /// otherwise node id will be used to send back channel data
        /// </remarks>
        public bool SendBCDCommand(int NodeID, int NodeGroupID, int Command)
        {
            #region Declare Local Variables

            int intNodeID = NodeID;
            bool blnReturnValue = false;
            DataTable dtNodeCurrentSetpoint = new DataTable();

            #endregion


            if (dsNodesRoutingInfo == null)
            {
                objCommon.DebugLog("Trying to get node's routing information from DB");
                dsNodesRoutingInfo = objDBComponent.GetNodesRoutingInfo();
                objCommon.DebugLog("Successfully got the routing information");
            }
            Boolean blnNodeDBFlag = false;

            if (blnDeltaSetpointFlag & Command == constSetTemp)
            {
                // The current setpoints are fetched only when a delta set temp is requested.
                // Otherwise the table stays empty and getNodeDeltaTemp is never called.
                dtNodeCurrentSetpoint = objDBComponent.GetNodeCurrentSetpointForAllNodes();
                // The delta is taken from DBParam1. ChangeSetPoint fills this with its Setpoint
                // argument, so in delta mode that argument acts as an offset.
                intDeltaSetpoint = DBintparam1;
            }

            if (intNodeID == 0)                  //For Node Group
            {
                DataSet dsNodeGroup = objDBComponent.GetNodeGroupDetails(NodeGroupID);

                objCommon.DebugLog("Node Group ID : " + NodeGroupID.ToString());
                objCommon.DebugLog("Node Count:" + dsNodeGroup.Tables[0].Rows.Count);
                objCommon.DebugLog("------Start Updating the set temp to Node------");

                foreach (DataRow drNode in dsNodeGroup.Tables[0].Rows)
                {
                    intNodeID =Int32.Parse(drNode["NodeID"].ToString());
                    objCommon.DebugLog("Node ID:" + intNodeID.ToString());

                    if (drNode["IsDeadband"] != DBNull.Value)
                    {
                        blnNodeDBFlag = Boolean.Parse(drNode["IsDeadband"].ToString());
                    }
                    else
                    {
                        blnNodeDBFlag = false;
                    }
                    if (Command == constSetTemp)
                    {
                        if (blnNodeDBFlag)
                        {
                            intparam1 = DBintparam1;
                            intparam2 = DBintparam2;
                            intparam3 = DBintparam3;
                        }
                        else
                        {
                            intparam1 = intparam1Reference;
                            // Masking with 224 (0xE0) keeps the top three bits and clears the low
                            // five span bits. With ChangeSetPoint and DBSpan 4, 100 becomes 96.
                            intparam2 = ParseInt16(DBintparam2 & 224);
                            intparam3 = 0;
                        }
                         if (blnDeltaSetpointFlag)
                        {
                            // Delta mode overrides both branches above. The node's stored setpoint
                            // plus the delta replaces Param1.
                            intparam1 = getNodeDeltaTemp(dtNodeCurrentSetpoint, intNodeID);
                        }
                       
                    }
                    if (Command == constSettempLimits)
                    {

                        if (blnNodeDBFlag)
                        {
                            intparam1 = DBintparam1;
                            intparam2 = DBintparam2;
                        }
                        else
                        {
                            intparam1 = intparam1Reference;
                            intparam2 = intparam2Reference;
                        }
                    }
                    

                    // Returns true if at least one node in the group succeeds. An empty group, or
                    // one where every node fails, returns false.
                    if (sendBCDCommandToNode(intNodeID, Command))
                    {
                        blnReturnValue = true;
                        objCommon.DebugLog("Successfully updated the set point");
                    }
                    else
                    {
                        objCommon.ErrorLog("Failed to change the set point for node:" + intNodeID.ToString());
                    }
                }
                objCommon.DebugLog("------Completed Updating the set temp to Node------");

            }
            else if (intNodeID != 0)        //For Individual Node
            {
                // For a single node, the IsDeadband column is not read. Set temp always uses the
                // DB parameters.
                if (Command == constSetTemp)
                {
                    intparam1 = DBintparam1;
                    intparam2 = DBintparam2;
                    intparam3 = DBintparam3;

                    if (blnDeltaSetpointFlag)
                    {
                        intparam1 = getNodeDeltaTemp(dtNodeCurrentSetpoint, intNodeID);
                    }
                }
                if (Command == constSettempLimits)
                {

                    // For a single node, set point limits always use the reference values. The
                    // hybrid deadband values are not used here.
                    intparam1 = intparam1Reference;
                    intparam2 = intparam2Reference;



                }

                blnReturnValue = sendBCDCommandToNode(intNodeID, Command);

            }

            return blnReturnValue;

        }
        /// <summary>
        /// This function will give the node delta temperature setpoint which is either higher or lower (subtuction or addition) respectively 
        /// than the node current temperature setpoint and set in the currentry running node.
        /// </summary>
        /// <param name="dtNodeCurrentSetpoint"></param>
        /// <param name="intNodeID"></param>
        /// <returns></returns>
        private Int16 getNodeDeltaTemp(DataTable dtNodeCurrentSetpoint, int intNodeID)
        {
            int intNodeDeltaTemp = 0;
            DataView dvTotalNode = dtNodeCurrentSetpoint.DefaultView;
            dvTotalNode.RowFilter = String.Format("NodeID={0}", intNodeID);


            if (dvTotalNode.Count > 0 && (dvTotalNode[0]["SetTemp"] != DBNull.Value))
            {
                    // The offset is added to the node's stored SetTemp: delta -2 on a stored 70
                    // gives 68. A SetTemp that is not an integer parses as 0, leaving only the
                    // delta.
                    intNodeDeltaTemp = ParseInt16(intDeltaSetpoint + ParseInt16(dvTotalNode[0]["SetTemp"].ToString()));
            }
            else
            {
                // When there is no row or SetTemp is null, 72 is used as the base: delta 3 gives
                // 75.
                intNodeDeltaTemp = ParseInt16(intDeltaSetpoint + 72);
            }

            return ParseInt16(intNodeDeltaTemp);
            
        }
        /// <summary>
        /// Sends backchannel commands to nodes
        /// </summary>
        /// <param name="NodeID"></param>
        /// <param name="Command"></param>
        /// <returns></returns>
        private bool sendBCDCommandToNode(int NodeID, int Command)
        {
                BwdChannelData objBwdChannelData = GetNodeInfo(NodeID);

                if (objBwdChannelData.NodeID == 0)
                {
                    // The node is shown as four hex digits: 300 appears as "012C".
                    strErrorMessage = "No Routing Information for Node " + string.Format("{0:X4}", NodeID);
                    objCommon.ErrorLog(strErrorMessage);
                    return false;
                }

                // Convert.ToByte throws OverflowException for a negative command or one above 255.
                objBwdChannelData.Command = Convert.ToByte(Command);

                switch (Command)
                {
                    case constSetTemp:
                        objBwdChannelData.Param1 = intparam1;
                        objBwdChannelData.Param2 = intparam2;
                        objBwdChannelData.Param3 = intparam3;

                        //309 checks for the boundary condition where set temp 
                        //value has come as invalid as the computation for occupancy
                        //state.
                        if (intparam1 < 55)
                            objBwdChannelData.Param1 = 55;
                        // The clamp changes only the outgoing Param1. The intparam1 field keeps
                        // the unclamped value, so 90 is sent as 85 and 40 is sent as 55.
                        if (intparam1 > 85)
                            objBwdChannelData.Param1 = 85;
                        break;

                    case constKeypadLock:
                        objBwdChannelData.Param1 = intparam1;
                        break;
                    case constSettempLimits:
                        objBwdChannelData.Param1 = intparam1;
                        objBwdChannelData.Param2 = intparam2;
                        break;

                    case constTempOffset:
                        objBwdChannelData.Param1 = intparam1;
                        break;
                    case 11:
                        objBwdChannelData.Param1 = intparam1;
                        objBwdChannelData.Param2 = intparam2;
                        break;
                    case 12:
                        objBwdChannelData.Param1 = intparam1;
                        break;
                    // Unlisted commands copy all seven fields. Any field not set since an earlier
                    // call is sent with that earlier value, because the parameters are instance
                    // state.
                    default:
                        objBwdChannelData.Param1 = intparam1;
                        objBwdChannelData.Param2 = intparam2;
                        objBwdChannelData.Param3 = intparam3;
                        objBwdChannelData.Param4 = intparam4;
                        objBwdChannelData.Param5 = intparam5;
                        objBwdChannelData.Param6 = intparam6;
                        objBwdChannelData.Param7 = intparam7;
                        break;


                }
                objBwdChannelData.Priority = intPriority;
                objBwdChannelData.CreatedBy = strCreatedBy;

                return CreateBackChannelData(objBwdChannelData);
        }

        /// <summary>
        /// To Create the time sync packet automatically
        /// </summary>
        public void CreateTimeSyncPacket()
        {
            try
            {
                DateTime CurDate = new DateTime();
                BwdChannelData objBwdChannelData = new BwdChannelData();
                string strNetworkID;
                Int16 Param3;
                Int16 Param6;
                String strHour;


                strNetworkID = System.Configuration.ConfigurationSettings.AppSettings["NetworkID"].ToString();

                CurDate = DateTime.Now;

                objCommon.InfoLog("Entered in CreateTimeSyncPacket");

                objCommon.DebugLog("Current Time:" + CurDate.ToString());

                strHour = CurDate.ToString("HH");

                //Mask first bit in Param3 for 24 hr clock.
                Param3 = (Int16)((short.Parse(strHour, System.Globalization.NumberStyles.HexNumber))
                    | short.Parse("80", System.Globalization.NumberStyles.HexNumber));

                Param6 = (short.Parse(CurDate.ToString("yy")));


                // The time sync packet carries no node routing, so its message type and length are
                // set here and not by GetNodeInfo.
                objBwdChannelData.MsgType = 10;//Int hopcnt+msgtype
                // Appending "0" and parsing as hex moves the configured ID up one nibble: "3"
                // gives 0x30 = 48. A two-digit ID such as "1F" gives 0x1F0 = 496, so
                // Convert.ToByte throws OverflowException and the catch below logs it. A missing
                // NetworkID key throws on ToString and is handled the same way.
                objBwdChannelData.NetworkID = Convert.ToByte(short.Parse(strNetworkID + "0", System.Globalization.NumberStyles.AllowHexSpecifier));
                objBwdChannelData.MsgLength = 15;
                // Same digit-per-nibble packing: 45 seconds becomes 0x45 = 69, never 45.
                objBwdChannelData.Param1 = (short.Parse(CurDate.ToString("ss"), System.Globalization.NumberStyles.HexNumber));
                objBwdChannelData.Param2 = (short.Parse(CurDate.ToString("mm"), System.Globalization.NumberStyles.HexNumber));
                objBwdChannelData.Param3 = Param3;
                objBwdChannelData.Param4 = (short.Parse(CurDate.ToString("dd"), System.Globalization.NumberStyles.HexNumber));
                objBwdChannelData.Param5 = (short.Parse(CurDate.ToString("MM"), System.Globalization.NumberStyles.HexNumber));
                objBwdChannelData.Param6 = Param6;
                // DayOfWeek runs from Sunday = 0 to Saturday = 6.
                objBwdChannelData.Param7 = ParseInt16((int)CurDate.DayOfWeek);

                objCommon.DebugLog("Calling UpdateTimeSync");

                UpdateTimeSync(objBwdChannelData, false);

            }
            catch (Exception ex)
            {
                objCommon.FatalLog("Exception in Time Sync", ex);
            }
            finally
            {
                objCommon.InfoLog("Exit CreateTimeSyncPacket");
            }
        }

        /// <summary>
        /// To update time sync packet and priority
        /// </summary>
        /// <param name="objBwdChannelData"></param>
        public bool UpdateTimeSync(BwdChannelData objBwdChannelData,bool blnUSBReaderFlag)
        {
            objCommon.InfoLog("Updating the Time Sync");
            // Value 10 is hop count 0 with message type 10, using the same packing as GetNodeInfo.
            objBwdChannelData.HopCntAndMsgType = 10;

            objBwdChannelData.Command = constTimeSync;

            // VeryHigh is set only on this packet. The instance Priority used by other commands is
            // not changed.
            objBwdChannelData.Priority = Convert.ToInt16(PriorityFlag.VeryHigh);

            objCommon.DebugLog("Priority:" + objBwdChannelData.Priority.ToString());

            objCommon.DebugLog("Calling CreateBackChannelData function");

            if (CreateBackChannelData(objBwdChannelData))
            {
                if (!blnUSBReaderFlag)
                {
                    // The time sync configuration is updated only after a successful insert, and
                    // never for USB reader calls.
                    objDBComponent.CheckAndUpdateTimeSyncConfig(1);
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Creates BCD inside the system
        /// </summary>
        /// <returns></returns>
        private bool CreateBackChannelData(BwdChannelData objBwdChannelData)
        {
            // intBCDId is overwritten by every insert attempt. After a group send, BCDId and
            // BCDMasterKey describe the last node processed.
            if (objDBComponent.InsertBwdChanneldata(objBwdChannelData, out intBCDId))
            {
                intBCDMasterKey = objDBComponent.BCDMasterKey;
                objCommon.DebugLog("Successfully inserted the BCD into DB");
                return true;
            }
            else
            {
                // On failure, the DB component's message replaces ErrorMessage. That message stays
                // until the next failure, even if later sends succeed.
                strErrorMessage = objDBComponent.ErrorMessage;
                objCommon.ErrorLog(this.ErrorMessage);
                return false;
            }

        }

        public BwdChannelData GetNodeInfo(int NodeID)
        {
            Int16 hopcount = 0;
            Int16 netId = 0;
            int nodeId = 0;
            string strNodeHex = "";

            // Routing data is loaded once per instance and then reused. Routes changed in the
            // database later are not seen by this instance.
            if (dsNodesRoutingInfo == null)
            {
                objCommon.DebugLog("Trying to get node's routing information from DB");
                dsNodesRoutingInfo = objDBComponent.GetNodesRoutingInfo();
                objCommon.DebugLog("Successfully got the routing information");
            }


            BwdChannelData objBwdChannelData = new BwdChannelData();
            DataView dvNodeRoutingInfo;

            objCommon.DebugLog("Checking for valid routing information");
            if (checkRoutingInfoExist(dsNodesRoutingInfo.Tables[0], NodeID, out dvNodeRoutingInfo))
            {
                objCommon.DebugLog("Valid routing information is available");
                hopcount = ParseInt16(dvNodeRoutingInfo[0]["HopCount"].ToString());
                netId = ParseInt16(dvNodeRoutingInfo[0]["NetworkID"].ToString());
                nodeId = int.Parse(dvNodeRoutingInfo[0]["OrginatorID"].ToString());
                strNodeHex = nodeId.ToString("X4");

                objCommon.DebugLog("Node ID in Hex:" + strNodeHex);
            

                objCommon.DebugLog("Hop Count With out shifting:" + hopcount.ToString());

                objBwdChannelData.HopCount = hopcount;
                //Packing hop count first 3 bits and message type as last 5 bits
                hopcount = ParseInt16((hopcount << 5) + 10);

                objCommon.DebugLog("Hop Count With shifting:" + hopcount.ToString());

                objBwdChannelData.MsgType =10;
                objBwdChannelData.HopCntAndMsgType = hopcount;

                objBwdChannelData.NetworkID = netId;
                // The length grows by one per hop: 2 hops gives 16.
                objBwdChannelData.MsgLength = (Int16)(objBwdChannelData.HopCount + 14);
                objBwdChannelData.NodeID = nodeId;

                objCommon.DebugLog("Node ID:" + nodeId.ToString());
                objCommon.DebugLog("NetworkID:" + objBwdChannelData.NetworkID.ToString());
                objCommon.DebugLog("MessageLength:" + objBwdChannelData.MsgLength.ToString());
                objCommon.DebugLog("MessageType:" + objBwdChannelData.MsgType.ToString());
                
                String routeingStr = dvNodeRoutingInfo[0]["RoutingInfo"].ToString().Trim();
                
                // Only the text before the first comma is kept as the route.
                if(routeingStr.Contains(',')){
                    String[] routeInfoStr = routeingStr.Split(',');
                    objBwdChannelData.RoutingInfo = routeInfoStr[0];
                }
                else{
                    objBwdChannelData.RoutingInfo = routeingStr;
                }
            }
            else
            {
                objCommon.DebugLog("Valid routing information is not available");
            }

            // When no routing row matches, NodeID keeps its default of 0. sendBCDCommandToNode
            // treats that as "no route", so an OrginatorID of 0 can never be sent to.
            return objBwdChannelData;
        }

        /// <summary>
        /// To check whether routing information is available in Node Routing Information View
        /// </summary>
        /// <param name="dtNodesRoutingInfo"></param>
        /// <param name="NodeID"></param>
        /// <param name="dvNodeRoutingInfo"></param>
        /// <returns></returns>
        private bool checkRoutingInfoExist(DataTable dtNodesRoutingInfo, int NodeID, out DataView dvNodeRoutingInfo)
        {
            // This is the table's shared DefaultView, so the filter replaces any earlier one. The
            // returned view stays valid only until the next filter is set on the same table.
            dvNodeRoutingInfo = dtNodesRoutingInfo.DefaultView;

            dvNodeRoutingInfo.RowFilter = String.Format("OrginatorID={0}", NodeID);

            if (dvNodeRoutingInfo.Count > 0)
            {
                return true;
            }
            return false;

        }
        #endregion

        #region BCD Command Methods
        /// <summary>
        /// To send set set point command
        /// </summary>
        /// <param name="NodeID">Node ID if the command is targeted for Node; It should be "0" if the command is targeted for Node Group"</param>
        /// <param name="NodeGroupID">Node group ID is the group the command is targeted for.</param>
        /// <param name="Setpoint">The required set point value.</param>
        /// <param name="DBSpan">DBSpan is the dead band hystersis.</param>
        /// <returns></returns>
        public bool ChangeSetPoint(int NodeID, int NodeGroupID, int Setpoint, int DBSpan)
        {
            DBintparam1 = ParseInt16(Setpoint); ;
           
            //Reference of Setpoint
            ReferenceParam1 = ParseInt16(Setpoint); ;
            
            // 96 is 0x60, and the span is meant for the low 5 bits. DBSpan 4 gives 100, while a
            // span above 31 carries into the upper bits.
            DBintparam2 = ParseInt16(96 + DBSpan);

            DBintparam3 = 0;
            return SendBCDCommand(NodeID, NodeGroupID, constSetTemp);
        }


        /// <summary>
        /// To send Change Occ State command
        /// </summary>
        /// <param name="NodeID">Node ID if the command is targeted for Node; It should be "0" if the command is targeted for Node Group"</param>
        /// <param name="NodeGroupID">Node group ID is the group the command is targeted for.</param>
        /// <returns></returns>
        public bool ChangeOccState(int intNodeID, int NodeGroupID)
        {
            #region Declare and Initialize Local Variables
            DBintparam1 = 72;
            ReferenceParam1 = 72;
            int intDBSpan = 31;
            // 32 + 31 = 63, which puts 0x20 in the upper bits and the full 31 in the span bits.
            DBintparam2 = ParseInt16(32 + intDBSpan);

            DBintparam3 = 64;
            bool blnReturnStatus = false;
            #endregion

            if (intNodeID == 0)             //For Group Zone
            {
                int intCommand = constSetTemp;
                DataSet dsNodeDetails = objDBComponent.GetNodeDetailsAndOccState(NodeGroupID);
                objCommon.DebugLog("Node Group ID : " + NodeGroupID.ToString());
                objCommon.DebugLog("Node Count:" + dsNodeDetails.Tables[0].Rows.Count);
                objCommon.DebugLog("------Start Updating the Occ State to Node------");

                foreach (DataRow drNode in dsNodeDetails.Tables[0].Rows)
                {

                    intNodeID =Int32.Parse(drNode["NodeID"].ToString());
                    objCommon.DebugLog("Node ID:" + intNodeID.ToString());
                    int intOccState = 0;
                    if (drNode["OccState"] != DBNull.Value)
                    {
                        intOccState =Int32.Parse(drNode["OccState"].ToString());
                    }

                    if (intCommand == constSetTemp)
                    {
                        
                        // Only nodes with a non-zero OccState get a packet. A null OccState counts
                        // as 0 and the node is skipped.
                        if (intOccState != 0)
                        {
                            intparam1 = DBintparam1;

                            intparam2 = DBintparam2;

                            intparam3 = DBintparam3;

                            // The group path sends directly. It ignores each node's IsDeadband
                            // flag and the delta setpoint flag.
                            if (sendBCDCommandToNode(intNodeID, intCommand))
                            {
                                blnReturnStatus = true;
                                objCommon.DebugLog("Successfully updated the Occ state");
                            }
                            else
                            {
                                objCommon.ErrorLog("Failed to change the Occ state for node:" + intNodeID.ToString());
                            }
                        }
                    }
                }
                objCommon.DebugLog("------Completed Updating the Occ state to Node------");

                
            }
            else                           // For Specific Node
            {
                // A single node goes through SendBCDCommand with the values 72, 63 and 64 set
                // above. If DeltaSetpointFlag is on, 72 is used as the delta.
                blnReturnStatus = SendBCDCommand(intNodeID, NodeGroupID, constSetTemp);
                
            }

            return blnReturnStatus;
        }

        /// <summary>
        /// To send keypad lock command
        /// </summary>
        /// <param name="NodeID">Node ID if the command is targeted for Node; It should be "0" if the command is targeted for Node Group"</param>
        /// <param name="NodeGroupID">Node group ID is the group the command is targeted for.</param>
        /// <param name="KeypadLockFlag"> Keypad Lock "False" means off; "True" means on"</param>
        /// <returns></returns>
        public bool ChangeKeypadLock(int NodeID, int NodeGroupID, bool KeypadLockFlag)
        {
            //Target : NodeID or Noegroup
            //Value : TRUE- Lock On and FALSE - Lock Off

            if (KeypadLockFlag)
            {
                // Only Param1 is set. SendBCDCommand leaves the parameters unchanged for this
                // command.
                intparam1 = 1;
            }
            else
            {
                intparam1 = 0;
            }

            return SendBCDCommand(NodeID, NodeGroupID, constKeypadLock);
        }



        public bool ChangeSetPointLimit(int NodeID, int NodeGroupID, int SetpointLowLimit, int SetPointHighLimit)
        {
            intparam1 = ParseInt16(SetpointLowLimit);
            intparam2 = ParseInt16(SetPointHighLimit);
            intparam1Reference = ParseInt16(SetpointLowLimit);
            intparam2Reference = ParseInt16(SetPointHighLimit);
            // Both the reference and DB values get the limits, so every group node receives the
            // same pair whatever its IsDeadband flag.
            DBintparam1 = ParseInt16(SetpointLowLimit);
            DBintparam2 = ParseInt16(SetPointHighLimit);

            return SendBCDCommand(NodeID, NodeGroupID, constSettempLimits);
        }

        public bool ChangeSetPointLimit(int NodeID, int NodeGroupID, int SetpointLowLimit,
       int SetPointHighLimit, int HybridDBLeftValue, int HybridDBRightValue)
        {
            intparam1Reference = ParseInt16(SetpointLowLimit);
            intparam2Reference = ParseInt16(SetPointHighLimit);
            // Group nodes flagged IsDeadband get the hybrid values, and other nodes get the
            // limits.
            DBintparam1 = ParseInt16(HybridDBLeftValue);
            DBintparam2 = ParseInt16(HybridDBRightValue);

            return SendBCDCommand(NodeID, NodeGroupID, constSettempLimits);
        }

        /// <summary>
        /// To send temp.offset command
        /// </summary>
        /// <param name="NodeID">Node ID if the command is targeted for Node; It should be "0" if the command is targeted for Node Group"</param>
        /// <param name="NodeGroupID">Node group ID is the group the command is targeted for.</param>
        /// <param name="OffsetTemp">This is the offset temp both positive and negitive value.</param>
        /// <returns></returns>
        public bool ChangeOffsetTemp(int NodeID, int NodeGroupID, int OffsetTemp)
        {
            if (OffsetTemp >= 0)
            {
                intparam1 = ParseInt16(OffsetTemp);
            }
            else
            {
                // A negative offset is encoded as magnitude | 0x80, with the magnitude digits
                // parsed as hex: -5 gives 133 and -12 gives 0x12 | 0x80 = 146. Positive values are
                // not hex-parsed, so 12 stays 12. A magnitude of 10000 or more overflows
                // short.Parse and throws.
                intparam1 = ParseInt16(short.Parse((-OffsetTemp).ToString(),
                                                System.Globalization.NumberStyles.HexNumber) |
                                                short.Parse("80", System.Globalization.NumberStyles.HexNumber));
            }
            return SendBCDCommand(NodeID, NodeGroupID, constTempOffset);
        }


        public bool GetNodeAndRepeaterVersion(out int NodeVersion, out int RepeaterVersion)
        {
            return objDBComponent.GetNodeAndRepeaterVersion(out NodeVersion, out RepeaterVersion);
        }
        
         public bool GetNodeAndRepeaterToDVersion(out int NodeVersion, out int RepeaterVersion)
        {
            return objDBComponent.GetNodeAndRepeaterToDVersion(out NodeVersion, out RepeaterVersion);
        }


        public bool IsBCDExist(int nodeID, int command)
        {
            if (objDBComponent.checkBCDExistOrNot(nodeID, command) > 0)
            {
                return true;
            }
            return false;
        }

        public int IsBCDExist(int nodeID)
        {
            return objDBComponent.checkBCDExistOrNot(nodeID,0);
        }

        #endregion

        /// <summary>
        /// Null, empty, decimal or non-numeric text gives 0. For example, "70.5" gives 0.
        /// </summary>
        private short ParseInt16(string strValue)
        {
            short intReturnValue = 0;

            Int16.TryParse(strValue, out intReturnValue);

            return intReturnValue;
        }

        /// <summary>
        /// Goes through TryParse, so any value outside -32768..32767 becomes 0 instead of wrapping
        /// or throwing. For example, 40000 gives 0.
        /// </summary>
        private short ParseInt16(int intValue)
        {
            short intReturnValue = 0;

            Int16.TryParse(intValue.ToString(), out intReturnValue);

            return intReturnValue;
        }
        public short GetNetworkID()
        {
            return objDBComponent.GetNetworkID();
        }
    }
}
