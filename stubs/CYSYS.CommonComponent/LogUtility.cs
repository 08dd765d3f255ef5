// Stand-in for CYSYS.CommonComponent.LogUtility, the maker's logging component, which is not to be had:
// the members that src/Common.cs calls, each writing one line to standard error.
using System;

namespace CYSYS.CommonComponent
{
    /// <summary>
    /// Application log
    /// </summary>
    public class LogUtility
    {
        #region Public Types

        /// <summary>
        /// Level of a log line
        /// </summary>
        public enum LogLevel { DEBUG, INFO, ERROR, FATAL }

        #endregion

        #region Public Methods

        /// <summary>
        /// Write a message at the given level
        /// </summary>
        public static void LogMessage(string strPrefix, string strMessage, LogLevel objLevel)
        {
            Console.Error.WriteLine("{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}", DateTime.Now, objLevel, strPrefix, strMessage);
        }

        /// <summary>
        /// Write a message and its exception at the given level
        /// </summary>
        public static void LogException(string strPrefix, string strMessage, LogLevel objLevel, Exception objException)
        {
            LogMessage(strPrefix, strMessage + " " + objException, objLevel);
        }

        #endregion
    }
}
