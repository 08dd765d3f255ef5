/*
 * Wraps the hub's SQL Server database access using the Enterprise Library Data Access Block for
 * node, forward-channel and backward-channel (BCD) records. Each method builds its own Database
 * from the default configuration, then binds a stored procedure or SQL text command, executes it
 * and reads any output parameters. Results come back as DataSets, DataTables, bools or out values.
 * Database exceptions reach the caller, except in CheckAndUpdateTimeSyncConfig. Two fields are
 * shared across calls: the error text from the last procedure that reported one, and the master
 * key from the last InsertBwdChanneldata, so callers should read them right after the call that
 * sets them.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Net.NetworkInformation;


namespace DorraTia
{
    public class DBComponent
    {
        private string strErrorMsg = "";
        public string ErrorMessage
        {
            get { return strErrorMsg; }
            set { strErrorMsg = value; }
        }

        private int intBCDMasterKey = 0;
        public int BCDMasterKey
        {
            get { return intBCDMasterKey; }
        }

        /// <summary>
        /// Used only to log failures through FatalLog; it is never used to return data.
        /// </summary>
        private Common objCommon = new Common();

        /// <summary>
        /// Returns the ID of the first PELVORIA_Hub row, or 1 when the table is empty or that ID is
        /// NULL. A value outside the short range makes Int16.Parse throw, and this method does not
        /// catch it.
        /// </summary>
        public short GetNetworkID()
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            short ID = 1;
            string sqlCommand = "SELECT TOP 1 ID FROM PELVORIA_Hub";
            DbCommand dbCommand = objDB.GetSqlStringCommand(sqlCommand);
            using (DbDataReader dataReader = (DbDataReader)objDB.ExecuteReader(dbCommand))
            {
                if (dataReader.HasRows)
                {
                    if (dataReader.Read())
                    {
                        if (!dataReader.IsDBNull(0))
                        {
                            ID = Int16.Parse(dataReader["ID"].ToString());
                        }
                    }
                }
            }
            return ID;
        }

        /// <summary>
        /// Always returns true; the real results are the out values. Any value that is missing or
        /// cannot be parsed comes back as 0.
        /// </summary>
        internal bool GetNodeAndRepeaterVersion(out int NodeVersion, out int RepeaterVersion)
        {
            getNodeAndRptrVersion("usp_GetNodeAndRepeaterVersion", out NodeVersion, out RepeaterVersion);
            return true;
        }

        /// <summary>
        /// Shared by both version getters, which differ only in the procedure name. The outputs are
        /// declared Int16 but parsed into int. A NULL output gives an empty string from ToString,
        /// so TryParse sets the out value to 0.
        /// </summary>
        private void getNodeAndRptrVersion(string spName, out int NodeVersion, out int RepeaterVersion)
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand(spName);
            // Out parameters must be added before execution so the values written by the procedure
            // can be read back by name afterwards.
            objDB.AddOutParameter(dbCommand, "@p_NodeVersion", DbType.Int16, 4);
            objDB.AddOutParameter(dbCommand, "@p_RepeaterVersion", DbType.Int16, 4);
            // The affected-row result is ignored here; only the output parameters matter.
            executeNonQuery(objDB, dbCommand);
            Int32.TryParse(dbCommand.Parameters["@p_NodeVersion"].Value.ToString(), out NodeVersion);
            Int32.TryParse(dbCommand.Parameters["@p_RepeaterVersion"].Value.ToString(), out RepeaterVersion);
        }

        internal int checkBCDExistOrNot(int NodeID,int Command)
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand("usp_CheckBCDExist");
            objDB.AddInParameter(dbCommand, "@p_NodeID", DbType.Int32, NodeID);
            objDB.AddInParameter(dbCommand, "@p_Command", DbType.Int16, Command);
            objDB.AddOutParameter(dbCommand, "@p_IsBCDExist", DbType.Int16, 4);
            executeNonQuery(objDB, dbCommand);
            int IsBCDExist = 0;
            Int32.TryParse(dbCommand.Parameters["@p_IsBCDExist"].Value.ToString(), out IsBCDExist);
            return IsBCDExist;
        }

        internal bool GetNodeAndRepeaterToDVersion(out int NodeVersion, out int RepeaterVersion)
        {
            getNodeAndRptrVersion("usp_GetNodeAndRepeaterToDVersion", out NodeVersion, out RepeaterVersion);
            return true;
        }

        /// <summary>
        /// Loads the routing columns of forward-channel rows whose ProcessStatusID is 2410, as one
        /// DataSet table.
        /// </summary>
        public DataSet GetNodesRoutingInfo()
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            string sqlCommand = "SELECT HopCount, NetworkID, OrginatorID, RoutingInfo FROM PELVORIA_FwdChannelData WHERE ProcessStatusID=2410";
            DbCommand dbCommand = objDB.GetSqlStringCommand(sqlCommand);
            return objDB.ExecuteDataSet(dbCommand);
        }
        /// <summary>
        /// Returns true only if ExecuteNonQuery reports more than zero affected rows, so a
        /// procedure that reports no count yields false even if it did work.
        /// </summary>
        public bool UpdateBwdChannelData(int BCDMasterKey)
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand("usp_UpdateBwdChannelSentStatus");
            objDB.AddInParameter(dbCommand, "@BCDMasterKey", DbType.Int32, BCDMasterKey);
            return executeNonQuery(objDB, dbCommand);

        }

        /// <summary>
        /// Runs two statements in one batch. First it moves BCD rows with status 1000, 1010 or 1015
        /// to 1030. Then it calls usp_UpdateBCDACKStatus with the same arguments
        /// UpdateBCDACKStatus(1, 0, 0) would send. The returned bool reflects the affected-row
        /// count of the whole batch.
        /// </summary>
        public bool UpdateBCDStatusToDeleted()
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            string sqlCommand = " UPDATE PELVORIA_BwdChannelData SET StatusID=1030 WHERE StatusID IN (1000,1010,1015);" +
                                "exec usp_UpdateBCDACKStatus 1," + "0,0,'USB Reader Via BCD'";
            DbCommand dbCommand = objDB.GetSqlStringCommand(sqlCommand);
            return executeNonQuery(objDB, dbCommand);

        }
        /// <summary>
        /// Asks the procedure whether a time-sync message is due. It returns false both when it is
        /// not due and when anything fails, because every exception is logged and swallowed.
        /// </summary>
        public bool CheckAndUpdateTimeSyncConfig(short UpdateFlag)
        {
            try
            {
                Database objDB = DatabaseFactory.CreateDatabase();
                DbCommand dbCommand = objDB.GetStoredProcCommand("[usp_CheckAndUpdateTimeSyncConfig]");
                // @p_UpdateFlag is bound only when the flag is 1. For any other value, such as 0
                // or 2, the parameter is left out and the procedure's own default applies.
                if (UpdateFlag == 1)
                {
                    objDB.AddInParameter(dbCommand, "@p_UpdateFlag", DbType.Int16, UpdateFlag);
                }
                objDB.AddOutParameter(dbCommand, "@p_IsTimetoSent", DbType.Int16, 1);
                executeNonQuery(objDB, dbCommand);
                // Int16.Parse throws when the output is NULL, because ToString gives an empty
                // string. That exception lands in the catch block below, and the method returns
                // false.
                short IsTimeToSent = Int16.Parse(dbCommand.Parameters["@p_IsTimetoSent"].Value.ToString());
                if (IsTimeToSent == 1)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                objCommon.FatalLog("Error in CheckAndUpdateTimeSyncConfig.", ex);
            }
            return false;
        }
        /// <summary>
        /// Records the acknowledgement state of the current BCD. The modified-by text is fixed and
        /// matches the text used in UpdateBCDStatusToDeleted.
        /// </summary>
        public bool UpdateBCDACKStatus(int ACKFlag, int NoOfAttempts,int BCDAlarmFlag)
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand("usp_UpdateBCDACKStatus");
            objDB.AddInParameter(dbCommand, "@p_ACKFlag", DbType.Int32, ACKFlag);
            objDB.AddInParameter(dbCommand, "@p_NoOfAttempts", DbType.Int32, NoOfAttempts);
            objDB.AddInParameter(dbCommand, "@p_BCDAlarmFlag", DbType.Int32, BCDAlarmFlag);

            objDB.AddInParameter(dbCommand, "@p_ModifiedBy", DbType.String, "USB Reader Via BCD");
            return executeNonQuery(objDB, dbCommand);
        }

        /// <summary>
        /// Returns the procedure's result sets unchanged; callers choose the table they need.
        /// </summary>
        public DataSet GetBwdChannelData()
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand("[usp_GetBCDDataForHub]");
            
            return objDB.ExecuteDataSet(dbCommand);
        }

        public bool InsertBwdChanneldata(BwdChannelData objBwdChannelData,out short int16BCDID)
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand("[usp_InsertBwdChannelData]");

            objDB.AddInParameter(dbCommand, "@NetworkId", DbType.Int16, objBwdChannelData.NetworkID);
            // Only the packed HopCntAndMsgType field is sent. HopCount, MsgType and MsgLength on
            // the object are not read here, so callers must fill the combined field themselves.
            objDB.AddInParameter(dbCommand, "@HopCntAndMsgType", DbType.Int16, objBwdChannelData.HopCntAndMsgType);
            objDB.AddInParameter(dbCommand, "@NodeID", DbType.Int32, objBwdChannelData.NodeID);
            objDB.AddInParameter(dbCommand, "@Command", DbType.Int16, objBwdChannelData.Command);
            objDB.AddInParameter(dbCommand, "@Param1", DbType.Int16, objBwdChannelData.Param1);
            objDB.AddInParameter(dbCommand, "@Param2", DbType.Int16, objBwdChannelData.Param2);
            objDB.AddInParameter(dbCommand, "@Param3", DbType.Int16, objBwdChannelData.Param3);
            objDB.AddInParameter(dbCommand, "@Param4", DbType.Int16, objBwdChannelData.Param4);
            objDB.AddInParameter(dbCommand, "@Param5", DbType.Int16, objBwdChannelData.Param5);
            objDB.AddInParameter(dbCommand, "@Param6", DbType.Int16, objBwdChannelData.Param6);
            objDB.AddInParameter(dbCommand, "@Param7", DbType.Int16, objBwdChannelData.Param7);
            objDB.AddInParameter(dbCommand, "@Priority", DbType.Int16, objBwdChannelData.Priority);
            objDB.AddInParameter(dbCommand, "@RoutingInfo", DbType.String, objBwdChannelData.RoutingInfo);
            objDB.AddInParameter(dbCommand, "@SentStatusFlag", DbType.String, objBwdChannelData.SentStatusFlag);
            objDB.AddOutParameter(dbCommand, "@BCDID", DbType.Int16, 4);
            objDB.AddOutParameter(dbCommand, "@p_ErrorMsg", DbType.String, 1000);
            objDB.AddInParameter(dbCommand, "@p_CreatedBy", DbType.String,objBwdChannelData.CreatedBy);
            objDB.AddOutParameter(dbCommand, "@BCDMasterKey", DbType.Int32, 4);
            
            executeNonQuery(objDB, dbCommand);
            // If either output is NULL or cannot be parsed, TryParse writes 0, so int16BCDID and
            // BCDMasterKey read 0 rather than keeping an earlier value.
            Int16.TryParse(dbCommand.Parameters["@BCDID"].Value.ToString(), out int16BCDID);
            Int32.TryParse(dbCommand.Parameters["@BCDMasterKey"].Value.ToString(), out intBCDMasterKey);
            if (dbCommand.Parameters["@p_ErrorMsg"].Value.ToString() == "")
            {
                return true;
            }
            strErrorMsg = dbCommand.Parameters["@p_ErrorMsg"].Value.ToString();
            return false;

        }

        public bool InsertFwdChannelRawdata(string strFwdChannelRawData)
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand("[usp_InsertFwdChannelRawData]");
            objDB.AddInParameter(dbCommand, "@Rawdata", DbType.String, strFwdChannelRawData);
            objDB.AddInParameter(dbCommand, "@CreatedTime", DbType.DateTime, DBNull.Value);     
            objDB.AddOutParameter(dbCommand, "@p_ErrorMsg", DbType.String, 1000);
            executeNonQuery(objDB, dbCommand);
            if (dbCommand.Parameters["@p_ErrorMsg"].Value.ToString() == "")
            {
                return true;
            }
            strErrorMsg = dbCommand.Parameters["@p_ErrorMsg"].Value.ToString();
            return false;
        }
        public bool InsertFwdChannelRawdata(string strFwdChannelRawData, DateTime dtRawDataCreatedTime)
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand("[usp_InsertFwdChannelRawData]");
            objDB.AddInParameter(dbCommand, "@Rawdata", DbType.String, strFwdChannelRawData);
            objDB.AddInParameter(dbCommand, "@CreatedTime", DbType.DateTime, dtRawDataCreatedTime);
            objDB.AddOutParameter(dbCommand, "@p_ErrorMsg", DbType.String, 1000);
            executeNonQuery(objDB, dbCommand);
            if (dbCommand.Parameters["@p_ErrorMsg"].Value.ToString() == "")
            {
                return true;
            }
            strErrorMsg = dbCommand.Parameters["@p_ErrorMsg"].Value.ToString();
            return false;
        }

        /// <summary>
        /// Lists the nodes of a group, limited to nodes whose NetworkID equals the first hub ID.
        /// The value 9999 switches to a query over every group and network with no hub filter. The
        /// parameterless overload uses that path.
        /// </summary>
        public DataSet GetNodeGroupDetails(int NodeGroupID)
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            string sqlCommand = "SELECT DISTINCT a.[NodeGroupID] ,a.[NodeID],b.NodeName,b.IsDeadband FROM [PELVORIA_NodeGroupDetails] a INNER JOIN PELVORIA_Nodes b ON a.NodeID=b.ID WHERE a.NodeGroupID=@p_NodeGroupID AND b.NetworkID=(SELECT TOP 1 ID FROM PELVORIA_Hub) ORDER BY a.[NodeID]";
            if (NodeGroupID == 9999)
            {
                sqlCommand = "SELECT DISTINCT a.[NodeGroupID] ,a.[NodeID],b.NodeName,b.IsDeadband FROM [PELVORIA_NodeGroupDetails] a INNER JOIN PELVORIA_Nodes b ON a.NodeID=b.ID ORDER BY a.[NodeID]";
            }
            DbCommand dbCommand = objDB.GetSqlStringCommand(sqlCommand);
            // The parameter is bound in both cases, even though the 9999 query text does not refer
            // to it.
            objDB.AddInParameter(dbCommand, "@p_NodeGroupID", DbType.Int32, NodeGroupID);
            return objDB.ExecuteDataSet(dbCommand);
        }

        /// <summary>
        /// Returns the occupancy state of each status-2410 forward-channel row from the group's
        /// nodes, along with the group's ToD-enabled flag. The inner joins drop nodes that are not
        /// in the group and groups that have no setpoint row.
        /// </summary>
        public DataSet GetNodeDetailsAndOccState(int NodeGroupID)
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            string sqlCommand = "SELECT a.OrginatorID as NodeID, a.OccState, a.CreatedTime,b.NodeGroupID,c.IsToDEnabled FROM PELVORIA_FwdChannelData a " +
                                          "  join pelvoria_nodegroupdetails b on b.NodeID=a.OrginatorID " +
                                          "  join PELVORIA_NodeGroupSetPoint c on c.NodeGroupID=b.NodeGroupID " + " WHERE b.NodeGroupID=@p_NodeGroupID and a.ProcessStatusID = 2410 ";
            DbCommand dbCommand = objDB.GetSqlStringCommand(sqlCommand);
            objDB.AddInParameter(dbCommand, "@p_NodeGroupID", DbType.Int32, NodeGroupID);
            return objDB.ExecuteDataSet(dbCommand);
        }
        
        /// <summary>
        /// Returns every column of the node with the given ID; the table is empty when no node
        /// matches.
        /// </summary>
        public DataSet GetNodeDetails(int NodeID)
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            string sqlCommand = "SELECT * FROM [PELVORIA_Nodes] WHERE ID=@p_NodeID ";
            DbCommand dbCommand = objDB.GetSqlStringCommand(sqlCommand);
            objDB.AddInParameter(dbCommand, "@p_NodeID", DbType.Int32, NodeID);
            return objDB.ExecuteDataSet(dbCommand);
        }
        public DataSet GetNodeGroupDetails()
        {
            return  GetNodeGroupDetails(9999);
        }
        
        public DataSet GetProfileQueueData()
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand("[usp_GetProfileQueueData]");
            return objDB.ExecuteDataSet(dbCommand);
        }
        /// <summary>
        /// The completed flag is a bool but is bound with DbType.Int32, so the provider converts it
        /// when the command runs.
        /// </summary>
        public bool UpdateProfileQueueStatus(int intProfileID,bool blnCompletedFlag)
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand("usp_UpdateProfileQueueStatus");
            objDB.AddInParameter(dbCommand,"@p_ProfileID",DbType.Int32,intProfileID);
            objDB.AddInParameter(dbCommand,"@p_CompletedFlag",DbType.Int32,blnCompletedFlag);
            return executeNonQuery(objDB, dbCommand);
        }
        
        /// <summary>
        /// Stamps the group's ToD processed date with the database server's clock via getdate(),
        /// not with this machine's time.
        /// </summary>
        public bool UpdateGroupToDStatus(int  intNodeGroupID)
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            string sqlCommand = "UPDATE PELVORIA_NodeGroupSetpoint SET BGToDProcessedDate=getdate() WHERE NodeGroupID=@p_NodeGroupID";
            DbCommand dbCommand = objDB.GetSqlStringCommand(sqlCommand);
            objDB.AddInParameter(dbCommand, "@p_NodeGroupID", DbType.Int32, intNodeGroupID);
            return executeNonQuery(objDB, dbCommand);
        }

        public bool UpdateNodeCurrentSetPointStatus(int intCurrentSetPointID, bool blnCompletedFlag)
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand("[usp_UpdateNodeCurrentSetPointStatus]");
            objDB.AddInParameter(dbCommand, "@p_CurrentSetPointID", DbType.Int32, intCurrentSetPointID);
            objDB.AddInParameter(dbCommand, "@p_CompletedFlag", DbType.Int32, blnCompletedFlag);
            return executeNonQuery(objDB, dbCommand);
        }
        public bool FindAndResendBCD(int WaitInterval, int SetpointTolerance)
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand("usp_FindAndResendBCD");
            objDB.AddInParameter(dbCommand, "@p_WaitInterval", DbType.Int32, WaitInterval);
            // The tolerance is narrowed to short. In the default unchecked context a value above
            // 32767 wraps; for example, 40000 becomes -25536.
            objDB.AddInParameter(dbCommand, "@p_SetpointTolerance", DbType.Int16, (short)SetpointTolerance);
            objDB.AddOutParameter(dbCommand, "@p_ErrorMsg", DbType.String, 300);
            executeNonQuery(objDB, dbCommand);
            if (dbCommand.Parameters["@p_ErrorMsg"].Value.ToString() == "")
            {
                return true;
            }
            strErrorMsg = dbCommand.Parameters["@p_ErrorMsg"].Value.ToString();
            return false;
        }
        public DataSet GetNodesForAmbOffsetCmd()
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand("[usp_GetNodesForAmbOffsetCmd]");
            return objDB.ExecuteDataSet(dbCommand);
        }
        /// <summary>
        /// Returns only the first result set; Tables[0] throws if the procedure returns none.
        /// </summary>
        public DataTable GetNodeCurrentSetpoint()
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand("[usp_GetNodeCurrentSetPoint]");
            return objDB.ExecuteDataSet(dbCommand).Tables[0];
        }
        /// <summary>
        /// Like GetNodeCurrentSetpoint, but fills the table from usp_GetGridviewdata.
        /// </summary>
        public DataTable GetNodeCurrentSetpointForAllNodes()
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand("[usp_GetGridviewdata]");
            return objDB.ExecuteDataSet(dbCommand).Tables[0];
        }
        
        private bool executeNonQuery(Database db, DbCommand dbcommand)
        {
            int rowsAffected = db.ExecuteNonQuery(dbcommand);
            if (rowsAffected > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike FindAndResendBCD, a procedure error here is logged through FatalLog wrapped in an
        /// Exception, and ErrorMessage is left unchanged.
        /// </summary>
        public bool FindAndUpdateDefectiveNode(int intWaitInterval)
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand("[usp_FindAndUpdateDefectiveNode]");
            objDB.AddInParameter(dbCommand, "@p_WaitInterval", DbType.Int32, intWaitInterval);
            objDB.AddOutParameter(dbCommand, "@p_ErrorMsg", DbType.String, 300);
            executeNonQuery(objDB, dbCommand);
            if (dbCommand.Parameters["@p_ErrorMsg"].Value.ToString() == "")
            {
                return true;
            }
            Exception E = new Exception(dbCommand.Parameters["@p_ErrorMsg"].Value.ToString());
            objCommon.FatalLog("Error in FindAndUpdateDefectiveNode", E);
            return false;
        }
        /// <summary>
        /// Runs the ToD procedure with no inputs. Failure is logged, not stored, the same way as
        /// FindAndUpdateDefectiveNode.
        /// </summary>
        public bool ExecuteToD()
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand("[usp_ToD]");
            objDB.AddOutParameter(dbCommand, "@p_ErrorMsg", DbType.String, 300);
            executeNonQuery(objDB, dbCommand);
            if (dbCommand.Parameters["@p_ErrorMsg"].Value.ToString() == "")
            {
                return true;
            }
            Exception E = new Exception(dbCommand.Parameters["@p_ErrorMsg"].Value.ToString());
            objCommon.FatalLog("Error in ExecuteToD", E);
            return false;
        }
        /// <summary>
        /// Passes the record count on to the procedure and reports failure the same way as
        /// ExecuteToD: it logs the error and returns false.
        /// </summary>
        public bool MoveTransDataToHistory(int recordcount)
        {
            Database objDB = DatabaseFactory.CreateDatabase();
            DbCommand dbCommand = objDB.GetStoredProcCommand("[usp_MoveTransDataToHistory]");
            objDB.AddInParameter(dbCommand, "@p_Recordcount", DbType.Int32, recordcount);
            objDB.AddOutParameter(dbCommand, "@p_ErrorMsg", DbType.String, 300);
            executeNonQuery(objDB, dbCommand);
            if (dbCommand.Parameters["@p_ErrorMsg"].Value.ToString() == "")
            {
                return true;
            }
            Exception E = new Exception(dbCommand.Parameters["@p_ErrorMsg"].Value.ToString());
            objCommon.FatalLog("Error in MoveTransDataToHistory", E);
            return false;
        }
    }
    /// <summary>
    /// Field bag filled by callers and read by InsertBwdChanneldata. Defaults apply when a field is
    /// not set: Command 1, Param1 65, empty strings for RoutingInfo and CreatedBy, and 0 for the
    /// rest.
    /// </summary>
    public class BwdChannelData
    {
        public BwdChannelData() { }

        public short Command = 1;
        public short HopCount;
        public short MsgType;
        public short HopCntAndMsgType;
        public short NetworkID;
        public short MsgLength;
        public int NodeID;
        public short Param1 = 65;
        public short Param2;
        public short Param3;
        public short Param4;
        public short Param5;
        public short Param6;
        public short Param7;
        public short Priority;

        public string RoutingInfo = "";
        /// <summary>
        /// Declared as short but bound with DbType.String in InsertBwdChanneldata, so the provider
        /// converts the number to text.
        /// </summary>
        public short SentStatusFlag;
        public string CreatedBy = "";
    }

}
