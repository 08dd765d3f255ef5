// Stand-in for Enterprise Library's Data block (Microsoft.Practices.EnterpriseLibrary.Data), which is not served:
// DatabaseFactory and Database with the members that src/DBComponent.cs calls, over MySqlConnector against the
// MariaDB stand-in for SQL Server (stubs/start-db.sh). The default database is read from the caller's .config
// (dataConfiguration defaultDatabase, then connectionStrings) as Enterprise Library does. It covers the T-SQL that
// MariaDB's MSSQL mode lacks: a bracketed procedure name, a procedure parameter left out for its default (passed
// NULL), SELECT TOP n (LIMIT n) and exec usp_X a,b (CALL usp_X(a,b)).
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data.Configuration
{
    /// <summary>
    /// The dataConfiguration section of the .config file
    /// </summary>
    public class DatabaseSettings : ConfigurationSection
    {
        /// <summary>
        /// Name of the connection string that CreateDatabase uses
        /// </summary>
        [ConfigurationProperty("defaultDatabase")]
        public string DefaultDatabase
        {
            get { return (string)this["defaultDatabase"]; }
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>
    /// Creates the Database named in the configuration
    /// </summary>
    public static class DatabaseFactory
    {
        /// <summary>
        /// The default database of the dataConfiguration section
        /// </summary>
        public static Database CreateDatabase()
        {
            Configuration.DatabaseSettings objSettings = (Configuration.DatabaseSettings)ConfigurationManager.GetSection("dataConfiguration");
            return new Database(ConfigurationManager.ConnectionStrings[objSettings.DefaultDatabase].ConnectionString);
        }
    }

    /// <summary>
    /// A database reached through its connection string
    /// </summary>
    public class Database
    {
        #region Private Fields

        private string strConnectionString;

        #endregion

        #region Public Methods

        public Database(string strConnection)
        {
            strConnectionString = strConnection;
        }

        public DbCommand GetSqlStringCommand(string strQuery)
        {
            return new MySqlCommand(translateSql(strQuery));
        }

        public DbCommand GetStoredProcCommand(string strProcedureName)
        {
            return new MySqlCommand(strProcedureName.Trim('[', ']')) { CommandType = CommandType.StoredProcedure };
        }

        public void AddInParameter(DbCommand objCommand, string strName, DbType objDbType, object objValue)
        {
            objCommand.Parameters.Add(new MySqlParameter(strName, objValue) { DbType = objDbType });
        }

        public void AddOutParameter(DbCommand objCommand, string strName, DbType objDbType, int intSize)
        {
            objCommand.Parameters.Add(new MySqlParameter { ParameterName = strName, DbType = objDbType, Size = intSize, Direction = ParameterDirection.Output });
        }

        public int ExecuteNonQuery(DbCommand objCommand)
        {
            using (openConnection(objCommand))
            {
                return objCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The reader closes its connection when it is closed
        /// </summary>
        public IDataReader ExecuteReader(DbCommand objCommand)
        {
            openConnection(objCommand);
            return objCommand.ExecuteReader(CommandBehavior.CloseConnection);
        }

        public DataSet ExecuteDataSet(DbCommand objCommand)
        {
            using (openConnection(objCommand))
            {
                DataSet objDataSet = new DataSet();
                new MySqlDataAdapter((MySqlCommand)objCommand).Fill(objDataSet);
                return objDataSet;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Opens a connection for the command; a procedure parameter that the command leaves out is passed NULL
        /// </summary>
        private MySqlConnection openConnection(DbCommand objCommand)
        {
            MySqlConnection objConnection = new MySqlConnection(strConnectionString);
            objConnection.Open();
            objCommand.Connection = objConnection;
            if (objCommand.CommandType == CommandType.StoredProcedure)
            {
                MySqlCommand objDerived = new MySqlCommand(objCommand.CommandText, objConnection) { CommandType = CommandType.StoredProcedure };
                MySqlCommandBuilder.DeriveParameters(objDerived);
                foreach (MySqlParameter objParameter in objDerived.Parameters)
                {
                    if (!objCommand.Parameters.Contains("@" + objParameter.ParameterName.TrimStart('@')))
                    {
                        objCommand.Parameters.Add(new MySqlParameter(objParameter.ParameterName, DBNull.Value));
                    }
                }
            }
            return objConnection;
        }

        /// <summary>
        /// T-SQL that MSSQL mode lacks: SELECT TOP n becomes LIMIT n at the end of its (sub-)select, exec becomes CALL
        /// </summary>
        private static string translateSql(string strSql)
        {
            strSql = Regex.Replace(strSql, @"\bexec\s+(\w+)\s+([^;]*)", "CALL $1($2)", RegexOptions.IgnoreCase);
            Match objTop;
            while ((objTop = Regex.Match(strSql, @"\bSELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase)).Success)
            {
                strSql = strSql.Remove(objTop.Index, objTop.Length).Insert(objTop.Index, "SELECT ");
                int intEnd = objTop.Index + 7, intDepth = 0;
                for (; intEnd < strSql.Length && strSql[intEnd] != ';' && !(strSql[intEnd] == ')' && intDepth == 0); intEnd++)
                {
                    intDepth += strSql[intEnd] == '(' ? 1 : strSql[intEnd] == ')' ? -1 : 0;
                }
                strSql = strSql.Insert(intEnd, " LIMIT " + objTop.Groups[1].Value);
            }
            return strSql;
        }

        #endregion
    }
}
