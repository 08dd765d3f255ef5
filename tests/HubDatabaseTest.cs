// Test helper: each test starts from the sample hub of example/sample-data.sql, one test at a time, since all share
// the one database that stubs/start-db.sh starts.
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorraTia.Tests
{
    public abstract class HubDatabaseTest
    {
        protected HubDatabaseTest()
        {
            // xUnit builds a new instance per test, so the reload undoes the previous test's
            // changes.
            Query(File.ReadAllText("sample-data.sql"));
        }

        /// <summary>
        /// Runs the SQL; each row it returns as its values joined by spaces
        /// </summary>
        protected static string[] Query(string strSql)
        {
            // Uses the default database named in the configuration.
            Database objDB = DatabaseFactory.CreateDatabase();
            DataSet objDataSet = objDB.ExecuteDataSet(objDB.GetSqlStringCommand(strSql));
            // SQL that returns no result set gives an empty array. Only the first result set is
            // read.
            return objDataSet.Tables.Count == 0 ? new string[0]
                : objDataSet.Tables[0].Rows.Cast<DataRow>().Select(dr => string.Join(" ", dr.ItemArray)).ToArray();
        }

        /// <summary>
        /// The named columns of each BCD that GetBwdChannelData gives the hub, in the order they were queued
        /// </summary>
        protected static string[] Queued(string strColumns)
        {
            // Sorted by ID so rows read in queue order. A DBNull column joins as an empty string.
            return new DBComponent().GetBwdChannelData().Tables[0].Select("", "ID")
                .Select(dr => string.Join(" ", strColumns.Split(' ').Select(strColumn => dr[strColumn]))).ToArray();
        }
    }
}
