using System;
using System.Collections.Generic;
using CYSYS.CommonComponent;

namespace DorraTia
{
    /// <summary>
    /// Common Object for all Classes
    /// </summary>
    internal class Common
    {
        #region Private Fields

        /// <summary>
        /// Create Object for CYSYS Application log class
        /// </summary>
        private LogUtility AppLog = new LogUtility();

        #endregion

        #region Public Fields

        /// <summary>
        /// List the log category in configuration
        /// Note : it has to be end with : (colon)
        /// </summary>
        public string LogPrefix = "BCD Service : ";

        #endregion

        #region Public Methods

        /// <summary>
        /// Write the Log as Debug level
        /// </summary>
        /// <param name="Message"></param>
        public void DebugLog(string Message)
        {
            LogUtility.LogMessage(LogPrefix, Message, LogUtility.LogLevel.DEBUG);
        }

        /// <summary>
        /// Write the log as Information level
        /// </summary>
        /// <param name="Message"></param>
        public void InfoLog(string Message)
        {
            LogUtility.LogMessage(LogPrefix, Message, LogUtility.LogLevel.INFO);
        }

        /// <summary>
        /// Write the log as Error
        /// </summary>
        /// <param name="Message"></param>
        public void ErrorLog(string Message)
        {
            LogUtility.LogMessage(LogPrefix, Message, LogUtility.LogLevel.ERROR);
        }

        /// <summary>
        /// Write the Log as Fatal level
        /// </summary>
        /// <param name="Message"></param>
        public void FatalLog(string Message, Exception ex)
        {
            LogUtility.LogException(LogPrefix, Message, LogUtility.LogLevel.FATAL, ex);
        }

        #endregion
    }
}
